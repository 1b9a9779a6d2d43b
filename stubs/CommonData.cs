// Stand-in for the host program's DalleRex.CommonData library, which can't be had here:
// only the members that the plug-in and the example host call.
using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    /// <summary>
    /// The kinds of readings a logging function holds.
    /// </summary>
    public enum ReadingsTypeEnum
    {
        Average,
        Maximum,
        Minimum,
        Total,
        Count,
        Maximum_ThreeDigit,
        Minimum_ThreeDigit,
    }

    /// <summary>
    /// The readings type of a logging function.
    /// </summary>
    public class ReadingsType
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadingsType(ReadingsTypeEnum a_enReadingsType)
        {
            ReadingsTypeEnum = a_enReadingsType;
        }

        /// <summary>
        /// The kind of readings.
        /// </summary>
        public ReadingsTypeEnum ReadingsTypeEnum { get; private set; }
    }

    /// <summary>
    /// One channel's readings, taken at a fixed interval from DataStart.
    /// </summary>
    public class LoggingFunction
    {
        /// <summary>
        /// The mark of a reading that holds no value.
        /// </summary>
        public const double NO_VALUE = double.NaN;

        private static readonly string[] s_astrUnitNames = { "Day", "Hour", "Minute", "Second" };
        private static readonly TimeSpan[] s_atsUnits = { TimeSpan.FromDays(1), TimeSpan.FromHours(1), TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(1) };

        private string m_strName;
        private TimeSpan m_tsInterval;
        private double[] m_adblReadings;
        private int m_iIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_strName">The function's name, ending in its channel token, such as "Level A1".</param>
        public LoggingFunction(string a_strName, string a_strSiteName, string a_strFullDescription, ReadingsTypeEnum a_enReadingsType, DateTime a_dtStart, TimeSpan a_tsInterval, double[] a_adblReadings)
        {
            m_strName = a_strName;
            SiteName = a_strSiteName;
            FullDescription = a_strFullDescription;
            ReadingsType = new ReadingsType(a_enReadingsType);
            DataStart = a_dtStart;
            m_tsInterval = a_tsInterval;
            m_adblReadings = a_adblReadings;
        }

        public ReadingsType ReadingsType { get; private set; }

        public string SiteName { get; private set; }

        public string FullDescription { get; private set; }

        public DateTime DataStart { get; private set; }

        /// <summary>
        /// The time of the last reading.
        /// </summary>
        public DateTime DataFinish
        {
            get { return ReadingTime(m_adblReadings.Length - 1); }
        }

        /// <summary>
        /// The interval counted in the largest of Day, Hour, Minute and Second that divides it.
        /// </summary>
        public double MostAppropriateDataIntervalUnits
        {
            get { return (double)m_tsInterval.Ticks / s_atsUnits[UnitIndex()].Ticks; }
        }

        /// <summary>
        /// The name of the unit that MostAppropriateDataIntervalUnits counts in.
        /// </summary>
        public string MostAppropriateDataIntervalUnitsDesc
        {
            get { return s_astrUnitNames[UnitIndex()]; }
        }

        /// <summary>
        /// Tells whether a reading is the no-value mark.
        /// </summary>
        public static bool IsNoValueReading(double a_dblReading)
        {
            return double.IsNaN(a_dblReading);
        }

        /// <summary>
        /// Moves to the first reading at or after a_dtFrom; false when there is none.
        /// </summary>
        public bool GetFirstReading(out double a_dblReading, out DateTime a_dtTime, DateTime a_dtFrom)
        {
            m_iIndex = 0;
            while (m_iIndex < m_adblReadings.Length && ReadingTime(m_iIndex) < a_dtFrom)
            {
                m_iIndex++;
            }
            return ReadReading(out a_dblReading, out a_dtTime, DateTime.MaxValue);
        }

        /// <summary>
        /// Steps on to the next reading, when a_blnIncrement is set; false past the last reading or a_dtTo.
        /// </summary>
        public bool GetNextReading(out double a_dblReading, out DateTime a_dtTime, DateTime a_dtTo, ref bool a_blnIncrement)
        {
            if (a_blnIncrement)
            {
                m_iIndex++;
            }
            return ReadReading(out a_dblReading, out a_dtTime, a_dtTo);
        }

        /// <summary>
        /// The channel token that ends the function's name, such as "A1" or "D1a". The stand-in
        /// names derived and logged functions alike.
        /// </summary>
        public string SplitName(bool a_blnDerivedData)
        {
            return m_strName.Substring(m_strName.LastIndexOf(' ') + 1);
        }

        private int UnitIndex()
        {
            int iUnit = 0;
            while (iUnit < s_atsUnits.Length - 1 && m_tsInterval.Ticks % s_atsUnits[iUnit].Ticks != 0)
            {
                iUnit++;
            }
            return iUnit;
        }

        private DateTime ReadingTime(int a_iIndex)
        {
            return DataStart + TimeSpan.FromTicks(m_tsInterval.Ticks * a_iIndex);
        }

        private bool ReadReading(out double a_dblReading, out DateTime a_dtTime, DateTime a_dtTo)
        {
            a_dtTime = ReadingTime(m_iIndex);
            bool blnFound = m_iIndex < m_adblReadings.Length && a_dtTime <= a_dtTo;
            a_dblReading = blnFound ? m_adblReadings[m_iIndex] : NO_VALUE;
            return blnFound;
        }
    }

    /// <summary>
    /// The kinds of alarm channel that event data comes from.
    /// </summary>
    public enum EventDataBlockTypes
    {
        Analogue,
        DigitalA,
        DigitalB,
    }

    public enum EventType
    {
        HighHighAlarm,
        HighAlarm,
        LogStart,
        LowAlarm,
        LowLowAlarm,
        TestOrCalibration,
    }

    public enum ThresholdEventState
    {
        TestOrCalibrationLow = 0,
        TestOrCalibrationNormal = 1,
        TestOrCalibrationHigh = 2,
    }

    /// <summary>
    /// One event of an alarm channel.
    /// </summary>
    public class EventEntry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventEntry(DateTime a_dtEventTime, EventType a_enEventType, string a_strDescription)
        {
            EventTime = a_dtEventTime;
            EventType = a_enEventType;
            Description = a_strDescription;
        }

        public DateTime EventTime { get; private set; }

        public EventType EventType { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// An event that carries the state of a three-level threshold.
    /// </summary>
    public class ThresholdEventEntry : EventEntry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ThresholdEventEntry(DateTime a_dtEventTime, EventType a_enEventType, string a_strDescription, ThresholdEventState a_enEventState)
            : base(a_dtEventTime, a_enEventType, a_strDescription)
        {
            EventState = a_enEventState;
        }

        public ThresholdEventState EventState { get; private set; }
    }

    /// <summary>
    /// A block of events.
    /// </summary>
    public class EventDataBlock
    {
        public List<EventEntry> EventDataEntries { get; } = new List<EventEntry>();
    }

    /// <summary>
    /// The events of an alarm channel over a period.
    /// </summary>
    public class EventData
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventData(DateTime a_dtStartDate, DateTime a_dtEndDate)
        {
            StartDate = a_dtStartDate;
            EndDate = a_dtEndDate;
        }

        public List<EventDataBlock> EventDataBlocks { get; } = new List<EventDataBlock>();

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        /// <summary>
        /// The logging function of one channel, named by its token: "A1" for analogue channel 1
        /// (Average readings), "D1a" and "D1b" for the inputs of digital channel 1 (Count readings).
        /// </summary>
        public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlockTypes a_enBlockType, int a_iChannel)
        {
            bool blnAnalogue = a_enBlockType == EventDataBlockTypes.Analogue;
            string strToken = blnAnalogue ? "A" + a_iChannel : "D" + a_iChannel + (a_enBlockType == EventDataBlockTypes.DigitalA ? "a" : "b");
            return new LoggingFunction(strToken, "", "", blnAnalogue ? ReadingsTypeEnum.Average : ReadingsTypeEnum.Count, StartDate, TimeSpan.Zero, new double[0]);
        }
    }
}
