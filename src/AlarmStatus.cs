namespace DalleRex.DalriVik
{
    /// <summary>
    /// Status of an alarm in the SLA file.
    /// </summary>
    public enum AlarmStatus
    {
        /// <summary>
        /// The name "Alarm" or "Cleared" is written to the file, not the number.
        /// </summary>
        Alarm = 0,
        Cleared = 1,
    }
}
