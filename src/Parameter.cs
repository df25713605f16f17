/*
 * Holds the shared base for values that notify listeners of changes and render themselves as
 * display text. ParameterEvents values are tested bitwise. A Parameter collects the flags raised
 * through dispatchEvent and hands them to registered handlers, either at once or, inside
 * beginUpdate/endUpdate brackets, only when the outermost bracket closes. Static converters
 * rescale raw floats between units but pass through values below MINIMUM_VALID. The Formats table
 * maps each ParamUnit ordinal to a formatter that prints "---" for invalid values, and subclasses
 * supply the current value through the abstract getters.
 */
using System;
using System.Globalization;


public static class ParameterEventsExtension
{
    /// <summary>
    /// True when at least one bit of test is set in me, so a combined test of two flags matches
    /// even if only one of them is present.
    /// </summary>
    public static bool contains(this ParameterEvents me, ParameterEvents test)
    {
        return (me & test) != 0;
    }

    /// <summary>
    /// True only when every bit of test is set in me; a test of 0 always returns true.
    /// </summary>
    public static bool containsAll(this ParameterEvents me, ParameterEvents test)
    {
        return (me & test) == test;
    }
}

public abstract class Parameter
{
    #region ENUMERATION PARAM TYPES
    /// <summary>
    /// Ordinals index both Formats and UNIT_STR, which each hold one entry per member before
    /// _COUNT, so adding or reordering members means updating both arrays in the same order.
    /// </summary>
    public enum ParamUnit
    {
        UNDEF,
        INT,
        I2E,
        PERCENT,
        CENTIMETERS,
        INCHES,
        MILLISECONDS,
        SECONDS_2F,
        SECONDS_1F,
        SECONDS,
        MINUTES,
        HOURS_MINUTES,
        MILLIBARS,
        MMHG,
        MILLILITRES,
        MILLIBARS_PER_SECOND,
        ONE_PER_MINUTE,
        BREATHS_PER_MINUTE,
        LITRES_PER_MINUTE,
        MILLILITRES_PER_MINUTE,
        MMILLIBARS_PER_LITRES_PER_SECOND,
        MILLILITRES_PER_MILLIBAR,
        MILLILITRES_PER_KILOGRAMM,
        MILLIBARS_SECOND,
        PERCENTCO2_PER_LITRE,
        ONE_PER_LITRES_PER_MINUTE,
        GRAMMS_PER_DECILITRE,
        MILLILITRES_PER_DECILITRE,
        KILOGRAMS,
        _COUNT
    }
    #endregion ENUMERATION PARAM TYPES

    #region CONSTANTS
    /// <summary>
    /// IsValidValue rejects anything at or below this. Because it is also below MINIMUM_VALID, the
    /// converters leave it unchanged, so the invalid marker survives unit conversion.
    /// </summary>
    public const float NEGATIVE_INVALID = -1.0e+6f;
    /// <summary>
    /// Converters rescale only values at or above this and return anything lower untouched.
    /// </summary>
    public const float MINIMUM_VALID = -999990;
    public const string INVALID_VALUE_DISPLAY = "---";
    public static string OFF_VALUE_DISPLAY = "OFF";
    #endregion

    #region MEMBERS
    protected int m_ID;
    protected string m_name = "";
    protected string m_labelID = "";
    protected string m_unityID = "";
    protected string m_unit = "";

    #region CHANGE_EVENT

    /// <summary>
    /// Nesting depth of beginUpdate calls; while it is above zero, raised flags are held in
    /// m_changeFlags instead of being delivered.
    /// </summary>
    protected int m_updating;

    public delegate void ChangeHandler(Parameter sender, ParameterEvents events);

    event ChangeHandler m_changeHandler;
    /// <summary>
    /// Flags raised during an update bracket, merged with OR so each kind is reported once per
    /// flush.
    /// </summary>
    ParameterEvents m_changeFlags;


    #endregion
    #endregion

    #region PROPERTIES
    public int ID      { get { return m_ID; } }
    public string Name { get { return m_name; } set { m_name = value; } }
    public string LabelID { get { return m_labelID; } set { m_labelID = value; } }
    public string UnityID { get { return m_unityID; } }
    public string Unit { get { return m_unit; } set { m_unit = value; } }
    #endregion PROPERTIES


    #region METHODS
    public float GetValue()
    { 
        return GetCurrentValueFloat();
    }

    public abstract float   GetCurrentValueFloat();
    public abstract int     GetCurrentValueInt();
    public abstract string  GetCurrentValueString();

    /// <summary>
    /// Comparison is strict, so exactly NEGATIVE_INVALID counts as invalid.
    /// </summary>
    public static Boolean IsValidValue(float x)
    {
        return x > NEGATIVE_INVALID;
    }

    #region EVENT_OBSERVER

    public void registerEventHandler(ChangeHandler e)
    {
        m_changeHandler += e;
    }

    public void removeEventHandler(ChangeHandler e)
    {
        m_changeHandler -= e;
    }

    public void beginUpdate()
    {
        m_updating++;
    }

    /// <summary>
    /// An unmatched call at depth zero does nothing. Pending flags are cleared before dispatch, so
    /// a handler that raises new events starts a fresh set and is not fed the old flags again.
    /// </summary>
    public void endUpdate()
    {
        if (m_updating > 0 && --m_updating <= 0 && m_changeFlags != 0)
        {
            ParameterEvents events = m_changeFlags;
            m_changeFlags = 0;
            dispatchEvents(events);
        }
    }

