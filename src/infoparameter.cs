/*
 * Information values whose unit comes from a table indexed by the info ID, with a setter that
 * turns invalid input into NEGATIVE_INVALID and notifies listeners only when the stored value
 * changes.
 */
using VentBackend;

public class InfoParameter : IndicatedParameter
{
    public InfoParameter(int id, ParamUnit idUnit)
        : base(id, idUnit)
    {
    }

    public InfoParameter(InfoParameterID id)
        : base((int)id, ID_2_UNIT[(int)id])
    {
        this.Name = id.ToString();
        // The ID equal to the enum's default value is formatted with formatIBW instead of its
        // unit's formatter.
        if (id == default(InfoParameterID))
        {
            m_Format = Parameter.formatIBW;
        }
    }

    public void SetValue(float newValue)
    {
        if (!IsValidValue(newValue))
        {
            newValue = NEGATIVE_INVALID;
        }
        // Invalid input is stored as NEGATIVE_INVALID, so repeated invalid values compare equal
        // and raise no further event.
        if (m_value != newValue)
        {
            beginUpdate();
            try
            {
                m_value = newValue;
                m_haveDisplay = false;
                dispatchEvent(ParameterEvents.VALUE);
            }
            finally
            {
                endUpdate();
            }
        }
    }

    static ParamUnit[] ID_2_UNIT =
    {
        ParamUnit.KILOGRAMS, ParamUnit.LITRES_PER_MINUTE, ParamUnit.MILLILITRES_PER_KILOGRAMM,
        ParamUnit.BREATHS_PER_MINUTE, ParamUnit.SECONDS_2F, ParamUnit.SECONDS_2F, ParamUnit.SECONDS_2F, ParamUnit.SECONDS_2F,
        ParamUnit.I2E, ParamUnit.SECONDS_1F
    };
}
