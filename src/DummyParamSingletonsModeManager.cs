/*
 * Connects UI parameter buttons to ParameterLogic's two parameter sets, choosing
 * ActiveVentilationMode or VirtualVentilationMode by a boolean on each call. Most public methods
 * are lookups that turn a parameter's edit value, limits or formatted text into numbers or
 * percentages for sliders and bars. When an id is not found they return -10000, -100, -1 or "NID".
 * Editing runs StartEdit, then Increase or Decrease calls, then EndEdit. StartEdit records which
 * set is being edited, and soft limits on GlobalVariables.activeControl can block steps until
 * EndEdit recomputes them.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyParamSingletonsModeManager
{

    public int iRegisteredButtonCount = 0;

    //private analog only
    private Button _activeButton;
    private ButtonRefHolder _activeBRef;
    //analog stuff ends



    private ParameterLogic parameterLogic;


    /// <summary>
    /// Written by StartEdit and compared with each button's virtual flag in the Calculate methods.
    /// While it is false only active-mode steps take effect, and while it is true only virtual-mode
    /// ones do.
    /// </summary>
    private bool currentModdedIsVirtual = false;



    /// <summary>
    /// Every lookup and step here goes through this ParameterLogic, except EndEdit's soft-limit
    /// read, which uses VentilatorLogic.Instance.parameterLogic.
    /// </summary>
    public DummyParamSingletonsModeManager(ParameterLogic parameterLogic)
    {
        this.parameterLogic = parameterLogic;
    }

    //Ventilation logic buttons
    public void CatchUnregistered(ButtonRefHolder b)
    {

        // A button with a null or empty id is logged, with itself as context, and otherwise
        // ignored. Any button with an id triggers a global parameter refresh.
        if (b.unity_ID == "" || b.unity_ID == null)
        {
            Debug.LogError("Missing unity ID on ", b);
            return;
        }
        EventSystemExtension.TriggerParamRefresh();

    }

    /// <summary>
    /// Returns the edit value, which can differ from the committed value while editing. -10000
    /// means the lookup gave no parameter.
    /// </summary>
    public float GetEditValueFloat(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        float ret = -10000f;

        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                ret = param.GetCurrentEditValueFloat();
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                ret = param.GetCurrentEditValueFloat();
            }
        }
        return ret;
    }

    /// <summary>
    /// The slider's upper end prefers the dynamic maximum when one exists, so it can be tighter
    /// than the static maximum. -10000 means the id is missing.
    /// </summary>
    public float GetMaxValueFloatForSlider(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        float ret = -10000f;

        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                        if (param.HasDynamicMax())
                        {
                         
                            ret = param.GetDynamicMax();
                        }
                        else
                        {
                         
                            ret = param.GetMaxValue();
                        }
            
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                ret = param.HasDynamicMax() ? param.GetDynamicMax() : param.GetMaxValue();
                
            }
        }
        return ret;
    }


    /// <summary>
    /// Mirrors the maximum lookup: the dynamic minimum if present, otherwise the static minimum,
    /// and -10000 when the id is missing.
    /// </summary>
    public float GetMinValueFloatForSlider(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        float ret = -10000f;

        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
             
                ret = param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue();
               
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {


                ret = param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue();

            }
        }

        return ret;
    }

    /// <summary>
    /// Looks only in the virtual set, whatever is being edited. The cast requires a
    /// ControlledNumberParameter; any other parameter type throws InvalidCastException.
    /// </summary>
    public float GetResValueFloatForSlider(string unity_id)
    {
        ControlledParameter param = null;

        float ret = -10000f;
  
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
            ret = ((ControlledNumberParameter)param).GetEditValueResolution(false);
            }
            else
            {
                Debug.LogError("p was null");
            }
        
        return ret;
    }


    /// <summary>
    /// Toggles the remembered button: pressing the same button again clears it, and pressing a
    /// different one replaces it.
    /// </summary>
    public void StartParamModification(ButtonRefHolder br, UnityEngine.UI.Button bT)
    {
        //manage buttons
        if (_activeButton == bT)
        {
            _activeButton = null;
        }
        else
        {
            _activeButton = bT;
        }

    }


    /// <summary>
    /// Precondition: unity_ID must resolve to a control in the chosen set, because getControl's
    /// result is used directly. The soft-limit marker is shown only for active-set edits.
    /// </summary>
    public void StartEdit(ButtonRefHolder br, ParamControl p, bool bVirt)
    {
        if (!bVirt)
        {
            parameterLogic.ActiveVentilationMode.getControl(br.unity_ID).StartEditing();

            if (br.HasSoftLimit)
            {
                br.SoftLimitDot.SetActive(true);
            }
            
        }
        else {
            parameterLogic.VirtualVentilationMode.getControl(br.unity_ID).StartEditing();
        }
        // Must be recorded before any Increase or Decrease. The Calculate methods step a parameter
        // only when the button's virtual flag equals this value.
        currentModdedIsVirtual = bVirt;

    }


    /// <summary>
    /// confirmEdit is passed to EndEditing, which decides whether the edit is kept. The soft-limit
    /// state is recomputed afterwards from the resulting edit value.
    /// </summary>
    public void EndEdit(ButtonRefHolder br, ParamControl p, bool bVirt, bool confirmEdit)
    {
        if (!bVirt) { 
        parameterLogic.ActiveVentilationMode.getControl(br.unity_ID).EndEditing(confirmEdit);
         } else
        {
            parameterLogic.VirtualVentilationMode.getControl(br.unity_ID).EndEditing(confirmEdit);
        }


    
        if (br.HasSoftLimit)
        {
            // Read through the global parameter logic and without regard to bVirt, so a virtual
            // edit is checked against the active lookup of the same id.
            float currentModeValue = VentilatorLogic.Instance.parameterLogic.GetParam(br.unity_ID).GetCurrentEditValueFloat();

            
            //a new active mode needs new active limits
            if (Utils.Approximately(currentModeValue, br.SoftLimit, -11111f)) {
                // A value that approximately equals the soft limit leaves the lock inactive.
                br.IsSoftLimitActive = false;
            }
            else if (br.DownToUp)
            {
                // For an upward limit of 30, a value of 35 clears the lock and 25 keeps it; the
                // next branch reverses this for a downward limit. A control with neither direction
                // set keeps its previous lock state.
                br.IsSoftLimitActive = !(currentModeValue > br.SoftLimit); // if it is > access granted ( editing has been done ) etch
            }
            else if (br.UpToDown)
            {
                br.IsSoftLimitActive = !(currentModeValue < br.SoftLimit); // if limit was downto up
            }


            if (br.HasSoftLimit)
            {
                br.SoftLimitDot.SetActive(false);
            }
        }



        // Clears the hot-parameter dirty mark that Increase or Decrease set. The refresh event
        // fires before the end-of-editing event.
        GlobalVariables.HotParamIsDirty = false;

        EventSystemExtension.TriggerParamRefresh();
        EventSystemExtension.TriggerEndedEditingHotControl();
    }

    /// <summary>
    /// Only the sign of the change matters, because the Calculate methods step one edit increment
    /// in that direction. An unlisted control type makes no step but still reaches ParamChange and
    /// the dirty check.
    /// </summary>
    public void Increase(ButtonRefHolder br, ParamControl p)
    {
        switch (p._myParamControlType)
        {
            case ParamControl.ParamControlledType.Current:
                CalculateParamsAfterCurrentChange(1.0f, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Max:
                CalculateParamsAfterMaxChange(1.0f, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Min:
                CalculateParamsAfterMinChange(1.0f, br.unity_ID, br.bIsVirtual);
                break;
        }
        


        br.ParamChange();

        // The first step on the hot control marks it dirty, and the mark stays until EndEdit
        // clears it.
        if(GlobalVariables.HotParamIsDirty == false)
        {
            if (GlobalVariables.hotParamControl != null && p== GlobalVariables.hotParamControl)
            {
                GlobalVariables.HotParamIsDirty = true;
            }
        }

    }



    /// <summary>
    /// Same flow as Increase with the direction reversed; the case order differs but the mapping is
    /// the same.
    /// </summary>
    public void Decrease(ButtonRefHolder br, ParamControl p)
    {

        switch (p._myParamControlType)
        {
            case ParamControl.ParamControlledType.Current:
                CalculateParamsAfterCurrentChange(-1.0f, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Min:
                CalculateParamsAfterMinChange(-1.0f, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Max:
                CalculateParamsAfterMaxChange(-1.0f, br.unity_ID, br.bIsVirtual);
                break;
        }



        br.ParamChange();

        if (GlobalVariables.HotParamIsDirty == false)
        {
            if (GlobalVariables.hotParamControl != null && p == GlobalVariables.hotParamControl)
            {
                GlobalVariables.HotParamIsDirty = true;
            }
        }
    }

    /// <summary>
    /// Takes a parameter only when the button's virtual flag matches the flag recorded by
    /// StartEdit. On a mismatch, or an id getControl does not resolve, nothing changes.
    /// </summary>
    private void CalculateParamsAfterCurrentChange(float change, string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        if (!isVirtual && !currentModdedIsVirtual)
        {
            param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            param = parameterLogic.VirtualVentilationMode.getControl(unity_id);
        }

        if (param != null)
        {
            if (unity_id.Equals("Psupport"))
            {
                Debug.Log("UNITY ID: " + unity_id + " -- " + param.GetCurrentEditValueString());
            }


            bool mayChange = true;
            // Upward steps are refused while the active control holds an active upward soft limit
            // and the value is at or above it. With a limit of 30, values of 30 or 31 are locked
            // and 29 may still step.
            if (change > 0)
            {
                //do not allow increasign past the soft limit if that limit is active
                if (GlobalVariables.activeControl && GlobalVariables.activeControl.HasSoftLimit &&
                    GlobalVariables.activeControl.DownToUp && GlobalVariables.activeControl.IsSoftLimitActive)
                {
                    float currentValue = param.GetCurrentEditValueFloat();

                    if (Utils.Approximately(GlobalVariables.activeControl.SoftLimit, currentValue, -11111f) ||
                        currentValue > GlobalVariables.activeControl.SoftLimit)
                    {
                        //stay locked
                        mayChange = false;
                    }
                }
                    

                
                if (mayChange) {

                    // ICF special case
                    int tempPlaceCurr = param.GetCurrentValueInt(); //log before
                    // For Height_cm the change goes to the patient event log. The before value
                    // comes from GetCurrentValueInt and the after value from the edit value.
                    param.IncreaseEditValue();
                    int tempPlaceAfter = param.GetCurrentEditValueInt();
                    if (unity_id.Equals("Height_cm"))
                        {
                    
                        GameObject.FindObjectOfType<BugReport>().LogPatientEvent("Height from: " + tempPlaceCurr + " to: " + tempPlaceAfter);
                        }
                }
            }
            else
            {
                if (unity_id.Equals("Height_cm"))
                {
                    // Height_cm skips the soft-limit checks. At 132 or above it steps down and
                    // logs; below that it shows a user message instead. Both paths return early.
                    if (param.GetCurrentEditValueInt() >= 132) { 
                    //ICF special case
                    param.DecreaseEditValue();
                    
                        GameObject.FindObjectOfType<BugReport>().LogPatientEvent("Height from: " + param.GetCurrentValueInt().ToString() + " to: " + param.GetCurrentEditValueInt().ToString());
                        return;
                    }
                    else
                    {
                        Debug.LogWarning("TEMP - HEIGHT cannot go lower than 130");
                        GameObject.FindObjectOfType<UserMessage_ScenarioCanvasHolder>().SetActiveAndSetText("ERROR_function_not_available");
                        return;
                    }

                }
                else if (GlobalVariables.activeControl && GlobalVariables.activeControl.HasSoftLimit &&
                    GlobalVariables.activeControl.UpToDown && GlobalVariables.activeControl.IsSoftLimitActive)
                {
                    // Downward steps are refused while an active downward soft limit is held and
                    // the value is at or below it.
                    float currentValue = param.GetCurrentEditValueFloat();

                    if (Utils.Approximately(GlobalVariables.activeControl.SoftLimit, currentValue, -11111f) ||
                        currentValue < GlobalVariables.activeControl.SoftLimit)
                    {
                        //do not decrease past a locking upper limit
                        mayChange = false;
                    }
                }
            //Default case
            if (mayChange) { 
                       param.DecreaseEditValue();
            }
          
              
            }
        }

    }


    /// <summary>
    /// Steps the parameter with no soft-limit check, using the same rule that the button's flag
    /// must match currentModdedIsVirtual.
    /// </summary>
    private void CalculateParamsAfterMaxChange(float change, string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        if (!isVirtual && !currentModdedIsVirtual)
        {
            param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }

            }

        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            param = parameterLogic.VirtualVentilationMode.getControl(unity_id);

            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
        
    }


    /// <summary>
    /// Behaves the same as the maximum variant; the unity_id passed in decides which parameter is
    /// stepped.
    /// </summary>
    private void CalculateParamsAfterMinChange(float change, string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        if (!isVirtual && !currentModdedIsVirtual)
        {
            param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }

            }
        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            param = parameterLogic.VirtualVentilationMode.getControl(unity_id);

            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
    }




    //analog
    public float ReturnNewTriPercent(string unity_ID, bool bVirt)
    {
        // Returns the parameter's own percent value, or -100 when the id is absent from the chosen
        // set.
        ControlledParameter param = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {

                return param.GetCurrentValuePercent();
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {

                return param.GetCurrentValuePercent();
            }
        }

        return -100f;
    }

    /// <summary>
    /// True only for a ControlledNumberParameter that reports a maximum limit term; missing ids and
    /// other types give false.
    /// </summary>
    public bool HasActiveDynamicMax(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
                return param is ControlledNumberParameter && ((ControlledNumberParameter)param).HasMaxLimitTerm();
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                return param is ControlledNumberParameter && ((ControlledNumberParameter)param).HasMaxLimitTerm();
            }
        }
        return false;
    }
    /// <summary>
    /// Minimum counterpart: true only for a ControlledNumberParameter with a minimum limit term.
    /// </summary>
    public bool HasActiveDynamicMin(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
                return param is ControlledNumberParameter && ((ControlledNumberParameter)param).HasMinLimitTerm();
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                return param is ControlledNumberParameter && ((ControlledNumberParameter)param).HasMinLimitTerm();
            }
        }
        return false;
    }


    /// <summary>
    /// Returns -100 both for a missing id and for a parameter that is not a
    /// ControlledNumberParameter.
    /// </summary>
    public float ReturnNewDynamicMaxPercent(string unity_ID, bool bVirt)
    {
       
        if (unity_ID.Equals("Rate"))
        {

            Debug.LogWarning("RATE");
        }
     
        ControlledParameter param = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
                if (param is ControlledNumberParameter)
                {
                    return ((ControlledNumberParameter)param).GetCurrentDynamicMaxPercent();
                }
                else { return -100f; }
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                if (param is ControlledNumberParameter)
                {
                    return ((ControlledNumberParameter)param).GetCurrentDynamicMaxPercent();
                }
                else { return -100f; }
            }
        }

        return -100f;
    }

    /// <summary>
    /// Same rules as the dynamic-maximum percent, with -100 for a missing id or a non-number
    /// parameter.
    /// </summary>
    public float ReturnNewDynamicMinPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
 
                if (param is ControlledNumberParameter)
                {
                    return ((ControlledNumberParameter)param).GetCurrentDynamicMinPercent();
                }
                else { return -100f; }
               
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                if (param is ControlledNumberParameter)
                {
                    return ((ControlledNumberParameter)param).GetCurrentDynamicMinPercent();
                }
                else { return -100f; }
            }
        }

        return -100f;
    }
    
    /// <summary>
    /// Places the upper marker on a two-parameter bar whose scale runs from the max parameter's
    /// static maximum down to the min parameter's static minimum. Both ids must be found in the
    /// same set, otherwise -100.
    /// </summary>
    public float ReturnNewBarMaxWithUnityIds(string unity_ID_Max, string unity_ID_Min, bool bVirt)
    {
        ControlledParameter paramMax = null;
        ControlledParameter paramMin = null;
        

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Max, out paramMax))
            {
                if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Min, out paramMin))
                {
                    return calcMaxForBar(paramMax.GetCurrentEditValueFloat(), paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Max, out paramMax))
            {
                if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Min, out paramMin))
                {
                    return calcMaxForBar(paramMax.GetCurrentEditValueFloat(), paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }

        return -100f;
    }

    /// <summary>
    /// The arguments come min first, the reverse of the maximum version. The position is measured
    /// from the bottom of the shared scale.
    /// </summary>
    public float ReturnNewBarMinWithUnityIds(string unity_ID_Min, string unity_ID_Max, bool bVirt)
    {
        ControlledParameter paramMin = null;
        ControlledParameter paramMax = null;


        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Min, out paramMin))
            {
                if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Max, out paramMax))
                {
                    return calcMinForBar(paramMin.GetCurrentEditValueFloat(), paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Min, out paramMin))
            {
                if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Max, out paramMax))
                {
                    return calcMinForBar(paramMin.GetCurrentEditValueFloat(), paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }

        return -100f;
    }


    /// <summary>
    /// Single-parameter form: the scale is the parameter's own static range.
    /// </summary>
    public float ReturnNewBarMaxPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {

                return calcMaxForBar(param.GetCurrentEditValueFloat(), param.GetMaxValue(), param.GetMinValue());
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                return calcMaxForBar(param.GetCurrentEditValueFloat(), param.GetMaxValue(), param.GetMinValue());
            }
        }

        return -100f;
    }

    /// <summary>
    /// Percent measured down from the top: MaxMax 100, MinMin 0 and currentMax 80 give
    /// (100-80)/100*100 = 20. Values outside the range fall below 0 or above 100. Equal bounds make
    /// a float division by zero, which gives infinity or NaN.
    /// </summary>
    float calcMaxForBar(float currentMax, float MaxMax, float MinMin)
    {
        float diff = MaxMax - MinMin;
        return ((MaxMax - currentMax) / diff) * 100;

    }

    public float ReturnNewBarMinPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {

                return calcMinForBar(param.GetCurrentEditValueFloat(), param.GetMaxValue(), param.GetMinValue());
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
                return calcMinForBar(param.GetCurrentEditValueFloat(), param.GetMaxValue(), param.GetMinValue());
            }
        }

        return -100f;
    }

    /// <summary>
    /// Percent measured up from the bottom: MaxMax 100, MinMin 0 and currentMin 20 give 20. The
    /// same out-of-range and equal-bound behaviour applies.
    /// </summary>
    float calcMinForBar(float currentMin, float MaxMax, float MinMin)
    {
        float diff = MaxMax - MinMin;
        return ((currentMin - MinMin) / diff) * 100;

    }


    /// <summary>
    /// Places a caller-supplied value on the two-parameter scale, measured from the top as
    /// calcMaxForBar does. Returns -100 unless both ids are found.
    /// </summary>
    public float CurrentValPercentPositionTwoIDs(float paramCurrentVal, string UnityIDMax, string UnityIDMin, bool bVirt)
    {
        ControlledParameter paramMax = null;
        ControlledParameter paramMin = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(UnityIDMax, out paramMax))
            {
                if (parameterLogic.ActiveVentilationMode.TryGetValue(UnityIDMin, out paramMin))
                {
                    return calcMaxForBar(paramCurrentVal, paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(UnityIDMax, out paramMax))
            {
                if (parameterLogic.VirtualVentilationMode.TryGetValue(UnityIDMin, out paramMin))
                {
                    return calcMaxForBar(paramCurrentVal, paramMax.GetMaxValue(), paramMin.GetMinValue());
                }
            }
        }
       
        return -100f;
    }

    /// <summary>
    /// Same as the two-id form, but the scale is one parameter's own static range.
    /// </summary>
    public float CurrentValPercentPositionOneID(float paramCurrentVal, string UnityID, bool bVirt)
    {
        ControlledParameter paramMax = null;

        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(UnityID, out paramMax))
            {
                
                    return calcMaxForBar(paramCurrentVal, paramMax.GetMaxValue(), paramMax.GetMinValue());
                
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(UnityID, out paramMax))
            {
                
                    return calcMaxForBar(paramCurrentVal, paramMax.GetMaxValue(), paramMax.GetMinValue());
                
            }
        }

        return -100f;
    }




    /// <summary>
    /// Integer edit value for choice-style parameters, or -1 when the id is not found.
    /// </summary>
    public int ReturnNewEnumValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
           
                return param.GetCurrentEditValueInt();
            }
        } else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param)){
       
                return param.GetCurrentEditValueInt();
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the parameter's own formatted text; "NID" marks a missing id in this and the other
    /// string lookups.
    /// </summary>
    public string ReturnNewValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
               
                return param.GetCurrentEditValueString();
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
               
                return param.GetCurrentEditValueString();
            }
        }

        return "NID"; //no id was found
    }

    public float ReturnNewValueFloat(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
             
                return param.GetCurrentEditValueFloat();
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
               
                return param.GetCurrentEditValueFloat();
            }
        }

        return -1f; //no id was found, return unreasonably low value
    }

    /// <summary>
    /// Formats the static bound even when a dynamic one exists; the dynamic variants below prefer
    /// it.
    /// </summary>
    public string ReturnNewMaxValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {

                return param.FormatValue(param.GetMaxValue(), false);
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
             
                return param.FormatValue(param.GetMaxValue(), false);
            }
        }

        return "NID"; //no id was found
    }

    public string ReturnNewMinValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
               
                return param.FormatValue(param.GetMinValue(), false);
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
               
                return param.FormatValue(param.GetMinValue(), false);
            }
        }

        return "NID"; //no id was found
    }


    /// <summary>
    /// Formats the dynamic maximum when present, otherwise the static one.
    /// </summary>
    public string ReturnNewDynamicMaxValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
                
                return param.FormatValue(param.HasDynamicMax() ? param.GetDynamicMax() : param.GetMaxValue(), false);
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {
             
                return param.FormatValue(param.HasDynamicMax() ? param.GetDynamicMax() : param.GetMaxValue(), false);
            }
        }

        return "NID"; //no id was found
    }

    public string ReturnNewDynamicMinValue(string unity_ID, bool bVirt)
    {
        ControlledParameter param = null;
        if (!bVirt)
        {
            if (parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out param))
            {
                return param.FormatValue(param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue(), false);
            }
        }
        else
        {
            if (parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out param))
            {

                return param.FormatValue(param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue(), false);
            }
        }

        return "NID"; //no id was found
    }


    /// <summary>
    /// Decides by whether getControl returns a control for the id, not by a TryGetValue lookup.
    /// </summary>
    public bool IsParamActive(string unity_ID, bool bVirt)
    {
        if (!bVirt)
        {
            return parameterLogic.ActiveVentilationMode.getControl(unity_ID) != null;
        }
        else
        {
            return parameterLogic.VirtualVentilationMode.getControl(unity_ID) != null;
        }

    }


}
