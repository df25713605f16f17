/*
 * Confirm button for choosing a ventilation mode from a set of mode buttons. Each mode button maps
 * to a mode name and becomes the current selection when clicked; the confirm button is disabled
 * while that selection already equals the active mode. CatchButtonClick shows the translated name
 * and applies the mode either as the virtual mode or directly as the active mode, then has the
 * ButtonRefList recheck its buttons. On enable, the button for the active mode is preselected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmMode : MonoBehaviour
{
    public ButtonRefList myBRL;
    public ButtonToString[] BS;
    public Text tToChange;
    public TextMeshProUGUI alttToChange;
    public bool bDefaultFirstofArray = false;
    public bool changesVirtual = true;

    Button _myButton;
    Text _myText;
    private bool started = false;
    public Color enabledTextColor = new Color(255f / 255f, 255f / 255f, 255f / 255f);
    public Color disabledTextColor = new Color(21f / 255f, 55f / 255f, 104f / 255f);
    /// <summary>
    /// Maps each mode button in BS to its mode name; it is filled once, by whichever of Start or
    /// OnEnable runs first.
    /// </summary>
    Dictionary<Button, string> ModeParam = new Dictionary<Button, string>();

    RadioButtonManager myRBManager;

    public bool C6_ModeManager = false;

    Button currentButton;

    void Start()
    {
        if(!started)
        {
            _myButton = gameObject.GetComponent<Button>();
            _myText = this.GetComponentInChildren<Text>();
            foreach (ButtonToString bts in BS) {
                ModeParam[bts.b] = bts.s;
                Button tempButton = bts.b;
                bts.b.onClick.AddListener(() => { SetLastButtonClicked(tempButton); });
            }

            if (bDefaultFirstofArray && BS.Length > 0)
            {
                SetLastButtonClicked(BS[0].b);
                CatchButtonClick();
            }

            started = true;
        }
    }

	void OnEnable ()
    {
        // OnEnable runs before Start on first activation, so setup normally happens here. The
        // started flag keeps the listeners from being added twice.
        if(!started)
        {
            _myButton = gameObject.GetComponent<Button>();
            _myText = this.GetComponentInChildren<Text>();
            foreach (ButtonToString bts in BS) {
                ModeParam[bts.b] = bts.s;
                // Copying to a local gives each listener its own button, so a click reports which
                // mode button was pressed.
                Button tempButton = bts.b;
                bts.b.onClick.AddListener(() => { SetLastButtonClicked(tempButton); });
            }

            if (bDefaultFirstofArray && BS.Length > 0)
            {
                SetLastButtonClicked(BS[0].b);
                CatchButtonClick();
            }

            started = true;
        }
        
        Button modeToClickOnEnable = null;
        string ventilatorMode = VentilatorLogic.Instance.activeModeName;
        // If several buttons map to the active mode, the last one the loop visits wins.
        foreach (Button key in ModeParam.Keys) {
            if (ModeParam[key] == ventilatorMode)
            {
                modeToClickOnEnable = key;
            }
        }

        if (modeToClickOnEnable != null)
        {
            SetLastButtonClicked(modeToClickOnEnable);
            if (myRBManager == null)
            {
                // myRBManager is assigned only here, and only when a button matches the active
                // mode. Until then, SetLastButtonClicked skips the radio manager.
                myRBManager = gameObject.GetComponent<RadioButtonManager>();
            }
            if (myRBManager != null)
            {
                myRBManager.ButtonClicked(modeToClickOnEnable);
            }
        }
    }

    public void SetLastButtonClicked (Button b) {
        currentButton = b;

        if (ModeParam.ContainsKey(currentButton))
        {
            if (VentilatorLogic.Instance.activeModeName == ModeParam[currentButton])
            {
                SetButtonInactive();
            }
            else
            {
                if (C6_ModeManager && myRBManager != null)
                {
                    myRBManager.ButtonClicked(b);
                }

                SetButtonActive();
            }
        }
	}

	void SetButtonActive()
    {
		if (_myText != null)
			_myText.color = enabledTextColor;
		if(_myButton != null)
			_myButton.interactable = true;
	}

	void SetButtonInactive() 
    {
		if (_myText != null)
			_myText.color = disabledTextColor;
		if(_myButton != null)
			_myButton.interactable = false;
	}

    public void CatchButtonClick () {
        // Falls back to the current virtual mode name when no mapped button is selected.
        var modeToSet = VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name;
        if (currentButton != null && ModeParam.ContainsKey(currentButton)) {
            modeToSet = ModeParam[currentButton];
        }

        // Uses Unity's object-to-bool test. With neither label assigned the method does nothing,
        // and tToChange takes precedence over alttToChange.
        if (tToChange || alttToChange) {
            LangScript LS = FindObjectOfType<LangScript> ();

            if (tToChange)
            {
                tToChange.text = LS.GetModeNameTranslation(modeToSet);
            }
            else
            {
                alttToChange.text = LS.GetModeNameTranslation(modeToSet);
            }            

            if (changesVirtual) {
                VentilatorLogic.Instance.parameterLogic.SetVirtualVentilationMode (modeToSet);
                if (myBRL != null)
                    myBRL.CheckModeForButtons (); 
            } else {
                VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode (modeToSet);
                // When the mode is applied directly, a user-mode-change start, a backup trigger
                // with false, and a user-mode-change end are fired in that order.
                EventSystemExtension.TriggerUserModeChange(true);
                EventSystemExtension.TriggerBackUp(false);
                EventSystemExtension.TriggerUserModeChange(false);

                if (myBRL != null)
                    myBRL.CheckModeForButtons (); 
            }
        }
    }
}
