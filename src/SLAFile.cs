/*
 * Appends one alarm record per call to an SLA text file, one quoted "title:value" line per field.
 * WriteFile gets the file name from the base class, which may also fill in the device and point
 * numbers. It then opens that file for appending, formats the entry time and derives an alarm
 * status from the entry's type and threshold state. After writing those header lines it derives a
 * priority from the event type and writes it last. Status and priority live in fields, so an
 * instance reused across entries keeps the previous values when no case matches. Any exception is
 * caught and reported as false, and the writer is closed either way.
 */
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using System;
using System.IO;
using System.Text;

namespace DalleRex.DalriVik
{
    /// <summary>
    /// This class handles outputing the SyvaVia SLA file format.
    /// </summary>
    public class SLAFile : SWFile
    {
        /// <summary>
        /// This is the file extension that SyvaVia should use, when storing files.
        /// </summary>
        public const string SLA_EXT = ".sla";

        /// <summary>
        /// Starts at P3; it changes only for the event types listed in WriteFile, so other types
        /// get P3 or whatever the previous call on this instance set.
        /// </summary>
        private AlarmPriority m_enAlarmPriority = AlarmPriority.P3;
        /// <summary>
        /// A threshold entry whose state matches none of the three test-or-calibration cases leaves
        /// this as the previous call set it.
        /// </summary>
        private AlarmStatus m_enAlarmStatus = AlarmStatus.Cleared;

        private string m_strAlarmTime = "";
        private string m_strDescription = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        public SLAFile(Encoding textEncoding) : base(textEncoding) { }

        /// <summary>
        /// This method will write the SLA File
        /// </summary>
        /// <param name="a_objIPlugInFileFormat">IPlugInFileFormat instance</param>
        /// <param name="a_objPWObject">PWObject</param>
        /// <param name="a_objExportInfo">Export Info</param>
        /// <param name="a_objEventData">Event Data</param>
        /// <param name="a_objEventEntry">Event Entry being actioned</param>
        /// <returns></returns>
        public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo, DalleRex.CommonData.EventData a_objEventData, DalleRex.CommonData.EventEntry a_objEventEntry)
        {
            bool blnSuccessfull = true;
            StreamWriter objStreamWriter = null;
            try
            {
                // No logging function is passed, so if the point number is still empty the base
                // class derives it from the event data. The SLA subfolder under the output path is
                // created if missing.
                string filename = GetFileName(a_objIPlugInFileFormat, a_objExportInfo, null, a_objEventData, a_objPWObject, SLA_EXT);

                // Append mode: the name carries a timestamp to the second, so entries written
                // within the same second add to one file instead of overwriting it.
                objStreamWriter = new StreamWriter(filename, true, TextEncoding);

                PopulateObject(a_objEventEntry.EventTime);

                m_strDescription = a_objEventEntry.Description;

                //3LVL event state only MUST be considered
                //0 == Low, 1 == Normal, 2 == High alarm status.
                if (a_objEventEntry.GetType() == typeof(DalleRex.CommonData.ThresholdEventEntry))
                {
                    // The check above compares exact types rather than using 'is', so subclasses
                    // of ThresholdEventEntry take the default-to-alarm branch.
                    switch (((DalleRex.CommonData.ThresholdEventEntry)a_objEventEntry).EventState)
                    {
                        case DalleRex.CommonData.ThresholdEventState.TestOrCalibrationLow:
                        case DalleRex.CommonData.ThresholdEventState.TestOrCalibrationHigh:
                            m_enAlarmStatus = AlarmStatus.Alarm;
                            break;
                        case DalleRex.CommonData.ThresholdEventState.TestOrCalibrationNormal:
                            m_enAlarmStatus = AlarmStatus.Cleared;
                            break;
                    }
                }
                else //some other type of event - default to ALARM
                {
                    m_enAlarmStatus = AlarmStatus.Alarm;
                }
                
                // Titles come from the resource file, and each line has the form
                // TEXT,"title:value".
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srAlarmStatus"), m_enAlarmStatus.ToString()));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceType"), m_strDeviceType));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceNumber"), m_strDeviceNumber));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointType"), m_enPointType.ToString()));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointNumber"), m_strPointNumber));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDescription"), m_strDescription));
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srAlarmTime"), m_strAlarmTime));

                // Only HighHighAlarm raises the priority to P1; every other listed type gives P3.
                switch (a_objEventEntry.EventType)
                {
                    case EventType.HighHighAlarm:
                        m_enAlarmPriority = AlarmPriority.P1;
                        break;
                    case EventType.HighAlarm:
                        m_enAlarmPriority = AlarmPriority.P3;
                        break;
                    case EventType.LogStart:
                        m_enAlarmPriority = AlarmPriority.P3;
                        break;
                    case EventType.LowAlarm:
                        m_enAlarmPriority = AlarmPriority.P3;
                        break;
                    case EventType.LowLowAlarm:
                        m_enAlarmPriority = AlarmPriority.P3;
                        break;
                    case EventType.TestOrCalibration:
                        m_enAlarmPriority = AlarmPriority.P3;
                        break;
                }

                // Priority is written after the alarm time, making it the last line of each
                // record.
                objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPriority"), m_enAlarmPriority.ToString()));
            }
            catch
            {
                blnSuccessfull = false;
            }
            finally
            {
                if (objStreamWriter != null)
                {
                    // Runs on success and on failure, so a partly written record is still flushed
                    // and the file handle is released.
                    objStreamWriter.Close();
                }
            }

            return blnSuccessfull;
        }

        private void PopulateObject(DateTime a_objEntryTime)
        {
            //Alarm format: "dd/mm/yy,hh:mm:ss"
            m_strAlarmTime = a_objEntryTime.ToString("dd/MM/yy,HH:mm:ss");
        }
    }
}
