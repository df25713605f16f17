/// <summary>
/// Label and unit shown for a parameter
/// </summary>
public struct ParamFacade
{
    public string Label;
    public string Unit;
}
