/*
 * Measured values that keep an optional ring buffer of samples and raise an alarm when the
 * converted value crosses limits taken from two controlled parameters. SetValue stores the value,
 * reevaluates the alarm through CheckLimits and then raises VALUE. The limit parameters call back
 * into CheckLimits through OnLimitChanged when their value changes, and evaluation also runs when
 * limits are reassigned or alarms are toggled. ActiveAlarmID changes, with an ALARM event, only
 * when the outcome differs.
 */
using System;

using VentBackend;

public class MonitoredParameter : IndicatedParameter
{
    /// <summary>
    /// The ring size is a power of two, which getHistoryMinMax relies on when its uint index wraps
    /// below zero.
    /// </summary>
    public const uint HISTORY_LEN = 4096;
    public const float HISTORY_CLOCK = 22f;

    private mdl_outNum_full_set m_monitorId;

    private float[] m_history = null;

    private ControlledParameter m_upperLimitParam = null;
    private ControlledParameter m_lowerLimitParam = null;

    private bool m_alarms_enabled = false;
    private DeviceAlarmData.AlarmID m_upperLimitAlarmId;
    private DeviceAlarmData.AlarmID m_lowerLimitAlarmId;
    private DeviceAlarmData.AlarmID m_activeAlarmId;

    public MonitoredParameter(int id)
        : base(id, ID_2_UNIT[id])
    {
    }

    /// <summary>
    /// Unlike the int constructor, this one records the monitor ID used by formatValue and sets the
    /// unity ID; the int constructor leaves m_monitorId at the enum's default value.
    /// </summary>
    public MonitoredParameter(VentBackend.mdl_outNum_full_set id)
        : this((int)id)
    {
        m_monitorId = id;
        m_unityID = id.ToString();
        m_Format = Formats[(int)ID_2_UNIT[ID]];
        Unit = Parameter.UNIT_STR[(int)ID_2_UNIT[ID]];
    }

    /*
        enableHistory allocates the history buffer of this parameter
    */
    public int enableHistory()
    {
        // Every slot starts as NEGATIVE_INVALID, so samples never written are skipped by
        // getHistoryMinMax.
        m_history = new float[HISTORY_LEN];
        for (uint i = 0; i < HISTORY_LEN; i++)
        {
            m_history[i] = NEGATIVE_INVALID;
        }
        return ID;
    }

    /// <summary>
    /// Stores the raw, unconverted value and does nothing until enableHistory has been called. The
    /// caller must keep index below HISTORY_LEN, because it is not wrapped here.
    /// </summary>
    public void updateHistory(uint index)
    {
        if (m_history != null)
        {
            m_history[index] = m_value;
        }
    }

    /// <summary>
    /// Scans len samples backwards from index, newest first, widening the caller's ymin and ymax;
    /// these must be seeded beforehand and stay unchanged if every sample is invalid. The index is
    /// reduced modulo HISTORY_LEN before each read, so with index 1 and len 3 it reads 1 and 0,
    /// then the decrement wraps the uint to 4294967295, which modulo 4096 is 4095.
    /// </summary>
    public void getHistoryMinMax(uint index, int len, ref float ymin, ref float ymax)
    {
        float v;
        for (int i = 0; i < len; i++)
        {
            index %= HISTORY_LEN;
            v = m_history[index];
            if (v > NEGATIVE_INVALID)
            {
                ymin = Math.Min(ymin, v);
                ymax = Math.Max(ymax, v);
            }
            index--;
        }
    }

    public float getHistoryAt(uint index)
    {
        return m_history[index];
    }

    /// <summary>
    /// Alarm IDs are always replaced, but the change handler moves only when a limit parameter
    /// actually differs, so passing the same parameter again does not register it twice. Passing
    /// null detaches that limit.
    /// </summary>
    public void SetLimits(ControlledParameter upper, DeviceAlarmData.AlarmID upperAlarmIndex,
        ControlledParameter lower, DeviceAlarmData.AlarmID lowerAlarmIndex)
    {
        m_upperLimitAlarmId = upperAlarmIndex;
        m_lowerLimitAlarmId = lowerAlarmIndex;
        if (m_upperLimitParam != upper)
        {
            if (m_upperLimitParam != null)
            {
                m_upperLimitParam.removeEventHandler(OnLimitChanged);
            }
            m_upperLimitParam = upper;
            if (m_upperLimitParam != null)
            {
                m_upperLimitParam.registerEventHandler(OnLimitChanged);
            }
        }
        if (m_lowerLimitParam != lower)
        {
            if (m_lowerLimitParam != null)
            {
                m_lowerLimitParam.removeEventHandler(OnLimitChanged);
            }
            m_lowerLimitParam = lower;
            if (m_lowerLimitParam != null)
            {
                m_lowerLimitParam.registerEventHandler(OnLimitChanged);
            }
        }
        CheckLimits();
    }

