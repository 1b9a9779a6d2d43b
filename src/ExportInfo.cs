using System;
using DalleRex.DataBaseLibrary;

namespace DalleRex.DalriVik
{
    /// <summary>
    /// What one export shares with every object it writes.
    /// </summary>
    public class ExportInfo
    {
        /// <summary>
        /// The database the objects, configs and events are read from.
        /// </summary>
        public DataBase Database { get; set; }

        /// <summary>
        /// Readings and events from this time on are exported.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Readings up to this time are exported.
        /// </summary>
        public DateTime FinishTime { get; set; }

        /// <summary>
        /// The start of the site's standby (power) window; MinValue when none is set.
        /// </summary>
        public DateTime StandByStart { get; set; } = DateTime.MinValue;

        /// <summary>
        /// The end of the site's standby (power) window; MaxValue when none is set.
        /// </summary>
        public DateTime StandByEnd { get; set; } = DateTime.MaxValue;

        /// <summary>
        /// The number of SLI files written.
        /// </summary>
        public int SuccessfulExportCount { get; set; }
    }
}
