/*
 * Drives a vertical bar gauge. Gray bars grow from the top and bottom for the maximum and minimum
 * settings, a blue bar marks a limit, and a line marks the current value, all placed from
 * percentages scaled by pixelHeight.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarView : MonoBehaviour {

    //targets of actual data
    public Text currentValText;
    public RectTransform CurrentValLine;

    //inputfield/slider with max value
    public string unity_ID_Max;

    //inputfield/slider with min value
    public string unity_ID_Min;

    public RectTransform GrayBarBottom;
    public RectTransform GrayBarTop;
    public RectTransform RedTop;

    public RectTransform BlueTop;

    //Height of monitor graph object
    public float pixelHeight = 100.0f;


    /// <summary>
    /// A value of --- hides the current-value line and any other text shows it again;
    /// MoveCurrentValueLine does nothing while the line is hidden.
    /// </summary>
    public void SetCurrentValText(string valText)
    {
        if(currentValText != null)
        {
            currentValText.text = valText;
            if(currentValText.text == "---")
            {
                CurrentValLine.gameObject.SetActive(false);
            }
            else if(!CurrentValLine.gameObject.activeSelf && currentValText.text != "---")
            {
                CurrentValLine.gameObject.SetActive(true);
            }
        }
    }

    public void MoveCurrentValueLine(float percent)
    {
        if(CurrentValLine != null && CurrentValLine.gameObject.activeSelf)
        {
            // Percent is clamped to 0 to 100 and the line moves downward: with pixelHeight 100, 40
            // puts it at y -40 and 150 is treated as 100.
            if(percent < 0)
            {
                percent = 0;
            }
            else if(percent > 100)
            {
                percent = 100.0f;
            }

            float myPixelHeight = pixelHeight / 100.0f;

            CurrentValLine.anchoredPosition = new Vector2(CurrentValLine.anchoredPosition.x, -myPixelHeight * percent);
        }
    }

    private void MoveBlueLimitationBar(float percent)
    {        
        if(percent < 0)
        {
            percent = 0;
        }
        else if(percent > 100)
        {
            percent = 100.0f;
        }       

        var pixelHeight = this.pixelHeight / 100.0f;

        BlueTop.sizeDelta = new Vector2(BlueTop.sizeDelta.x, pixelHeight * percent);
    }

    /// <summary>
    /// The gray top bar height is pixelHeight times percent over 100. Whenever BlueTop is assigned,
    /// the blue bar is redrawn from blueLimitPercent, which is 10 unless given, giving 10 px at the
    /// default height.
    /// </summary>
    public void MoveMaxBarPercent(float percent, float blueLimitPercent = 10.0f)
    {        
        if (percent < 0)
        {
            percent = 0;
        }
        else if (percent > 100)
        {
            percent = 100.0f;
        }

        var pixelHeight = this.pixelHeight / 100.0f * percent;

        if (GrayBarTop != null)
        {
            GrayBarTop.sizeDelta = new Vector2(GrayBarTop.sizeDelta.x, pixelHeight);
        }
        
        if (BlueTop != null)
        {
            MoveBlueLimitationBar(blueLimitPercent);
        }
    }

    public void MoveMinBarPercent(float percent)
    {
        if (percent < 0)
        {
            percent = 0;
        }
        else if (percent > 100)
        {
            percent = 100.0f;
        }

        var pixelHeight = this.pixelHeight / 100.0f * percent;
        if (GrayBarBottom != null)
        {
            GrayBarBottom.sizeDelta = new Vector2(GrayBarBottom.sizeDelta.x, pixelHeight);
        }
    }
}
