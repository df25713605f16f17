/*
 * Shows, hides and enables each listed ButtonRefHolder according to the current ventilation mode.
 * ModeIsVirtual picks which mode is compared: the virtual mode or the active mode. Start, OnEnable
 * and the ModeChange event all route into the same pair of checks. For the shared pressure button,
 * the checks first rewrite its label, unity_ID and value text for the mode, and only then test
 * whether it belongs to that mode. After the check, a TurnOnDisabledAbsentForModes on the same
 * object gets its turn, and OnDisable makes every holder visible again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VentBackend;

public class ButtonRefList : MonoBehaviour
{
    /// <summary>
    /// When true, holders are matched against VirtualVentilationMode and
    /// IsParamActiveInVirtualMode; when false, against ActiveVentilationMode and
    /// IsParamActiveInCurrentMode.
    /// </summary>
    public bool ModeIsVirtual = true;

    /// <summary>
    /// Holders are kept free of duplicates by AddButtonRefHolder; list changes take effect at the
    /// next check.
    /// </summary>
    [SerializeField]
    private List<ButtonRefHolder> buttonRefHolders = new List<ButtonRefHolder>();
    /// <summary>
    /// Looked up only by CheckUnityID.
    /// </summary>
    private List<string> UnityIDs = new List<string>(new string[] { "Rate", "VT"});
    /// <summary>
    /// Stays null until Start runs; while it is null, both checks visit every holder but change
    /// nothing.
    /// </summary>
    private ParameterLogic _sceneParamLogic;
    private TurnOnDisabledAbsentForModes todafm;

    // Use this for initialization
    void Start ()
    {
        _sceneParamLogic = VentilatorLogic.Instance.myPM;
        
        if(ModeIsVirtual)
        {
            VirtualModeButtonCheck();
        }
        else
        {
            ActiveModeButtonCheck();
        }

        // Runs after the check, so the other component sees the visibility just set.
        todafm = gameObject.GetComponent<TurnOnDisabledAbsentForModes>();
        if(todafm != null)
        {
            todafm.CallAfterButtonList();
        }

        // Subscribed here and removed only in OnDestroy, so mode changes still run the check while
        // this object is disabled.
        EventSystemExtension.ModeChange.AddListener(CheckModeForButtons);
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so this pass meets a null
    /// _sceneParamLogic and does nothing; Start repeats it.
    /// </summary>
    void OnEnable()
    {
        if (ModeIsVirtual)
        {
            VirtualModeButtonCheck();
        }
        else
        {
            ActiveModeButtonCheck();
        }

        todafm = gameObject.GetComponent<TurnOnDisabledAbsentForModes>();
        if (todafm != null)
        {
            todafm.CallAfterButtonList();
        }
    }

    public void CheckModeForButtons()
    {
        if (ModeIsVirtual)
        {
            VirtualModeButtonCheck();
        }
        else
        {
            ActiveModeButtonCheck();
        }
    }

    private void VirtualModeButtonCheck()
    {
        foreach (ButtonRefHolder BRH in buttonRefHolders)
        {
            if(_sceneParamLogic != null)
            {
                // A holder with a null or empty ID is hidden and skips all later steps.
                if (BRH.unity_ID == "" || BRH.unity_ID == null)
                {
                    BRH.gameObject.SetActive(false);
                    continue;
                }

                // One button serves both pressure IDs; it is relabelled through idTexts[1], so
                // that entry must exist. PSIMV+ gives the Pinsp label and ID. NIV-ST gives the
                // Pcontrol label but the Pinsp ID. Any other mode gives Pcontrol for both. Because
                // unity_ID is rewritten, the next call still matches this branch.
                if (BRH.unity_ID.Equals("Pinsp") || BRH.unity_ID.Equals("Pcontrol"))
                {
                    LangScript VentilationModeLS = ApplicationManager.Instance.SceneLangScript;
                    string _mainModeName = VentilatorLogic.Instance.virtualModeName;
                    if (VentilationModeLS != null)
                    {
                        if (_mainModeName.Equals("PSIMV+"))
                        {
                            BRH.idTexts[1].T.text = VentilationModeLS.GetTranslatedText("LM_LanguageID_Label_PtCapPinsp");
                            BRH.idTexts[1].id = "LM_LanguageID_Label_PtCapPinsp";
                            BRH.unity_ID = "Pinsp";
                        }
                        else
                        {
                            BRH.idTexts[1].T.text = VentilationModeLS.GetTranslatedText("LM_LanguageID_Label_PtCapPcontrol");
                            BRH.idTexts[1].id = "LM_LanguageID_Label_PtCapPcontrol";
                            if (_mainModeName.Equals("NIV-ST"))
                            {
                                BRH.unity_ID = "Pinsp";
                            }
                            else
                            {
                                BRH.unity_ID = "Pcontrol";
                            }
                        }
                        // Shows the edit value of whichever parameter the ID now names.
                        BRH.SetValueText(VentilatorLogic.Instance.parameterLogic.GetParam(BRH.unity_ID).GetCurrentEditValueString());
                    }
                }

                // Only the TI and I_2_E branch reads this result.
                bool valid = _sceneParamLogic.IsParamActiveInVirtualMode(BRH.unity_ID);

                // These two IDs follow parameter validity alone and ignore validAndActiveForModes.
                if (BRH.unity_ID.Equals("TI") || BRH.unity_ID.Equals("I_2_E"))
                {
                    if(valid)
                    {
                        BRH.gameObject.SetActive(true);
                    }
                    else
                    {
                        BRH.gameObject.SetActive(false);
                    }
                }
                else
                {
                    bool ValidityOfMode = true;
                    bool Active = true;

                    // With no mode entries, the holder is hidden, except the two trigger IDs,
                    // which are logged and left as they are; the active-mode check hides those
                    // too.
                    if (BRH.validAndActiveForModes.Length == 0)
                    {
                        if (BRH.unity_ID.Equals("P_trigger") || BRH.unity_ID.Equals("Flow_trigger"))
                        {
                            Debug.Log("Trigger -> " + BRH.unity_ID);
                        }
                        else
                        {
                            BRH.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // The first entry whose mode equals the mode name sets visibility true and
                        // interactability from its active flag. If none matches, the holder is
                        // hidden and Active stays true. Example: entries {A inactive, B active} in
                        // mode B: A fails, B matches, so the holder is visible and interactable;
                        // in mode C it is hidden.
                        foreach (ActiveMode AM in BRH.validAndActiveForModes)
                        {
                            if (AM.mode.Equals(_sceneParamLogic.VirtualVentilationMode.name))
                            {
                                ValidityOfMode = true;
                                Active = AM.active;
                                break;
                            }
                            else
                            {
                                ValidityOfMode = false;
                            }
                        }
                        
                        BRH.gameObject.SetActive(ValidityOfMode);

                        // Interactability and ToggleEnabled are applied only when the holder also
                        // carries a Button.
                        Button btn = BRH.gameObject.GetComponent<Button>();
                        if (btn != null)
                        {
                            btn.interactable = Active;
                            BRH.ToggleEnabled(Active);
                        }
                    }
                }   
            }
        }
    }

    private void ActiveModeButtonCheck()
    {
        foreach (ButtonRefHolder BRH in buttonRefHolders)
        {
            if (_sceneParamLogic != null)
            {
                if(BRH.unity_ID == "" || BRH.unity_ID == null)
                {
                    BRH.gameObject.SetActive(false);
                    continue;
                }

                if (BRH.unity_ID.Equals("Pinsp") || BRH.unity_ID.Equals("Pcontrol"))
                {
                    LangScript VentilationModeLS = ApplicationManager.Instance.SceneLangScript;
                    VentModeID _mainModeID = VentilatorLogic.Instance.parameterLogic.GetCurrentModeID();
                    // The enum value cast to int indexes MODE_NAMES to get the same kind of name
                    // string the virtual check reads.
                    string _mainModeName = UnityID.MODE_NAMES[(int)_mainModeID];
                    if (VentilationModeLS != null)
                    {
                        if (_mainModeName.Equals("PSIMV+"))
                        {
                            BRH.idTexts[1].T.text = VentilationModeLS.GetTranslatedText("LM_LanguageID_Label_PtCapPinsp");
                            BRH.idTexts[1].id = "LM_LanguageID_Label_PtCapPinsp";
                            BRH.unity_ID = "Pinsp";
                        }
                        else
                        {
                            BRH.idTexts[1].T.text = VentilationModeLS.GetTranslatedText("LM_LanguageID_Label_PtCapPcontrol");
                            BRH.idTexts[1].id = "LM_LanguageID_Label_PtCapPcontrol";
                            if (_mainModeName.Equals("NIV-ST"))
                            {
                                BRH.unity_ID = "Pinsp";
                            }
                            else
                            {
                                BRH.unity_ID = "Pcontrol";
                            }
                        }
                        BRH.SetValueText(VentilatorLogic.Instance.parameterLogic.GetParam(BRH.unity_ID).GetCurrentEditValueString());
                    }
                }

                bool valid = _sceneParamLogic.IsParamActiveInCurrentMode(BRH.unity_ID);

                if (BRH.unity_ID.Equals("TI") || BRH.unity_ID.Equals("I_2_E"))
                {
                    if (valid)
                    {
                        BRH.gameObject.SetActive(true);
                    }
                    else
                    {
                        BRH.gameObject.SetActive(false);
                    }
                }
                else
                {
                    bool ValidityOfMode = true;
                    bool Active = true;

                    if (BRH.validAndActiveForModes.Length == 0)
                    {
                        BRH.gameObject.SetActive(false);
                    }
                    else
                    {
                        foreach (ActiveMode AM in BRH.validAndActiveForModes)
                        {
                            if (AM.mode.Equals(_sceneParamLogic.ActiveVentilationMode.name))
                            {
                                ValidityOfMode = true;
                                Active = AM.active;
                                break;
                            }
                            else
                            {
                                CheckUnityID(BRH.unity_ID);
                                ValidityOfMode = false;
                            }
                        }
                        BRH.gameObject.SetActive(ValidityOfMode);

                        Button btn = BRH.gameObject.GetComponent<Button>();
                        if (btn != null)
                        {
                            btn.interactable = Active;
                            BRH.ToggleEnabled(Active);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adding an existing holder is ignored.
    /// </summary>
    public void AddButtonRefHolder(ButtonRefHolder br)
    {
        if (!buttonRefHolders.Contains(br))
        {
            buttonRefHolders.Add(br);
        }
    }

    /// <summary>
    /// Removing a holder does not restore its visibility; it simply drops out of later checks.
    /// </summary>
    public void RemoveButtonRefHolder(ButtonRefHolder br)
    {
        if (buttonRefHolders.Contains(br))
        {
            buttonRefHolders.Remove(br);
        }
    }

    /// <summary>
    /// True only for the IDs listed in UnityIDs.
    /// </summary>
    private bool CheckUnityID(string unityID)
    {
        if (UnityIDs.Contains(unityID))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Undoes the hiding so every holder starts visible; OnEnable recomputes it on the next
    /// activation.
    /// </summary>
    void OnDisable()
    {
        foreach (ButtonRefHolder BRH in buttonRefHolders)
        {
            BRH.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Pairs with the subscription in Start.
    /// </summary>
    void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(CheckModeForButtons);
    }

    void Update()
    {
        
    }
}
