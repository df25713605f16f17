/*
 * Numeric controlled parameter built around a Range. The Range merges static limits from initRange
 * with up to three per-context dynamic limits, plus an off mode that permits VALUE_OFF_MIN or
 * VALUE_OFF_MAX. Values written by SetValue, ChangeValue and limit reloads pass through the
 * current range's coerce, which snaps them to getResolution and clamps them to the merged limits.
 * _beginPreset fills a separate preset range and swaps it in; _activateMode copies it into the
 * active range, and _cancelPreset swaps back. Read values pass through m_Convert, which init may
 * set to a CO2 unit conversion.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Assertions;
using VentBackend;
/* Ein kontrollierter Parameter ist ein Parameter, welche durch die
 * dynamische Geometrie gesteuert wird, und verschiedene Zustände kennt
 */
public class ControlledNumberParameter : ControlledParameter {
    /// <summary>
    /// One set of limits: Min and Max are the static bounds, the lists hold per-context dynamic
    /// limits, and the merged values are the narrowest combination, which coerce and increment
    /// clamp against.
    /// </summary>
    public class Range {
        protected float[] m_dynamicMinList = null;
        protected float[] m_dynamicMaxList = null;
        /// <summary>
        /// NEGATIVE_INVALID means "no dynamic limit"; every check uses &gt; NEGATIVE_INVALID.
        /// </summary>
        protected float m_dynamicMin = NEGATIVE_INVALID;
        protected float m_dynamicMax = NEGATIVE_INVALID;
        protected float m_mergedMin = MINIMUM_VALID;
        /// <summary>
        /// Merged limits are only recomputed by updateMergedMax/Min, so assigning Min or Max
        /// directly does not refresh them.
        /// </summary>
        protected float m_mergedMax = 999990f;
        public float MergedMax { get { return m_mergedMax; } }
        public float MergedMin { get { return m_mergedMin; } }
        public float DynamicMin { get { return m_dynamicMin; } }
        public float DynamicMax { get { return m_dynamicMax; } }

        public float Min = MINIMUM_VALID;
        public float Max = 999990f;
        public ControlOffMode OffMode = ControlOffMode.NONE;

        private ControlledNumberParameter m_owner;
        public Range(ControlledNumberParameter owner) {
            m_owner = owner;
        }
        public float getScaledPercent(float x) {
            // Values below MINIMUM_VALID pass through unscaled.
            if (x < MINIMUM_VALID) {
                return x;
            }
            // Scales linearly against the static bounds: Min 0, Max 200 and x 50 give 25.
            return ((x - Min) * 100) / (Max - Min);
        }

        public float getScaledDynamicMin() {
            return getScaledPercent(m_dynamicMin);
        }
        public float getScaledDynamicMax() {
            return getScaledPercent(m_dynamicMax);
        }

