/// <summary>
/// Controlled parameters of a ventilation mode
/// </summary>
public interface IVentilationModeParameters
{
    string name { get; }
    ControlledParameter getControl(string unity_id);
    bool TryGetValue(VentBackend.ModeControlID id, out ControlledParameter p);
    bool TryGetValue(string key, out ControlledParameter p);
}