    private DeviceAlarmData.AlarmID CheckAlarmHi(float limit)
    {
        if (m_Convert(m_value) > limit)
        {
            return m_upperLimitAlarmId;
        }
        return DeviceAlarmData.AlarmID.NONE;
    }

    private DeviceAlarmData.AlarmID CheckAlarmLo(float limit)
    {
        // For SpO2 the unconverted value is compared, and the fixed SPO2_LOW_HIGHPRIO alarm is
        // reported instead of the configured lower-limit ID.
        if (m_ID == (int)VentBackend.mdl_outNum_full_set.MDL_O_SPO2)
        {
            if (m_value < limit)
            {
                return DeviceAlarmData.AlarmID.SPO2_LOW_HIGHPRIO;
            }
            return DeviceAlarmData.AlarmID.NONE;
        }
        else
        {
            if (m_Convert(m_value) < limit)
            {
                return m_lowerLimitAlarmId;
            }
            return DeviceAlarmData.AlarmID.NONE;
        }
    }

    /// <summary>
    /// The upper limit is checked first and the lower one only if the upper did not fire, so at
    /// most one alarm is active. A limit switched off, an invalid value or disabled alarms give
    /// NONE. With a converted value of 35 and an upper limit of 30 the upper alarm ID results; a
    /// value equal to a limit raises nothing, since both tests are strict.
    /// </summary>
    private void CheckLimits()
    {
        DeviceAlarmData.AlarmID newId = DeviceAlarmData.AlarmID.NONE;

        if (m_value > NEGATIVE_INVALID && m_alarms_enabled)
        {
            if (m_upperLimitParam != null && !m_upperLimitParam.CurrentValueIsOff())
            {
                newId = CheckAlarmHi(m_upperLimitParam.GetCurrentValueFloat());
            }
            if (newId == DeviceAlarmData.AlarmID.NONE && m_lowerLimitParam != null && !m_lowerLimitParam.CurrentValueIsOff())
            {
                newId = CheckAlarmLo(m_lowerLimitParam.GetCurrentValueFloat());
            }
        }
        if (newId != m_activeAlarmId)
        {
            m_activeAlarmId = newId;
            dispatchEvent(ParameterEvents.ALARM);
        }
    }

    public void SetAlarmsEnabled(bool enable)
    {
        if (m_alarms_enabled != enable)
        {
            m_alarms_enabled = enable;
            CheckLimits();
        }
    }

    public DeviceAlarmData.AlarmID UpperLimitAlarmID
    {
        get { return m_upperLimitAlarmId; }
    }
    public DeviceAlarmData.AlarmID LowerLimitAlarmID
    {
        get { return m_lowerLimitAlarmId; }
    }

    public DeviceAlarmData.AlarmID ActiveAlarmID
    {
        get { return m_activeAlarmId; }
    }

    public ControlledParameter UpperLimit
    {
        get { return m_upperLimitParam; }
    }

    public ControlledParameter LowerLimit
    {
        get { return m_lowerLimitParam; }
    }

    /// <summary>
    /// Only VALUE events trigger a recheck; other events from the limit parameters are ignored.
    /// </summary>
    private void OnLimitChanged(Parameter sender, ParameterEvents events)
    {
        if (events.contains(ParameterEvents.VALUE))
        {
            CheckLimits();
        }
    }

