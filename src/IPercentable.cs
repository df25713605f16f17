using UnityEngine;

/// <summary>
/// Generic mixin for UI components (GameObjects) to receive a float value as a percentage of a range.
/// </summary>
public interface IPercentable
{
    /// <summary>
    /// Single entry to alter the State of the UI Element.
    /// </summary>
    /// <param name="percent">Value between 0 and 1</param>
    void SetPercent(float percent);

    /// <summary>
    /// Returns the current percentage of the UI Element.
    /// </summary>
    float GetCurrentPercent();

    /// <summary>
    /// Identifier which allows multiple instances of the interface to process data by an identifiable key.
    /// </summary>
    /// <returns>Identifier</returns>
    string PercentID();

    /// <summary>
    /// Set a custom identifier which allows multiple instances of the interface to process data by an identifiable key.
    /// </summary>
    /// <param name="id">Identifier</param>
    void SetPercentID(string id);
}
