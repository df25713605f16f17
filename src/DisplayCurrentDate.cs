/*
 * Writes the current local time into a Text, formatted with the serialized format string and the
 * current culture. With b_onUpdateLoop off it writes once on each enable. With it on, a coroutine
 * rewrites the text every f_updateEveryXSeconds of scaled time until the flag is cleared or the
 * object is disabled. GetText and SetText read or override the label directly.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DisplayCurrentDate : MonoBehaviour
{
	[SerializeField]
	private Text txt_target;
    [SerializeField]
    private string format = "";
    [SerializeField]
    private float f_updateEveryXSeconds = 1f;
    [SerializeField]
    private bool b_onUpdateLoop;

	private void OnEnable()
	{
        if (!b_onUpdateLoop)
        {
            string time = System.DateTime.Now.ToString(format, CultureInfo.CurrentCulture);
            txt_target.text = time;

        }
        else
        {
            StartCoroutine(UpdateCoroutine());
        }
        
	}

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator UpdateCoroutine()
    {
        while (b_onUpdateLoop)
        {
            string time = System.DateTime.Now.ToString(format, CultureInfo.CurrentCulture);
            txt_target.text = time;
            yield return new WaitForSeconds(f_updateEveryXSeconds);
        }
        yield return null;
    }

    public string GetText()
    {
        return txt_target.text;
    }

    public void SetText(string text)
    {
        txt_target.text = text;
    }

}