        public void reloadDefaults(VentModeID mode, float ibw) {
            // Static bounds and off mode come from the owner's initRange for the mode, and ibw is
            // not used here. All dynamic limits are then cleared, so the merged limits equal the
            // static ones.
            m_owner.initRange(mode, ref this.Min, ref this.Max, ref this.OffMode);
            if (m_dynamicMaxList != null) {
                for (int i = 0; i < m_dynamicMaxList.Length; i++) {
                    m_dynamicMaxList[i] = NEGATIVE_INVALID;
                }
            }
            if (m_dynamicMinList != null) {
                for (int i = 0; i < m_dynamicMinList.Length; i++) {
                    m_dynamicMinList[i] = NEGATIVE_INVALID;
                }
            }
            m_dynamicMax = NEGATIVE_INVALID;
            m_dynamicMin = NEGATIVE_INVALID;
            updateMergedMax();
            updateMergedMin();
        }
        /// <summary>
        /// Values below MINIMUM_VALID are tested first: they become the off sentinel the off mode
        /// allows, or stay as they are when the off mode is NONE.
        /// </summary>
        public float coerce(float x) {
            float y = x;
            if (x < MINIMUM_VALID) {
                if (OffMode == ControlOffMode.MIN_OFF) {
                    y = VALUE_OFF_MIN;
                } else if (OffMode == ControlOffMode.MAX_OFF) {
                    y = VALUE_OFF_MAX;
                }
            } else if (x == VALUE_OFF_MIN) {
                // An off sentinel that the current off mode does not allow is replaced by the
                // matching merged limit.
                if (OffMode != ControlOffMode.MIN_OFF) {
                    y = m_mergedMin;
                }
            } else if (x == VALUE_OFF_MAX) {
                if (OffMode != ControlOffMode.MAX_OFF) {
                    y = m_mergedMax;
                }
            } else {
                // Snaps to the grid, then clamps: resolution 0.5 and x 7.3 give 0.5 * round(14.6)
                // = 7.5, which is then limited to the merged min and max.
                float dx = m_owner.getResolution(x);
                y = Mathf.Max(m_mergedMin, Mathf.Min(m_mergedMax, dx * Mathf.Round(x / dx)));
            }
            return y;
        }
        protected void validateDynamicMaxList() {
            if (m_dynamicMaxList == null) {
                // Three slots, one per context. setDynamicMax/Min index them directly, so context
                // must be 0 to 2.
                m_dynamicMaxList = new float[] {
                    NEGATIVE_INVALID, NEGATIVE_INVALID, NEGATIVE_INVALID
                };
            }
        }
        protected void validateDynamicMinList() {
            if (m_dynamicMinList == null) {
                m_dynamicMinList = new float[] {
                    NEGATIVE_INVALID, NEGATIVE_INVALID, NEGATIVE_INVALID
                };
            }
        }
        protected void updateMergedMax() {
            m_mergedMax = this.Max;
            // A dynamic max can only narrow the static max, never widen it.
            if (m_dynamicMax > NEGATIVE_INVALID) {
                m_mergedMax = Mathf.Min(m_mergedMax, m_dynamicMax);
            }
        }
        protected void updateMergedMin() {
            m_mergedMin = this.Min;
            if (m_dynamicMin > NEGATIVE_INVALID) {
                m_mergedMin = Mathf.Max(m_mergedMin, m_dynamicMin);
            }
        }
        /// <summary>
        /// Copies element by element into this instance's own arrays, so later changes to other's
        /// lists do not leak in.
        /// </summary>
        public void assign(Range other) {
            if (other.m_dynamicMaxList != null) {
                validateDynamicMaxList();
                for (int i = 0; i < m_dynamicMaxList.Length; i++) {
                    m_dynamicMaxList[i] = other.m_dynamicMaxList[i];
                }
            } else {
                m_dynamicMaxList = null;
            }
            if (other.m_dynamicMinList != null) {
                validateDynamicMinList();
                for (int i = 0; i < m_dynamicMinList.Length; i++) {
                    m_dynamicMinList[i] = other.m_dynamicMinList[i];
                }
            } else {
                m_dynamicMinList = null;
            }
            this.OffMode = other.OffMode;
            this.Min = other.Min;
            this.Max = other.Max;
            m_dynamicMax = other.m_dynamicMax;
            m_dynamicMin = other.m_dynamicMin;
            m_mergedMax = other.m_mergedMax;
            m_mergedMin = other.m_mergedMin;
        }
        /// <summary>
        /// Used by setRange to decide whether a RANGE event is needed; the per-context lists and
        /// merged values are not compared.
        /// </summary>
        public bool compare(Range other) {
            return ((other == this) ||
                (
                (OffMode == other.OffMode) &&
                (Min == other.Min) && (Max == other.Max) &&
                (m_dynamicMin == other.m_dynamicMin) &&
                (m_dynamicMax == other.m_dynamicMax)));
        }
        public bool setDynamicMax(int context, float value) {
            // A limit within 0.0001 of a static bound, or outside the bounds, counts as no limit
            // and clears this context's slot.
            if (value >= (Max - 0.0001f) || (value <= Min + 0.0001f)) {
                value = NEGATIVE_INVALID;
            } else {
                // Rounded down to the resolution grid so the limit never exceeds the request; the
                // resolution is taken just below the value. Example: resolution 1 and value 7.8
                // give 7.
                float dx = m_owner.getResolution(value - 0.0001f);
                value = Mathf.Floor(value / dx) * dx;
            }
            validateDynamicMaxList();
            m_dynamicMaxList[context] = value;
            float newLimit = NEGATIVE_INVALID;
            // The effective dynamic max is the smallest set slot: slots 7, unset and 5 give 5.
            foreach (float f in m_dynamicMaxList) {
                if (f > NEGATIVE_INVALID) {
                    newLimit = (newLimit > NEGATIVE_INVALID) ? (Mathf.Min(newLimit, f)) : (f);
                }
            }
            // Returns true only when the effective limit changed; SetDynamicMax uses this to
            // decide on the RANGE event and re-coercion.
            bool bret = (newLimit != m_dynamicMax);
            m_dynamicMax = newLimit;
            if (bret) {
                updateMergedMax();
            }
            return bret;
        }
        public bool setDynamicMin(int context, float value) {
            if (value >= (Max - 0.0001f) || (value <= Min + 0.0001f)) {
                value = NEGATIVE_INVALID;
            } else {
                float dx = m_owner.getResolution(value);
                // Rounded up so the min never falls below the request: resolution 0.5 and value
                // 3.2 give 3.5. The effective min is the largest set slot.
                value = Mathf.Ceil(value / dx) * dx;
            }
            validateDynamicMinList();
            m_dynamicMinList[context] = value;
            float newLimit = NEGATIVE_INVALID;
            foreach (float f in m_dynamicMinList) {
                if (f > NEGATIVE_INVALID) {
                    newLimit = (newLimit > NEGATIVE_INVALID) ? (Mathf.Max(newLimit, f)) : (f);
                }
            }
            bool bret = (newLimit != m_dynamicMin);
            m_dynamicMin = newLimit;
            if (bret) {
                updateMergedMin();
            }
            return bret;
        }
    }

