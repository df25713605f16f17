/// <summary>
/// Interface for querying a Parameter by its ID
/// </summary>
public interface IParameterLookup
{
    /// <summary>
    /// Lookup Parameter by ID
    /// </summary>
    /// <param name="parameterID"></param>
    /// <returns>Parameter with the given ID</returns>
    Parameter Lookup(string parameterID);
}
