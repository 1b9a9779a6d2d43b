namespace DalleRex.DalriVik
{
    /// <summary>
    /// Priority of an alarm in the SLA file.
    /// </summary>
    public enum AlarmPriority
    {
        /// <summary>
        /// The numeric values are ordinal only. The file receives the name, such as "P1".
        /// </summary>
        P1 = 0,
        P2 = 1,
        P3 = 2,
        P4 = 3,
        P5 = 4,
    }
}
