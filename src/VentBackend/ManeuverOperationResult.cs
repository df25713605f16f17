/*
 * Maneuver request outcome; OK is 0, and the rest name a cancellation cause or an error.
 */
namespace VentBackend
{
    public enum ManeuverOperationResult
    {
        OK = 0,
        Cancelled_InspHold,
        Cancelled_ExpHold,
        Cancelled_PVTool,
        Error_InvalidState,
        Error_InvalidTime,
    }
}
