/*
 * Shows the male or female sprite on this object's Image based on the gender from the ventilator's
 * parameter logic. It re-checks on start, on enable, and whenever ChangeScenario or ParamRefresh
 * fires, and removes both listeners on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGenderSprite : MonoBehaviour {

	private Image myImage;

    public Sprite MaleSprite;
    public Sprite FemaleSprite;


    // Use this for initialization
    void Start () {
        if (myImage == null)
        {
            myImage = gameObject.GetComponent<Image>();
        }
        EventSystemExtension.ChangeScenario.AddListener(CheckGender);
        EventSystemExtension.ParamRefresh.AddListener(CheckGender);
        CheckGender();

    }

    void OnEnable () {
        CheckGender();
    }

    void OnDestroy()
    {
        EventSystemExtension.ChangeScenario.RemoveListener(CheckGender);
        EventSystemExtension.ParamRefresh.RemoveListener(CheckGender);

    }
	
	void CheckGender () {
        // OnEnable runs before Start, so the Image is fetched here as well.
        if (myImage == null)
        {
            myImage = gameObject.GetComponent<Image>();
        }
		// A gender value of 0 selects MaleSprite; any other value selects FemaleSprite.
		if (VentilatorLogic.Instance.parameterLogic.GetGender() == 0)
        {
            if (myImage != null)
            myImage.sprite = MaleSprite;
        }
        else
        {
            if (myImage != null)
            myImage.sprite = FemaleSprite;
        }
	}
}