    public const float VALUE_OFF_MIN = -100000;
    public const float VALUE_OFF_MAX = 100000;

    /// <summary>
    /// Applied to every value read for display or reporting; stored values and range bounds stay
    /// unconverted.
    /// </summary>
    protected Parameter.convertUnitFunc m_Convert = Parameter.convert_1;

    /// <summary>
    /// All three copies start at -1000000, which is neither off sentinel.
    /// </summary>
    protected float m_value = -1000000;   
    protected float m_activeValue = -1000000;
    protected float m_editValue = -1000000;

    private Range m_activeRange;

    /// <summary>
    /// Created lazily on the first _beginPreset, so it is null until then.
    /// </summary>
    private Range m_presetRange;

    /// <summary>
    /// The range in force; after construction it is switched only through setRange.
    /// </summary>
    private Range m_range;

    public ControlledNumberParameter() {
        m_activeRange = new Range(this);
        m_presetRange = null;
        m_range = m_activeRange;
    }

    public ControlledParameter init(string uid, int id, uint modes, ControlledParameter[] siblings,
                                    string name, string labelId, string unit)
    {

        // The CO2 unit preference is read from PlayerPrefs only when init runs. Any other stored
        // string, or any unit other than mmHg, keeps the identity conversion.
        if (unit.Equals("mmHg")) // in case of CO2 the unit must convert to kPa or Torr
        {
            String unitMode = PlayerPrefs.GetString("CO2");
            if (unitMode == "Torr")
            {
                m_Convert = Parameter.convert_mmHg_Torr;
            }
            else if (unitMode == "kPa")
            {
                m_Convert = Parameter.convert_mmHg_kPa;
            }
        }
        
        this.m_unit = unit;
        
        // The remaining fields are set by the base-class overload.
        return init(uid, id, modes, siblings, name, labelId);
    }


