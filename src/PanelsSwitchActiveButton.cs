using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelsSwitchActiveButton : MonoBehaviour {

    //Establish all needed references
	public RadioButtonManager RBM;
	public LayoutManager LM;
    public ModeManager TopPanelModeManager;
    //Direct Radio Panels
    public Button WaveFormTop;
    public Button GraphicsTop;
    public Button LoopsTop;
    public Button TrendTop;
    
    //References
    [SerializeField]private Dropdown dd_trends;

    void OnEnable(){

        //Make sure ModeManager and LayoutManager are in the game and referenced to carry out desired functionality
		if (RBM != null && LM != null) {
            //The switch to point to what button would be selected

            //Check if selected field has field curve on it
            if(LM.SelectedField.currentCD != null)
            {
                string foundCurve = LM.SelectedField.currentCD.name;
                foundCurve = foundCurve.Replace("Curve Display ", "");

                //Get the proper part of the Heirarchy for Curves by waitng for button to be pressed that carries out that function
                if(WaveFormTop != null && WaveFormTop.interactable && WaveFormTop.onClick != null){
                    WaveFormTop.onClick.Invoke();
                }
                
                switch (foundCurve)
                {
                    case "Paw":
                        foreach(Button btnPaw in RBM.MyRadioButtons)
                        {
                            if (btnPaw.gameObject.name.StartsWith(foundCurve) && !btnPaw.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnPaw);
                                return;
                            }
                        }
                        break;
                    case "Volume":
                        foreach (Button btnVolume in RBM.MyRadioButtons)
                        {
                            if (btnVolume.gameObject.name.StartsWith(foundCurve) && !btnVolume.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnVolume);
                                return;
                            }
                        }
                        break;
                    case "Flow":
                        foreach (Button btnFlow in RBM.MyRadioButtons)
                        {
                            if (btnFlow.gameObject.name.StartsWith(foundCurve) && !btnFlow.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnFlow);
                                return;
                            }
                        }
                        break;
                    case "PCO2":
                        foreach (Button btnPCO2 in RBM.MyRadioButtons)
                        {
                            if (btnPCO2.gameObject.name.StartsWith(foundCurve) && !btnPCO2.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnPCO2);
                                return;
                            }
                        }
                        break;
                    case "FCO2":
                        foreach (Button btnFCO2 in RBM.MyRadioButtons)
                        {
                            if (btnFCO2.gameObject.name.StartsWith(foundCurve) && !btnFCO2.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnFCO2);
                                return;
                            }
                        }
                        break;
                    case "Pes":
                        foreach (Button btnPes in RBM.MyRadioButtons)
                        {
                            if (btnPes.gameObject.name.StartsWith(foundCurve) && !btnPes.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnPes);
                                return;
                            }
                        }
                        break;
                    case "Ptrach":
                        foreach (Button btnPtrach in RBM.MyRadioButtons)
                        {
                            if (btnPtrach.gameObject.name.StartsWith(foundCurve) && !btnPtrach.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnPtrach);
                                return;
                            }
                        }
                        break;
                    case "Ptranspulm":
                        foreach (Button btnPtranspulm in RBM.MyRadioButtons)
                        {
                            if (btnPtranspulm.gameObject.name.StartsWith(foundCurve) && !btnPtranspulm.gameObject.name.Contains("/"))
                            {
                                RBM.ButtonClicked(btnPtranspulm);
                                return;
                            }
                        }
                        break;
                    default:
                        Debug.LogError("Current curve name " + foundCurve + " is unaccounted for.", LM.SelectedField.currentCD);
                        break;
                }
                return;
            }
			bool enableAll = true; //If no default was specified that would conflict, then the panel is not interactable in switching other Panels except Graphics
            //Note that all the Popup modes are ALSO on the Graphics field so that they get enabled correctly from LAYOUT MANAGER and are not local field changes.
            //If the current field button is for Lung, display the graphics for the lung mode
            if (LM.LungButton != null && LM.buttonToField[LM.LungButton] == LM.SelectedField) {
				foreach (Button btn in RBM.MyRadioButtons) {
					if (btn != null) {
						if (btn.gameObject.name.StartsWith (LM.LungButton.gameObject.name)) {
							RBM.ButtonClicked (btn);
							enableAll = false;
						}
					} else {
						Debug.LogError ("BUTTON is null and shouldn't be");
					}
				}
                //Tell the Graphics Placard Instance to switch toward Graphics, but don't turn off other interactable things
				if (GraphicsTop != null && GraphicsTop.interactable && GraphicsTop.onClick != null) {
					GraphicsTop.onClick.Invoke ();
				}
			}
            //If the current field button is for a SettingsView, display the graphics for the settings view
            if (LM.SettingsButton != null && LM.buttonToField[LM.SettingsButton] == LM.SelectedField) {
				foreach (Button btn in RBM.MyRadioButtons) {
					if (btn.gameObject.name.StartsWith (LM.SettingsButton.gameObject.name)) {
						RBM.ButtonClicked (btn);
						enableAll = false;
					}
				}
                //Tell the Graphics Placard Instance to switch toward Graphics, but don't turn off other interactable things
				if (GraphicsTop != null && GraphicsTop.interactable && GraphicsTop.onClick != null ) {
					GraphicsTop.onClick.Invoke ();
				}
			}
            //If the current field button is for ASV, display the graphics for the ASV panel
            if (LM.ASVButton != null && LM.buttonToField[LM.ASVButton] == LM.SelectedField) {

				foreach (Button btn in RBM.MyRadioButtons) {
					if (btn.gameObject.name.StartsWith (LM.ASVButton.gameObject.name)) {
						RBM.ButtonClicked (btn);
						enableAll = false;
					}
				}
                //Tell the Graphics Placard Instance to switch toward Graphics, but don't turn off other interactable things
                if (GraphicsTop != null && GraphicsTop.interactable && GraphicsTop.onClick != null ) {
					GraphicsTop.onClick.Invoke ();
				}
			}
            //If the current field button is for Monitoring, display the graphics for the PatientDataPanelSettings panel
            if (LM.MonitoringButton != null && LM.buttonToField[LM.MonitoringButton] == LM.SelectedField) {
				foreach (Button btn in RBM.MyRadioButtons) {
					if (btn.gameObject.name.StartsWith (LM.MonitoringButton.gameObject.name)) {
						RBM.ButtonClicked (btn);
						enableAll = false;
					}
				}
                //Tell the Graphics Placard Instance to switch toward Graphics, but don't turn off other interactable things
                if (GraphicsTop != null && GraphicsTop.interactable && GraphicsTop.onClick != null) {
					GraphicsTop.onClick.Invoke ();
				}
			}

            //Checks if field is a loop and changes path accordingly
            if (LM.SelectedField.rt != null) {
                Debug.Log("Selected field rt " + LM.SelectedField.rt.name, LM.SelectedField.rt);

                
                //Makes a Button to store the reference for the loop mode being displayed
                Button loopPanelTrendPanelBtn = null;

                //Search for a button that is the loop mode being displayed
                foreach (Button comp in LM.buttonToField.Keys) {
                    if (comp == null || comp.name.StartsWith("Field")) { continue; }
                    if (LM.SelectedField.position == LM.buttonToField[comp].position) {
                        loopPanelTrendPanelBtn = comp;
                        break;
                    }
                }
                //Found it! Found the button for the loop mode!
                if(loopPanelTrendPanelBtn != null) {
                    //Doesnt have a loop panel manager...but may have a TrendUI instead
                    //Get the reference
                    LoopPanelManager foundSLPMMono = loopPanelTrendPanelBtn.GetComponentInChildren<LoopPanelManager>();
                    //If its a looppanelmanager
                    if(foundSLPMMono != null) {
                        //Check that loop panels is interactable and has a reference, then invoke. This gets called when swapping from Top Panel top Main Panels
                        if (LoopsTop != null && LoopsTop.interactable && LoopsTop.onClick != null) {
                            LoopsTop.onClick.Invoke();
                        }
                        //Takes the name of the loop selected and changes it to match button path
                        string curRTName = foundSLPMMono.name;
                        curRTName = curRTName.Replace("Loop Display ", "");
                        curRTName = curRTName.Replace(" ", "/");
                        //Go through each radio button and if it is the button path, then overwrite the current mode manager selection to display it
                        foreach (Button go in RBM.MyRadioButtons) {
                            if (go.gameObject.name.StartsWith(curRTName)) {
                                RBM.ButtonClicked(go);
                                enableAll = false;
                            }
                        }
                    }
                    //Found TrendUI instead of LoopPanelManager meaning it is a trend
                    else if(loopPanelTrendPanelBtn.GetComponentInChildren<TrendUI>() != null) {
                        if (TrendTop != null && TrendTop.interactable && TrendTop.onClick != null) {
                            TrendTop.onClick.Invoke();
                        }
                        Debug.Log("TrendUI in selected field button gameObject");
                    }
                }
            }

            //Let all the Radio Buttons be interactable again.
			if (enableAll) {
				foreach (Button btn in RBM.MyRadioButtons) {
					btn.interactable = true;
				}
			}

		}


	}
}
