/*
 * Writes the current local date and time, formatted with DTCSHARPFormat, into a Text on the same
 * object when none is assigned; it refreshes every physics step unless bOnlyOnCreation limits it
 * to Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateTimeText : MonoBehaviour
{

    public Text myDateTimeText;
    public string DTCSHARPFormat;
    public bool bOnlyOnCreation = false;

	// Use this for initialization
	void Start ()
    {
        if (myDateTimeText == null)
        {
            myDateTimeText = gameObject.GetComponent<Text>();
        }
        if (myDateTimeText != null)
        {
            System.DateTime dtNow = System.DateTime.Now;
            myDateTimeText.text = dtNow.ToString(DTCSHARPFormat);
        }
	}

    void FixedUpdate()
    {
        if (myDateTimeText != null && !bOnlyOnCreation)
        {
            System.DateTime dtNow = System.DateTime.Now;
            myDateTimeText.text = dtNow.ToString(DTCSHARPFormat);
        }
    }
}
