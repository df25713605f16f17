namespace Interface.Enums
{
    /// <summary>
    /// How often the alarm sound of one priority repeats: every firstRate seconds for
    /// firstRatePlayNumber times, then every secondRate seconds.
    /// </summary>
    [System.Serializable]
    public class AlarmSoundTiming
    {
        public float firstRate;
        public int firstRatePlayNumber;
        public float secondRate;
    }
}