    /// <summary>
    /// Outside an update bracket this delivers immediately; inside one it only accumulates.
    /// </summary>
    protected void dispatchEvent(ParameterEvents flags)
    {
        m_changeFlags |= flags;
        if (m_updating == 0 && m_changeFlags != 0)
        {
            ParameterEvents events = m_changeFlags;
            m_changeFlags = 0;
            dispatchEvents(events);
        }
    }

    /// <summary>
    /// Single funnel to the handlers, which subclasses may override to add behaviour around
    /// delivery.
    /// </summary>
    protected virtual void dispatchEvents(ParameterEvents flags)
    {
        if(m_changeHandler != null)
        {
            m_changeHandler(this, flags);
        }
    }
    #endregion

    #region CONVERTER_FUNCTIONS

    public static float convert_1(float x)
    {
        return x;
    }

    /// <summary>
    /// Example: 254 cm becomes 100 inches.
    /// </summary>
    public static float convert_cm_inch(float x)
    {
        return x >= MINIMUM_VALID ? x / 2.54f : x;
    }

    public static float convert_mmHg_Torr(float x)
    {
        return x;
    }

    public static float convert_mmHg_kPa(float x)
    {
        // Example: 100 mmHg becomes about 13.33 kPa.
        return x >= MINIMUM_VALID ? x * 0.13332239f : x; 
    }

    public static float convert_mbar_cmH2O(float x)
    {
        return x >= MINIMUM_VALID ? x * 1.0197163f : x;
    }

    public static float convert_mbar_hPa(float x)
    {
        return x;
    }

    public delegate float convertUnitFunc(float x);

    #endregion

    #region FORMAT_FUNCTIONS

    public static string formatInteger(float x)
    {
        // Math.Round uses round-half-to-even here, so 2.5 shows as "2" and 3.5 as "4".
        return IsValidValue(x) ? ((int)Math.Round(x)).ToString() : INVALID_VALUE_DISPLAY;
    }

    public static string format1f(float x)
    {
        return IsValidValue(x) ? x.ToString("F1",  CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;
    }

    public static string format2f(float x)
    {
        return IsValidValue(x) ? x.ToString("F2", CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;
    }

    public static string format3f(float x)
    {
        return IsValidValue(x) ? x.ToString("F3", CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;
    }

    /// <summary>
    /// Renders a ratio as "a:b". Values outside 0.01 to 99 show "---", which also catches the
    /// invalid marker. Example: 2.0 gives "2.0:1", 12.3 gives "12:1", 0.5 gives "1:2.0" and 0.05
    /// gives "1:20". The 0.10526315 cutoff is 1/9.5, so the reciprocal side switches to whole
    /// numbers at the same point as the direct side.
    /// </summary>
    public static string formatI2E(float x)
    {
        if (x < 0.01f || x > 99.0f)
            return INVALID_VALUE_DISPLAY;

        if (Math.Abs(x - 1.0f) < 0.01f) 
            return "1:1";

        if (x > 9.5f)
            return ((int)Math.Round(x, 0)).ToString() + ":1";

        if (x > 1.0f) 
            return x.ToString("F1", CultureInfo.InvariantCulture) + ":1";

        // x < 1.0

        if (x < 0.10526315f)
            return "1:" + ((int)Math.Round(1.0 / x, 0)).ToString();

        return "1:" + (1.0f / x).ToString("F1", CultureInfo.InvariantCulture);
    }

    public static string formatIBW(float x)
    {
        // Below 30 one decimal is kept, for example 12.5 shows "12.5", while 72.6 rounds to "73".
        return (x < 30.0f) ? format1f(x) : formatInteger(x);
    }

    /// <summary>
    /// Input is seconds, rounded to whole minutes and then split into hours and minutes. Example:
    /// 5400 gives 90 minutes, which shows "01:30". Hours do not wrap at 24.
    /// </summary>
    public static string formatTime_HHNN(float x)
    {
        if (IsValidValue(x))
        {
            int ms = (int)Math.Round(x / 60.0f);
            int hr = ms / 60;
            ms = ms - hr * 60;
            return hr.ToString("D2", CultureInfo.InvariantCulture) + ":" + ms.ToString("D2", CultureInfo.InvariantCulture);
        }
        return INVALID_VALUE_DISPLAY;
    }

    /// <summary>
    /// The enum ordinal indexes the table directly, so a value outside 0 to _COUNT-1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string format(ParamUnit unit, float x)
    {
        return Parameter.Formats[(int)unit](x);
    }

    public delegate string formatFunc(float x);

    /// <summary>
    /// Entry order must match ParamUnit. For example, the third entry serves I2E and the twelfth
    /// serves HOURS_MINUTES.
    /// </summary>
    public static formatFunc[] Formats = new formatFunc[(int)Parameter.ParamUnit._COUNT]
                   {
                       format1f,
                       formatInteger,
                       formatI2E,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       format2f,
                       format1f,
                       formatInteger,
                       formatInteger,
                       formatTime_HHNN,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       formatInteger,
                       format1f,
                       format1f,
                       format1f,
                       formatInteger,
                       format1f,
                       format1f,
                       format1f,
                       format1f,
                       format1f,
                       format1f,
                       formatInteger
                   };
    #endregion
    #endregion

    #region DATA
    /// <summary>
    /// Unit suffixes indexed by ParamUnit ordinal, with an empty string for units shown without a
    /// suffix.
    /// </summary>
    public static string[] UNIT_STR = {"", "", "",  "%", "cm", "inch", "ms", "s", "s", "s", "min", "", "cmH2O", "mmHg", "ml", "cmH2O/s", "1/min", "b/min", "l/min", "ml/min", "cmH2O/(l/s)", "ml/cmH2O", "ml/kg", "mbar/s", "%CO2/l", "1/(l/min)", "g/dl", "ml/dl", "kg"};
    #endregion
}
