/*
 * Sets up a parameter control from references held on a ButtonRefHolder. The values are parsed
 * into a ParamModel and the graphics are collected in a ParamControllerView. The control counts as
 * Bar when a bar object exists, or as Radial when the object has a Button. For a bar, the child
 * InputCatch objects named "top" and "bottom" are linked to each other and to their grey bar rects
 * before each is updated once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ParamModel
{
    public double MaxValue;
    public double MinValue;
    public double CurrentValue;
    public double OriginalValue;
    public double RangeAtMax;
    public double RangeAtMin;

    public ParamModel(ButtonRefHolder bRH)
    {

        // The primary text reference is used when it exists, and the alternate one otherwise; a
        // failed parse leaves the field at 0.
        double.TryParse((bRH.maxValue) ? bRH.maxValue.text : bRH.altMaxValue.text, out MaxValue);
        double.TryParse((bRH.minValue) ? bRH.minValue.text : bRH.altMinValue.text, out MinValue);
        if (bRH.Value)
        {
            // OriginalValue is copied only when parsing succeeds, so it stays 0 for unreadable
            // text.
            if (double.TryParse(bRH.Value.text, out CurrentValue))
            {
                OriginalValue = CurrentValue;
            }
        } else
        {
            if (double.TryParse(bRH.altValue.text, out CurrentValue)) OriginalValue = CurrentValue;
        }
    }
}

public class ParamControllerView
{
    public GameObject tri;
    public GameObject bar;
    public Button CurrentValButton;
    public Button MaxValButton;
    public Button MinValButton;

    public ParamControllerView(GameObject g, ButtonRefHolder bRH)
    {
        CurrentValButton = g.GetComponent<Button>();
        tri = bRH.tri;
        bar = bRH.bar;
        

        List<Button> b = new List<Button>();
        b.AddRange(g.GetComponentsInChildren<Button>());
    }
}

public class ParamControlButton : MonoBehaviour
{
    public enum ControlType
    {
        None,
        Radial,
        Bar
    }

    private ParamModel _myParam;
    private ParamControllerView _myParamView;
    private ButtonRefHolder _myRefs;
    private InputCatch _MaxInputCatch;
    private InputCatch _CurrentInputCatch;
    private InputCatch _MinInputCatch;
    public ControlType _myControlType = ControlType.None;

    void Start()
    {

        _myRefs = gameObject.GetComponent<ButtonRefHolder>();
        _myParam = new ParamModel(_myRefs);
        _myParamView = new ParamControllerView(gameObject, _myRefs);
        //Bar Types
        if(_myParamView.bar != null)
        {
            _myControlType = ControlType.Bar;
            InputCatch[] iC = gameObject.GetComponentsInChildren<InputCatch>();
            foreach(InputCatch i in iC)
            {
                // Names are lower-cased and tested for "top" first, so a name holding both words
                // counts as top, and a later match replaces an earlier one.
                if (i.gameObject.name.ToLower().Contains("top"))
                {
                    _MaxInputCatch = i;
                }else if (i.gameObject.name.ToLower().Contains("bottom"))
                {
                    _MinInputCatch = i;
                }
            }

            // Linking happens only when both ends were found; otherwise the control is still typed
            // Bar but left unwired.
            if(_MaxInputCatch && _MinInputCatch)
            {
                _MaxInputCatch._myOppositeInputCatch = _MinInputCatch;
                _MinInputCatch._myOppositeInputCatch = _MaxInputCatch;
                //populate the rest of the rects for communication between

                foreach (Transform t in _myParamView.bar.transform) // assure the list contains the the correct rects
                {
                    // Only direct children of the bar are visited, and their names must equal
                    // these exactly apart from case.
                    if (t.gameObject.name.ToLower() == "gray_top")
                    {
                        _MaxInputCatch._myGreyBar = t.gameObject.GetComponent<RectTransform>();
                    }else if (t.gameObject.name.ToLower() == "gray_bottom")
                    {
                        _MinInputCatch._myGreyBar = t.gameObject.GetComponent<RectTransform>();
                    }
                }

                // Called after the opposite links and grey bars are assigned, so both ends see
                // them set.
                _MaxInputCatch.ChangeValues(0);
                _MinInputCatch.ChangeValues(0);

            }
            
        } else //Radial Type
        {
            if (_myParamView.CurrentValButton != null)
            {
                _myControlType = ControlType.Radial;
            }
        }

        
    }

    public void TakeValueFromControl(float value, string name)
    {
        
    }

}
