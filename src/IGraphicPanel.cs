using UnityEngine;

/// <summary>
/// Interface for Renderer of GraphicPanel
/// </summary>
public interface IGraphicPanel
{
    /// <summary>
    /// Start pressure curve
    /// </summary>
    void StartupCurve();

    /// <summary>
    /// Stop pressure curve because app will shut down
    /// </summary>
    void Shutdown();

    /// <summary>
    /// Enable, disable, set position
    /// </summary>
    void Refresh();
}
