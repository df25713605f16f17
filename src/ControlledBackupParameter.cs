/*
 * Backup-mode counterpart of another number parameter. It registers under its own control id and
 * unity id, but takes the modes mask, siblings, name, label and unit from the referenced
 * parameter. Defaults, ranges, mode control and dynamic limits are forwarded to that parameter
 * with the mode passed through BackupMode(). Formatting, decimals and resolution are forwarded
 * unchanged. The value, state and Range object stay with this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using VentBackend;

internal class ControlledBackupParameter : ControlledNumberParameter {
    private ControlledNumberParameter m_referencedParameter;

    public ControlledBackupParameter (VentBackend.ModeControlID id,ControlledParameter referencedParameter){
        // The cast throws InvalidCastException unless the referenced parameter is a
        // ControlledNumberParameter, and every forwarding call below uses this field.
        m_referencedParameter = (ControlledNumberParameter)referencedParameter;
        init(
            VentBackend.UnityID.CTL_UID[(int)id],
            (int)id,
            referencedParameter.GetModesMask(),
            referencedParameter.GetSiblings(),
            referencedParameter.Name,
            referencedParameter.LabelID,
            referencedParameter.Unit);
    }

    public override bool ControlsMode(VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode) {

        return m_referencedParameter.ControlsMode(vctp,mode.BackupMode());
    }
    public override float getDefaultValue(VentBackend.VentModeID mode, float IBW) {
        return m_referencedParameter.getDefaultValue(mode.BackupMode(), IBW);
    }
    public override int getDecimalsAfterComma(float x) {
        return m_referencedParameter.getDecimalsAfterComma(x);
    }
    public override string FormatValue(float value) {
        return m_referencedParameter.FormatValue(value);
    }
    public override float getResolution(float x) {
        return m_referencedParameter.getResolution(x);
    }

    public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode) {
        m_referencedParameter.initRange(mode.BackupMode(), ref min, ref max, ref offMode);
    }

    protected override void InternalReloadDynamicLimits(VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode) {
        ControlledNumberParameter.Range r = GetRange();
        beginUpdate();
        try {
            // The referenced parameter computes the limits, but it writes them into this
            // instance's range r, with the backup flag set to true.
            if(m_referencedParameter._reloadDynamicLimits(vctp,mode.BackupMode(),true,r)) {
                dispatchEvent(ParameterEvents.RANGE);
            }
            // The value is re-coerced even when no RANGE event fired, so it is brought within
            // whatever limits r now holds.
            _setValue(r.coerce(m_value),false);
        } finally {
            endUpdate();
        }
    }

}
