/*
 * Fills a title Text and a description Text from two TextAssets at start, and exposes setters that
 * other code can call later; each step is skipped when its asset or its Text target is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScenarioText : MonoBehaviour {

    public Text TitleText;
    public Text ScenarioText;

    public TextAsset scenarioTextTITLEAssetTEMP;
    public TextAsset scenarioTextDESCRIPTIONAssetTEMP;

	// Use this for initialization
	void Start () {
		if (scenarioTextTITLEAssetTEMP != null)
        {
            SetScenarioTitle(scenarioTextTITLEAssetTEMP.text);
        }
        if (scenarioTextDESCRIPTIONAssetTEMP != null)
        {
            SetScenarioDescription(scenarioTextDESCRIPTIONAssetTEMP.text);
        }
	}

    /// <summary>
    /// A null TitleText makes this a no-op, so callers need not check it.
    /// </summary>
    public void SetScenarioTitle(string title)
    {
        if (TitleText != null)
        {
            TitleText.text = title;
        }
    }

    public void SetScenarioDescription(string description)
    {
        if (ScenarioText != null)
        {
            ScenarioText.text = description;
        }
    }
}
