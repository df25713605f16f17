/*
 * Radio option that switches its colors and sprite between an inactive and an activated look.
 * Start applies the inactive look, finds the nearest RadioManagerActivables among its parents,
 * registers with it at presetIndex when that is 0 or more or appended otherwise, and routes the
 * child Button's clicks to that manager. The manager then drives Activate, where false means
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioActiveButton : MonoBehaviour, IActivatable
{
    public int presetIndex = -1;

    public MaskableGraphic[] graphicsToColorChange;

    public Color cInactiveColor;
    public Color cActivatedColor;

    public Sprite sInactiveSprite;
    public Sprite sActiveSprite;

    public Image iSpriteChange;

    Button myButton;

    public RadioManagerActivables parentRadioButtonManager;

    public void RadioButtonClicked ()
    {
        if (parentRadioButtonManager != null)
        {
            parentRadioButtonManager.ActivatableClicked(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Every listed graphic starts in the inactive color and the sprite target, if set, in the
        // inactive sprite.
        foreach (MaskableGraphic i in graphicsToColorChange)
        {
            i.color = cInactiveColor;
        }
        if (iSpriteChange != null)
        {
            iSpriteChange.sprite = sInactiveSprite;
        }

        myButton = this.gameObject.GetComponentInChildren<Button>();

        // Replaces any inspector-assigned manager with the parent lookup; without a parent manager
        // the button neither registers nor forwards clicks.
        parentRadioButtonManager = this.gameObject.GetComponentInParent<RadioManagerActivables>();

        if (parentRadioButtonManager != null)
        {

            if (presetIndex > -1)
            {
                parentRadioButtonManager.RegisterRadioButton(this, presetIndex);
            }
            else
            {
                parentRadioButtonManager.RegisterRadioButton(this);
            }

            myButton.onClick.AddListener(RadioButtonClicked);
        }
    }

    /// <summary>
    /// Inverted flag: false applies the activated colors and sprite, true the inactive ones, as
    /// RadioManagerActivables passes false only to the selected index.
    /// </summary>
    public void Activate (bool bActive)
    {
        if (!bActive)
        {
            ChangeActivatedColors();
            ChangeToActiveSprite();
        }
        else
        {
            ChangeToInactiveColors();
            ChangeToInactiveSprite();
        }
    }

    private void ChangeActivatedColors ()
    {
        foreach (MaskableGraphic i in graphicsToColorChange)
        {
            i.color = cActivatedColor;
        }
    }

    private void ChangeToActiveSprite ()
    {
        if (iSpriteChange != null)
        {
            iSpriteChange.sprite = sActiveSprite;
        }

    }

    private void ChangeToInactiveColors ()
    {
        foreach (MaskableGraphic i in graphicsToColorChange)
        {
            i.color = cInactiveColor;
        }
    }

    private void ChangeToInactiveSprite () {
        if (iSpriteChange != null) {
            iSpriteChange.sprite = sInactiveSprite;
        }
    }
}
