/*
 * Moves a UI element by setting only the Y component of its RectTransform pivot to one of two
 * configured values, leaving X untouched. The RectTransform is cached in Start, so calls made
 * before Start do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectPositionChanger : MonoBehaviour
{
    RectTransform myRectTransform;

    public float TopPivotPosy;
    public float BottomPivotPos = 1.9f;

    // Use this for initialization
    void Start()
    {
        myRectTransform = this.gameObject.GetComponent<RectTransform>();
    }

    public void SetPositionBottomOrTop (bool top)
    {
        if (top)
        {
            SetTopPosition();
        }
        else SetBottomPosition();
    }

    public void SetTopPosition()
    {
        if (myRectTransform != null)
        {
            myRectTransform.pivot = new Vector2(myRectTransform.pivot.x, TopPivotPosy);
        }
    }

    public void SetBottomPosition()
    {
        if (myRectTransform != null)
        {
            myRectTransform.pivot = new Vector2(myRectTransform.pivot.x, BottomPivotPos);
        }
    }
}
