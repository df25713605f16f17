/*
 * Holds a read-only value received for display. The value is converted from its base unit to the
 * unit chosen in the player preferences and formatted as text. The constructor picks the
 * conversion and formatter once, from the unit. GetCurrentValueString caches the formatted text
 * until a subclass that changes m_value clears m_haveDisplay.
 */
using System;
using System.Text;

using UnityEngine;
using VentBackend;

public class IndicatedParameter : Parameter
{
    protected float m_value;
    private string m_display;
    protected bool m_haveDisplay = false;

    protected formatFunc m_Format = formatInteger;
    protected convertUnitFunc m_Convert = convert_1;

    public IndicatedParameter(
        int id,
        ParamUnit idUnit)
    {
        m_ID = id;
        m_value = NEGATIVE_INVALID;

        // The conversion is chosen only here, so a preference changed later has no effect on an
        // existing instance. For millibars, any pressure setting other than hPa or mbar selects
        // cmH2O, and units not listed keep convert_1.
        switch (idUnit)
        {
            case ParamUnit.CENTIMETERS:
                if (PlayerPrefs.GetString("cmCode") == "inches")
                    m_Convert = convert_cm_inch;
                break;
            case ParamUnit.MILLIBARS:
                String pressure = PlayerPrefs.GetString("pressure");
                if (pressure == "hPa")
                    m_Convert = convert_mbar_hPa;
                else if (pressure != "mbar")
                    m_Convert = convert_mbar_cmH2O;
                break;
            case ParamUnit.MMHG:
                String co2 = PlayerPrefs.GetString("CO2");
                if (co2 == "Torr")
                    m_Convert = convert_mmHg_Torr;
                else if (co2 == "kPa")
                    m_Convert = convert_mmHg_kPa;
                break;
        }
        Unit = UNIT_STR[(int)idUnit];
        m_Format = Formats[(int)idUnit];
    }

    public bool HasValidValue
    {
        get { return m_value > NEGATIVE_INVALID; }
    }

    public override float GetCurrentValueFloat()
    {
        return m_Convert(m_value);
    }

    /// <summary>
    /// Returns the raw stored value truncated toward zero, without the conversion that the float
    /// and string getters apply.
    /// </summary>
    public override int GetCurrentValueInt()
    {
        return (int)(m_value);
    }

    public virtual string formatValue(float x)
    {
        return m_Format(x);
    }

    /**
      * Formatted based on the units of this parameter.
      */
    public override string GetCurrentValueString()
    {
        if (!m_haveDisplay)
        {
            if(m_name.Equals("T_PVMANEUVER"))
            {
                UnityEngine.Debug.Log(this);
            }
            m_haveDisplay = true;
            m_display = formatValue(m_Convert(m_value));
        }
        return m_display;
    }
}
