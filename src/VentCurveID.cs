/// <summary>
/// ID's for interior buffers for pressure curves
/// Keep it this way!
/// </summary>
public enum VentCurveID : int {
    Paw = 0,
    Ptrach = 1,
    Peso,
    Flow,
    Volume,
    PCO2,
    FCO2,
    Ptp,
    _COUNT,
}