    public void SetValue(float newValue)
    {
        if (!IsValidValue(newValue))
        {
            newValue = NEGATIVE_INVALID;
        }
        if (m_value != newValue)
        {
            beginUpdate();
            try
            {
                m_value = newValue;
                m_haveDisplay = false;

                // ActiveAlarmID is brought up to date before VALUE is dispatched.
                CheckLimits();

                dispatchEvent(ParameterEvents.VALUE);
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// The formatFunc object acts on a float value, but, the different parameters are of different types.
    /// Eg. an INT value cast to a float and then back to an INT might not work, it might need to be truly float
    /// etc. According to this requirement several parameters are formatted independently.
    /// </summary>
    /// <param name="x"> A float parameter value. </param>
    public override string formatValue(float x)
    {
        // Listed monitor IDs get fixed decimal places, rounded by ToString with the current
        // culture's separator, so 1.234 gives "1.23" in the two-decimal cases. All other IDs use
        // the unit formatter chosen at construction.
        switch (m_monitorId)
        {
            case mdl_outNum_full_set.MDL_O_R_RES:
            case mdl_outNum_full_set.MDL_O_R_INSP:
                return x.ToString("0");
            case mdl_outNum_full_set.MDL_O_INTR_PEEP:
                return x.ToString("0.0");
            case mdl_outNum_full_set.Cstat:
                return x.ToString("0.0");
            case mdl_outNum_full_set.MDL_O_V_EXP_MIN_S:
                return x.ToString("0.00");
            case mdl_outNum_full_set.MDL_O_RC_EXP:
                return x.ToString("0.00");
            case mdl_outNum_full_set.MDL_O_MV_LEAK:
                return x.ToString("0.00");
            default:
                return base.formatValue(x);
        }
    }

    /// <summary>
    /// Indexed by the numeric monitor ID and read by both constructors, so its order must match the
    /// ID enum.
    /// </summary>
    static ParamUnit[] ID_2_UNIT =
    {
        ParamUnit.MMHG, ParamUnit.PERCENT, ParamUnit.MMILLIBARS_PER_LITRES_PER_SECOND,
        ParamUnit.MMILLIBARS_PER_LITRES_PER_SECOND,
        ParamUnit.MILLILITRES_PER_MILLIBAR, ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.UNDEF,
        ParamUnit.MILLILITRES_PER_KILOGRAMM, ParamUnit.MILLIBARS, ParamUnit.MILLIBARS, ParamUnit.UNDEF,
        ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.ONE_PER_MINUTE, ParamUnit.UNDEF, ParamUnit.MILLIBARS_SECOND,
        ParamUnit.UNDEF, ParamUnit.BREATHS_PER_MINUTE, ParamUnit.BREATHS_PER_MINUTE, ParamUnit.BREATHS_PER_MINUTE,
        ParamUnit.BREATHS_PER_MINUTE,ParamUnit.BREATHS_PER_MINUTE ,ParamUnit.SECONDS_1F, ParamUnit.SECONDS_1F,
        ParamUnit.MILLILITRES, ParamUnit.LITRES_PER_MINUTE, ParamUnit.MILLILITRES, ParamUnit.UNDEF,
        ParamUnit.LITRES_PER_MINUTE, ParamUnit.LITRES_PER_MINUTE, ParamUnit.LITRES_PER_MINUTE, ParamUnit.LITRES_PER_MINUTE,
        ParamUnit.PERCENT, ParamUnit.MILLIBARS, ParamUnit.UNDEF, ParamUnit.MILLILITRES, ParamUnit.UNDEF, ParamUnit.MILLILITRES,
        ParamUnit.MILLILITRES, ParamUnit.PERCENTCO2_PER_LITRE, ParamUnit.MILLILITRES_PER_KILOGRAMM, ParamUnit.PERCENT,
        ParamUnit.LITRES_PER_MINUTE, ParamUnit.LITRES_PER_MINUTE, ParamUnit.MILLIBARS, ParamUnit.UNDEF, ParamUnit.UNDEF,
        ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.INT, ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.UNDEF,
        ParamUnit.MILLIBARS, ParamUnit.MILLIBARS, ParamUnit.ONE_PER_LITRES_PER_MINUTE, ParamUnit.MILLIBARS, ParamUnit.UNDEF,
        ParamUnit.UNDEF, ParamUnit.UNDEF, ParamUnit.SECONDS_1F, ParamUnit.SECONDS_1F, ParamUnit.UNDEF, ParamUnit.UNDEF,
        ParamUnit.UNDEF, ParamUnit.SECONDS, ParamUnit.MILLIBARS, ParamUnit.PERCENT, ParamUnit.MILLIBARS,ParamUnit.MILLILITRES,
        ParamUnit.MILLIBARS, ParamUnit.MILLILITRES_PER_MILLIBAR, ParamUnit.MILLILITRES, ParamUnit.MILLILITRES,
        ParamUnit.MILLILITRES_PER_MINUTE, ParamUnit.PERCENT, ParamUnit.PERCENT, ParamUnit.PERCENT, ParamUnit.PERCENT,
        ParamUnit.GRAMMS_PER_DECILITRE, ParamUnit.MILLILITRES_PER_DECILITRE, ParamUnit.MILLILITRES, ParamUnit.I2E,
        ParamUnit.PERCENT,ParamUnit.UNDEF
    };
}
