/*
 * Enumerated controlled parameter whose value is an index into m_valueList, which is OFF/ON unless
 * a subclass overrides initItems. It keeps three indices: the current value, the active value,
 * which only follows the current value outside preset state, and an edit value used between
 * _startEditing and _confirmEditValue. Setters clamp their input to 0..Length-1, and _setValue
 * dispatches one combined event mask. Beginning a preset, cancelling it and activating the mode
 * move the value between these copies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/* Ein kontrollierter Parameter ist ein Parameter, welche durch die
 * dynamische Geometrie gesteuert wird, und verschiedene Zustände kennt
 */
public class ControlledEnumParameter : ControlledParameter {

    protected string[] m_valueList; /* umzusetzende Werteliste an enum */

    /// <summary>
    /// Called from the base constructor, so an override runs before the subclass constructor body
    /// and cannot rely on fields set there.
    /// </summary>
    protected virtual void initItems()
    {
        m_valueList = new string[] { "OFF", "ON" };
    }


    /// <summary>
    /// -1 marks "no value yet"; the float getters report any negative index as NEGATIVE_INVALID.
    /// </summary>
    protected int m_value = -1;

    protected int m_activeValue = -1;
    protected int m_editValue = -1;
      
    public ControlledEnumParameter() {
        initItems();
    }

    public override float GetCurrentValueFloat() {
        if (m_value < 0) {
            return NEGATIVE_INVALID;
        } else {
            return (float)m_value;
        }
    }
    public override int GetCurrentValueInt() {
        return m_value;
    }
    public override float GetActiveValueFloat() {
        if (m_activeValue < 0) {
            return NEGATIVE_INVALID;
        } else {
            return (float)m_activeValue;
        }
    }
    public override int GetActiveValueInt() {
        return m_activeValue;
    }
    /// <summary>
    /// Events fire only on change: with index 2 already current and active, _setValue(2, ...)
    /// dispatches nothing. In preset state the active index is left untouched, while outside it the
    /// active copy follows and the NEW_ACTIVE flag is cleared.
    /// </summary>
    protected void _setValue(int newValue, bool user) {
        ParameterEvents events = (ParameterEvents)0;
        if (newValue != m_value) {
            m_value = newValue;
            events |= ParameterEvents.VALUE;
        }
        if (!m_State.IsPreset() && (newValue != m_activeValue)) {
            m_activeValue = newValue;
            _setState(m_State & ~ControlledParameterState.NEW_ACTIVE);
            events |= ParameterEvents.ACTIVEVALUE;
        }
        if (events != 0) {
            if (user) {
                events |= ParameterEvents.USER;
            }
            dispatchEvent(events);
        }
    }
    protected int coerce(int value) {
        // Clamps to a valid index: with the default two items, -3 becomes 0 and 5 becomes 1. An
        // empty list yields -1.
        return Math.Min(m_valueList.Length - 1, Math.Max(0, value));
    }
    protected int coerce(float value) {
        // The cast truncates toward zero, so 1.9 maps to index 1 and -0.5 maps to 0.
        return coerce((int)value);
    }
    public override void SetValue(int value) {
        _setValue(coerce(value), false);
    }
    public override void SetValue(float value) {
        _setValue(coerce(value), false);
    }
    protected string FormatValue(int indx) {
        // The parameter with unity ID Flow_pattern shows its raw index instead of a list entry.
        if (m_unityID.Equals("Flow_pattern"))
            return indx.ToString();
        return (indx < 0 || indx >= m_valueList.Length) ?
            INVALID_VALUE_DISPLAY : m_valueList[indx];
    }
    public override string FormatValue(float value) {
        return FormatValue((int)value);
    }
    public override string FormatValue(float value, bool convert) {
        return FormatValue((int)value);
    }
    public override string GetCurrentValueString() {
        return FormatValue(m_value);
    }
    /// <summary>
    /// Neighbours are returned unclamped, giving -1 below the first entry and Length past the last.
    /// </summary>
    public override float LowerValue() {
        return m_value - 1;
    }
    public override float HigherValue() {
        return m_value + 1;
    }
    public override float GetMinValue() {
        return 0;
    }
    public override float GetMaxValue() {
        return m_valueList.Length - 1;
    }
    /// <summary>
    /// Ignored outside edit state, so the edit copy only changes while editing.
    /// </summary>
    protected void _setEditValue(int newValue) {
        if (m_State.IsEdit()) {
            m_editValue = newValue;
            dispatchEvent(ParameterEvents.DISPLAY);
        }
    }
    /// <summary>
    /// Saturates rather than wraps: from index 1 of two items, a step of +3 stays at 1.
    /// </summary>
    protected int increment(int x, int step) {
        x += step;
        if (x >= m_valueList.Length) {
            x = m_valueList.Length - 1;
        } else if (x < 0) {
            x = 0;
        }
        return x;
    }
    protected override bool _changeEditValue(int steps) {
        int val = increment(m_editValue, steps);
        // Returns false when clamping left the edit value where it was, and no DISPLAY event is
        // sent then.
        bool bret = (val != m_editValue);
        if (bret) {
            _setEditValue(val);
        }
        return bret;
    }
    protected override void _startEditing() {
        m_editValue = m_value;
    }
    protected override void _confirmEditValue() {
        _setValue(m_editValue, true);
    }
    /// <summary>
    /// While editing, only the edit copy moves. Otherwise the value is set at once and flagged as a
    /// user change.
    /// </summary>
    public override void ChangeValue(float value) {
        if (m_State.IsEdit()) {
            _setEditValue(coerce(value));
            return;
        }
        _setValue(coerce(value), true);
    }
    public override float GetCurrentEditValueFloat() {
        if (m_State.IsEdit()) {
            return m_editValue;
        }
        return GetCurrentValueFloat();
    }
    public override int GetCurrentEditValueInt() {
        return m_State.IsEdit() ? m_editValue : m_value;
    }
    public override string GetCurrentEditValueString() {
        int v = m_State.IsEdit() ? m_editValue : m_value;
        return (v < 0 || v >= m_valueList.Length) ?
            INVALID_VALUE_DISPLAY : m_valueList[v];
    }
    public override float GetCurrentValuePercent() {
        // Guards the division for single-entry lists. With three entries, index 1 gives 50.
        if (m_valueList.Length <= 1) {
            return 0;
        } else {
            return (m_State.IsEdit() ? m_editValue : m_value) * 100.0f / (m_valueList.Length - 1);
        }
    }
    protected override void _beginPreset(VentBackend.VentModeID mode, float ibw) {
        // A negative active value means none was ever set, so the default for this mode and IBW is
        // loaded instead.
        int v = m_activeValue;
        if (v < 0) {
            InternalRevertToDefaultValue(mode, ibw);
        } else {
            _setValue(v, false);
        }
    }
    protected override void _cancelPreset() {
        _setValue(m_activeValue, false);
    }

    protected override void _activateMode() {
        // Re-applies the current index through SetValue, so it is clamped again and, outside
        // preset state, copied into the active value.
        SetValue(m_value);        
    }
}
