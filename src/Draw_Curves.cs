/*
 * Plots a live trace with immediate-mode GL lines. DrawValue stores one sample per call into
 * curveXResolution slots, and the slot it fills is set by elapsed time. OnPostRender draws the
 * axes, ticks and stored segments, then wraps the write position to zero after the last slot.
 * Unity calls OnPostRender only on camera components, and nothing is drawn until Enable and
 * DrawValue have both run.
 */
using UnityEngine;

public class Draw_Curves : MonoBehaviour {

    public Material lineMaterial;
    public RectTransform container;

    public Vector2 topLeft;
    public Vector2 size;
    
    public string id;

    public float axisMarkerLength;
    public float xAxisPosition;

    public float yAxisMarkerDist;
    public int yAxisMarkerNum;

    public float xAxisMarkerDist;
    public int xAxisMarkerNum;

    public float visibleTimeInterval;
    public int curveXResolution;
    public float curveValueOffset;
    public float curveValueScale;
    public float curveTimeScale;

    public Color curveColor;

    private bool isEnabled = false;

    private float curveTime = 0f;
    private float curveSinusTime = 0f;
    private bool hasFullRow = false;
    private int curveValuePosition = 0;
    private float valueXScale;
    private float[] values;
    private float curValue = 0f;

    public float scaleFactor = 2.0f;

    public bool testCurve;

	// Use this for initialization
	void Start () {
        values = new float[curveXResolution];
        // Gives the width per slot: markers 10 apart with 11 markers over 100 slots give
        // (10*10)/100 = 1 unit.
        valueXScale = (xAxisMarkerDist * (xAxisMarkerNum - 1)) / curveXResolution;
    }
	
	public void Enable()
    {
        // Restarts at slot 0 and clears hasFullRow, so stale samples from an earlier run are not
        // drawn even though the array keeps them.
        isEnabled = true;
        curveTime = 0f;
        hasFullRow = false;
        curveValuePosition = 0;
        curveSinusTime = 0f;
    }

    public void Disable()
    {
        isEnabled = false;
    }
	
    public void DrawValue(float nVal)
    {
        testCurve = true;
        curveTime += Time.deltaTime;
        curveSinusTime += Time.deltaTime * curveTimeScale;

        // Slot index from elapsed time, clamped to the last slot; e.g. an interval of 5, 100 slots
        // and curveTime 1.23 give floor(24.6) = 24.
        int valueReachedPosition = Mathf.Min(Mathf.FloorToInt((curveTime / (float)visibleTimeInterval) * curveXResolution), curveXResolution - 1);

        float currentValue = nVal * scaleFactor;


            // Every slot skipped since the last call gets the same sample, so a slow frame leaves
            // a flat step rather than a gap.
            while (valueReachedPosition > curveValuePosition)
        {
            curveValuePosition++;
            values[curveValuePosition] = currentValue;
        }

        curValue = currentValue;
    }

    void OnPostRender()
    {
        if(isEnabled && testCurve)
        {
            Vector3 right = container.transform.right * container.transform.lossyScale.x;
            Vector3 up = container.transform.up * container.transform.lossyScale.y;
            //The actual world position of the top left corner of the interval graph (origin)
            Vector3 pos = container.transform.position + topLeft.x * right + topLeft.y * up;

            lineMaterial.SetPass(0);

            GL.Begin(GL.LINES);
            GL.Color(Color.white);

            // Y Axis
            GL.Vertex(pos);
            GL.Vertex(pos + size.y * up);

            // X Axis
            GL.Vertex(pos + xAxisPosition * up);
            GL.Vertex(pos + xAxisPosition * up + size.x * right);

            // Y Axis Marker
            for(int a = 0; a < yAxisMarkerNum; ++a)
            {
                GL.Vertex(pos - yAxisMarkerDist * a * up);
                GL.Vertex(pos - yAxisMarkerDist * a * up
                    - axisMarkerLength * right);
            }

            // X Axis Marker
            for(int a = 0; a < xAxisMarkerNum; ++a)
            {
                GL.Vertex(pos + xAxisMarkerDist * a * right
                    + xAxisPosition * up);
                GL.Vertex(pos + xAxisMarkerDist * a * right
                    - axisMarkerLength * up + xAxisPosition * up);
            }

            // Draw Values
            GL.Color(curveColor);

            for(int a = 0; a < curveXResolution-1; ++a)
            {
                // Before the first wrap, only segments behind the write position are drawn. After
                // it, every segment is drawn except the one starting at the write position, which
                // leaves a gap between new and old data.
                if (a < curveValuePosition || (hasFullRow && a != curveValuePosition))
                {
                    GL.Vertex(pos + a * valueXScale * right + (xAxisPosition + values[a]) * up);
                    GL.Vertex(pos + (a + 1) * valueXScale * right + (xAxisPosition + values[a+1]) * up);
                }
            }

            GL.End();

            // The wrap happens here, so the trace only restarts while this camera renders.
            if(curveValuePosition >= (curveXResolution - 1))
            {
                curveTime = 0f;
                curveValuePosition = 0;
                values[curveValuePosition] = curValue;
                hasFullRow = true;
            }
        }
    }
}