    /// <summary>
    /// Default is whole numbers in steps of 1. Both methods take the value, so overrides can vary
    /// precision and step with x.
    /// </summary>
    public virtual int getDecimalsAfterComma(float x) {
        return 0;
    }
    public virtual float getResolution(float x) {
        return 1;
    }
    public float GetEditValueResolution(bool increment) {
        float v = m_State.IsEdit() ? m_editValue : m_value;
        if (!increment) {
            // For a decrement, the resolution is taken just below the value, so stepping down from
            // a point where getResolution changes uses the lower band's step.
            v -= 0.0001f;
        }
        return getResolution(v);
    }
    /// <summary>
    /// Also adds DISPLAY when not editing, because the shown value is then the current value.
    /// </summary>
    protected void _setValue(float newValue, bool user) {
        ParameterEvents events = 0;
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
            if (!m_State.IsEdit()) {
                events |= ParameterEvents.DISPLAY;
            }
            dispatchEvent(events);
        }
    }

    public override bool CurrentValueIsOff() {
        return ((m_value == VALUE_OFF_MAX) || (m_value == VALUE_OFF_MIN));
    }
    public override bool CanSwitchOff() {
        return m_range.OffMode != ControlOffMode.NONE;
    }
    public override float GetCurrentValueFloat() {
        return ConvertValue(m_value);
    }
    public override int GetCurrentValueInt() {
        // Rounds after unit conversion, so the integer matches the displayed unit.
        return Mathf.RoundToInt(ConvertValue(m_value));
    }
    public override float GetActiveValueFloat() {
        return ConvertValue(m_activeValue);
    }
    public override int GetActiveValueInt() {
        return Mathf.RoundToInt(ConvertValue(m_activeValue));
    }
    public override void SetValue(float value) {
        _setValue(m_range.coerce(value), false);
    }

    /// <summary>
    /// The index equals the number of decimals.
    /// </summary>
    private static string[] FLOAT_FORMATS = new string[] {
        "0",
        "0.0",
        "0.00",
        "0.000",
        "0.0000",
        "0.00000",
        "0.000000"
    };
    /// <summary>
    /// getDecimalsAfterComma must return 0 to 6, or the array index throws.
    /// </summary>
    protected virtual string getFormatSpec(float x) {
        return FLOAT_FORMATS[getDecimalsAfterComma(x)];
    }

    public override string FormatValue(float value) {
        if (value < MINIMUM_VALID) {
            return INVALID_VALUE_DISPLAY;
        }
        if (value == VALUE_OFF_MIN || value == VALUE_OFF_MAX) {
            return Parameter.OFF_VALUE_DISPLAY;
        }
        // Precision is chosen from the unconverted value while the converted value is printed;
        // InvariantCulture keeps a dot as the separator.
        return ConvertValue(value).ToString(getFormatSpec(value), CultureInfo.InvariantCulture);
    }

    public override string FormatValue(float value, bool convert) {

        if (value < MINIMUM_VALID)
        {
            return INVALID_VALUE_DISPLAY;
        }
        if (value == VALUE_OFF_MIN || value == VALUE_OFF_MAX)
        {
            return Parameter.OFF_VALUE_DISPLAY;
        }
        // With convert false, the raw stored value is printed at the same precision.
        return (convert ? ConvertValue(value) : value).ToString(getFormatSpec(value), CultureInfo.InvariantCulture);
    }

    public override string GetCurrentValueString() {
        return FormatValue(m_value);
    }
    public override float LowerValue() {
        // From an off sentinel, the neighbour is the matching merged limit rather than a step. The
        // stepped result is not clamped.
        float v = m_value;
        if (v == VALUE_OFF_MIN) {
            v = m_range.MergedMin;
        } else if (v == VALUE_OFF_MAX) {
            v = m_range.MergedMax;
        } else if (v > NEGATIVE_INVALID) {
            v -= getResolution(v - 0.0001f);
        }
        return v;
    }
    public override float HigherValue() {
        // The off sentinels get no special case here, and the result is not clamped.
        float v = m_value;
        if (v > NEGATIVE_INVALID) {
            v += getResolution(v + 0.0001f);
        }
        return v;
    }
    protected Range GetRange() {
        return m_range;
    }
    public virtual void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode) {
        min = MINIMUM_VALID;
        max = 999990f; // Coarse generic fallback value for newly introduced controlled parameters without min and max delcared by default constructor
        offMode = ControlOffMode.NONE;
    }
    public bool MaxLimitActive() {
        return m_range.OffMode == ControlOffMode.MAX_OFF;
    }
    public bool MinLimitActive() {
        return m_range.OffMode == ControlOffMode.MIN_OFF;
    }
    /// <summary>
    /// Static bounds only; dynamic limits are reported by GetDynamicMax/Min.
    /// </summary>
    public override float GetMaxValue() {
        return ConvertValue(m_range.Max);
    }
    public override float GetMinValue() {
        return ConvertValue(m_range.Min);
    }
    /// <summary>
    /// A dynamic limit counts as present only when it is above NEGATIVE_INVALID.
    /// </summary>
    public override bool HasDynamicMax() {
        return m_range.DynamicMax > NEGATIVE_INVALID;
    }
    public override bool HasDynamicMin() {
        return m_range.DynamicMin > NEGATIVE_INVALID;
    }
    public override float GetDynamicMax() {
        return ConvertValue(m_range.DynamicMax);
    }
    public override float GetDynamicMin() {
        return ConvertValue(m_range.DynamicMin);
    }
    [Obsolete("Use HasDynamicMax / GetDynamicMax")]
    public bool HasMaxLimitTerm() {
        return HasDynamicMax();
    }
    [Obsolete("Use HasDynamicMin / GetDynamicMin")]
    public bool HasMinLimitTerm() {
        return HasDynamicMin();
    }
    public float GetCurrentDynamicMaxPercent() {
        return m_range.getScaledDynamicMax();
    }
    public float GetCurrentDynamicMinPercent() {
        return m_range.getScaledDynamicMin();
    }
    public override float GetDynamicMaxPercent() {
        return m_range.getScaledDynamicMax();
    }
    public override float GetDynamicMinPercent() {
        return m_range.getScaledDynamicMin();
    }
    public override float GetSoftLimitPercent(float val) {
        return m_range.getScaledPercent(val);
    }
    /// <summary>
    /// Fires RANGE only when the new range differs in off mode, static limits or effective dynamic
    /// limits.
    /// </summary>
    protected void setRange(Range r) {
        bool event_ = !m_range.compare(r);
        m_range = r;
        if (event_) {
            dispatchEvent(ParameterEvents.RANGE);
        }
    }
    /// <summary>
    /// Does nothing unless the effective dynamic max changes. Then RANGE is dispatched and the
    /// value re-coerced inside one beginUpdate/endUpdate bracket, which finally keeps balanced if a
    /// handler throws.
    /// </summary>
    public void SetDynamicMax(int context, float value) {
        if (m_range.setDynamicMax(context, value)) {
            beginUpdate();
            try {
                dispatchEvent(ParameterEvents.RANGE);
                _setValue(m_range.coerce(m_value), false);
            } finally {
                endUpdate();
            }
        }
    }
    public void SetDynamicMin(int context, float value) {
        if (m_range.setDynamicMin(context, value)) {
            beginUpdate();
            try {
                dispatchEvent(ParameterEvents.RANGE);
                _setValue(m_range.coerce(m_value), false);
            } finally {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// The base returns false. Overrides fill the given range, which belongs to another parameter
    /// when backup is true, and report whether limits changed.
    /// </summary>
    public virtual bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode,
                                             bool backup, Range range) {
        return false;
    }
    protected override void InternalReloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode) {
        beginUpdate();
        try {
            if (_reloadDynamicLimits(vctp, mode, false, m_range)) {
                dispatchEvent(ParameterEvents.RANGE);
            }
            // Re-coerced even without a RANGE event, as in the backup variant.
            _setValue(m_range.coerce(m_value), false);
        } finally {
            endUpdate();
        }
    }
    protected void _setEditValue(float newValue) {
        if (m_State.IsEdit()) {
            m_editValue = newValue;
            dispatchEvent(ParameterEvents.DISPLAY);
        }
    }
    public bool CurrentEditValueIsOff() {
        if (!m_State.IsEdit()) {
            return CurrentValueIsOff();
        }
        return (m_editValue == VALUE_OFF_MAX || m_editValue == VALUE_OFF_MIN);
    }
    /// <summary>
    /// Moves by step times the local resolution and snaps to the target's grid. At a merged bound
    /// it moves to the off sentinel if allowed, and from an off sentinel it returns to the nearest
    /// bound. Returns false when x does not move.
    /// </summary>
    protected bool increment(int step, ref float x) {
        bool ret = false;
        if (step > 0) {
            if (x != VALUE_OFF_MAX) {
                if (x == VALUE_OFF_MIN) {
                    x = m_range.MergedMin;
                    ret = true;
                } else if (x < m_range.MergedMax) {
                    // Example: resolution 1, MergedMax 10, x 9 and step 3 give t = 12, so x
                    // becomes 10.
                    float t = x + step * getResolution(x);
                    if (t >= m_range.MergedMax) {
                        x = m_range.MergedMax;
                        ret = true;
                    } else {
                        float dx = getResolution(t);
                        // Re-snapped with the resolution at t, since it can differ from the
                        // resolution at x.
                        x = Mathf.Min(m_range.MergedMax, dx * Mathf.Round(t / dx));
                        ret = true;
                    }
                } else {
                    // The assignment inside the condition makes ret true only when switching off
                    // above the max is allowed.
                    if (ret = (m_range.OffMode == ControlOffMode.MAX_OFF)) {
                        x = VALUE_OFF_MAX;
                    }
                }
            }
        } else if (step < 0) {
            if (x != VALUE_OFF_MIN) {
                if (x == VALUE_OFF_MAX) {
                    x = m_range.MergedMax;
                    ret = true;
                } else if (x > m_range.MergedMin) {
                    // The 0.0001 offset takes the resolution just below x, as
                    // GetEditValueResolution does for decrements.
                    float t = x + step * getResolution(x - 0.0001f);
                    if (t <= m_range.MergedMin) {
                        x = m_range.MergedMin;
                        ret = true;
                    } else {
                        float dx = getResolution(t);
                        x = Mathf.Max(m_range.MergedMin, dx * Mathf.Round(t / dx));
                        ret = true;
                    }
                } else {
                    if (ret = (m_range.OffMode == ControlOffMode.MIN_OFF)) {
                        x = VALUE_OFF_MIN;
                    }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Works on a local copy, so m_editValue changes and DISPLAY fires only when increment moved
    /// it.
    /// </summary>
    protected override bool _changeEditValue(int steps) {
        float val = m_editValue;
        bool bret = increment(steps, ref val);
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
    /// Input is coerced on both paths. While editing, only the edit copy changes and no USER flag
    /// is set.
    /// </summary>
    public override void ChangeValue(float value) {
        if (m_State.IsEdit()) {
            _setEditValue(m_range.coerce(value));
            return;
        }
        _setValue(m_range.coerce(value), true);
    }
    public override float GetCurrentEditValueFloat() {
        if (m_State.IsEdit()) {
            return ConvertValue(m_editValue);
        }
        return ConvertValue(m_value);
    }
    public override int GetCurrentEditValueInt() {
        // Converted before rounding, as in GetCurrentValueInt.
        return Mathf.RoundToInt(m_State.IsEdit() ? ConvertValue(m_editValue) : ConvertValue(m_value));
    }
    public override string GetCurrentEditValueString() {
        string text = "";
        if (m_State.IsEdit()) {
            text = FormatValue(m_editValue);
        } else {
            text = GetCurrentValueString();
        }
        return text;
    }

    private float ConvertValue(float f) {
        return m_Convert(f);
    }

    public override float GetCurrentValuePercent() {
        // Computed from unconverted values against the static Min and Max.
        return m_range.getScaledPercent(m_State.IsEdit() ? m_editValue : m_value);
    }
    protected override void _beginPreset(VentModeID mode, float ibw) {
        if (m_presetRange == null) {
            m_presetRange = new Range(this);
        }
        // Refilled from defaults every time, so dynamic limits from an earlier preset are dropped.
        m_presetRange.reloadDefaults(mode, ibw);
        setRange(m_presetRange);
        float v = m_activeValue;
        // Falls back to the default when the active value is below MINIMUM_VALID, or is an off
        // sentinel that the preset range cannot hold. Otherwise the active value is coerced into
        // the preset range.
        if ((v < MINIMUM_VALID) ||
            ((m_range.OffMode == ControlOffMode.NONE) &&
                ((v == VALUE_OFF_MAX) || (v == VALUE_OFF_MIN)))) {
            InternalRevertToDefaultValue(mode, ibw);
        } else {
            _setValue(m_range.coerce(v), false);
        }
    }
    protected override void _cancelPreset() {
        // The range is restored before the value, so any RANGE event is dispatched first.
        setRange(m_activeRange);
        _setValue(m_activeValue, false);
    }
    protected override void _activateMode() {
        // Requires _beginPreset to have run, since m_presetRange starts null. Copying, rather than
        // sharing, keeps the next preset reload from altering the active limits.
        m_activeRange.assign(m_presetRange);
        setRange(m_activeRange);
        // Coerced against the limits now in force.
        _setValue(m_range.coerce(m_value), false);
    }
}
