/// <summary>
/// Keeps the last float passed to UpdateValue under a string ID.
/// </summary>
public class CurveValueSampler : IUpdatableValueFloat
{
	public string myID;
	public float myValue;

	public string ID()
	{
		return myID;
	}
	public void UpdateValue(float newValue)
	{
		myValue = newValue;
	}
}
