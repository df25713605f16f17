/// <summary>
/// Value with an ID that can be updated with a float
/// </summary>
public interface IUpdatableValueFloat
{
    string ID();
    void UpdateValue(float newValue);
}
