/*
 * Holds two public, writable 20-entry tables of tube factors, ET_TUBE and TT_TUBE, and each one
 * falls steadily from its first entry to its last.
 */
namespace VentBackend
{
	public static class TubeCoefficients
	{
		// in fact, these are units of MULTIPLICATIVE factors f(Kj(i/E), Kj(E/i))
		public static float[] ET_TUBE = { 750f, 230f, 150f, 100f, 60f, 40f, 30f, 15f, 11f, 7f, 6f, 3.5f, 2.75f, 2f, 1.63f, 1.25f, 1.2f, 1.15f, 1.1f, 1.05f };
		public static float[] TT_TUBE = { 400f, 180f, 120f, 65f, 45f, 23.5f, 13f, 7.4f, 5.5f, 3.6f, 2.8f, 2f, 1.6f, 1.3f, 1f, 0.7f, 0.65f, 0.6f, 0.55f, 0.5f };
	}
}
