/// <summary>
/// Value with an ID that can be updated with a string
/// </summary>
public interface IUpdatableValueString
{
    string ID();
    void UpdateValue(string newValue);
}
