namespace DalleRex.DalriVik
{
    /// <summary>
    /// Defines the point types used to test if a badval occured.
    /// </summary>
    public enum PointType
    {
        /// <summary>
        /// Analogue input point type.
        /// </summary>
        AI,

        /// <summary>
        /// Digital input point type.
        /// </summary>
        DI,

        /// <summary>
        /// Digital output point type.
        /// </summary>
        CO,
    }
}
