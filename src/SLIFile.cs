/*
 * Writes the logged readings of one average-type logging function as an SLI text file: header
 * lines, then one line giving the start time and interval, then one line per reading. The first
 * WriteFile looks up the logging function for a tree object in the database and hands it to the
 * second. The second checks the readings type and gets the file name from the base class. It then
 * fills the title, site, description and start-time fields and writes the file in append mode. The
 * file action given to the constructor decides the signal status written and whether readings
 * follow the header. Failures return false, and each written file increments the export's success
 * count.
 */
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using System;
using System.IO;
using System.Text;

namespace DalleRex.DalriVik
{
    /// <summary>
    /// This class handles outputing the SyvaVia SLI file format.
    /// </summary>
    public class SLIFile : SWFile
    {
        /// <summary>
        /// This is the file extension that SyvaVia should use, when storing files.
        /// </summary>
        public const string SLI_EXT = ".sli";

        /// <summary>
        /// Quoted token that begins the logged-data line, in the same way TEXT begins each header
        /// line.
        /// </summary>
        private const string TIME = @"""TIME""";

        /// <summary>
        /// Constant value for the interval type
        /// </summary>
        private const string INT = @"""INT""";
        /// <summary>
        /// Converts a day-based interval into hours; for example, 1 day becomes 24 hours.
        /// </summary>
        private const double TWENTY_FOUR_MULTIPLIER = 24d;
        private FileAction m_enFileAction = FileAction.FileActionTransfer;

        private string m_strOperationalArea = "";
        private string m_strSubOperationalArea = "";
        private string m_strSiteName = "";
        private string m_strPointDescription = "";
        /// <summary>
        /// Title and point description both receive the logging function's full description in
        /// PopulateObject.
        /// </summary>
        private string m_strTitle = "";

        ///<summary>
        ///Constructor.
        ///</summary>
        ///<param name="a_enFileAction"></param>
        ///<param name="textEncoding"></param>
        public SLIFile(FileAction a_enFileAction, Encoding textEncoding) : base(textEncoding)
        {
            // The file action is fixed for this instance and is read both for the signal-status
            // line and to decide whether readings are written.
            m_enFileAction = a_enFileAction;
        }

        /// <summary>
        /// This method will write the SLI file.
        /// </summary>
        /// <param name="a_objIPlugInFileFormat">IPlugInFileFormat instance</param>
        /// <param name="a_objPWObject">PWObject</param>
        /// <param name="a_objExportInfo">Export Info.</param>
        /// <returns></returns>
        public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo)
        {
            bool blnSuccessfull = true;
            try
            {
                // An exception from the lookup, or from anything in the second overload, becomes
                // false. On success the second overload's own result is returned.
                LoggingFunction objLoggingFunction = a_objExportInfo.Database.GetLoggedData(a_objPWObject);
                // The tree object is passed on so GetFileName can look up its site and take the
                // device number from the site's config.
                return this.WriteFile(a_objIPlugInFileFormat, objLoggingFunction, a_objExportInfo, a_objPWObject);
            }
            catch
            {
                blnSuccessfull = false;
            }
            return blnSuccessfull;
        }

        ///<summary>
        /// This method will write the SLI file.
        ///</summary>
        ///<param name="a_objIPlugInFileFormat"></param>
        ///<param name="objLoggingFunction"></param>
        ///<param name="a_objExportInfo"></param>
        ///<param name="a_objPWObject"></param>
        ///<returns></returns>
        public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, LoggingFunction objLoggingFunction, ExportInfo a_objExportInfo, PWObject a_objPWObject)
        {
            StreamWriter objStreamWriter = null;
            bool blnSuccessfull = true;
            // Readings run from the export's start time up to its finish time.
            DateTime objCurrentTime = a_objExportInfo.StartTime;

            try
            {
                if (objLoggingFunction != null)
                {
                    // Only average readings are exported; any other type, or a null logging
                    // function, returns false without creating a file or counting.
                    if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Average)
                    {
                        // Must run before the header lines because it can set the device number,
                        // point type and point number they print. It also creates the SLI
                        // subfolder.
                        string strFilename = GetFileName(a_objIPlugInFileFormat, a_objExportInfo, objLoggingFunction, null, a_objPWObject, SLI_EXT);

                        // Must run before LoggedDataInformation, which reads the start time that
                        // this call stores.
                        PopulateObject(a_objPWObject, a_objExportInfo, objLoggingFunction);

                        objStreamWriter = new StreamWriter(strFilename, true, TextEncoding);

                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srTitle"), m_strTitle));
                        // ListeSignal is written as Replace; every other action is written under
                        // its own enum name.
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srSignalStatus"), m_enFileAction == FileAction.FileActionListeSignal ? FileAction.FileActionReplace.ToString() : m_enFileAction.ToString()));
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srSiteName"), m_strSiteName));
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceType"), m_strDeviceType));
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceNumber"), m_strDeviceNumber));
                        // The host reports a missing standby window as MinValue and MaxValue. A
                        // window from 22:00 to 06:00 is written as "22:00-06:00"; otherwise the
                        // text NONE is written.
                        if (a_objExportInfo.StandByStart != DateTime.MinValue && a_objExportInfo.StandByEnd != DateTime.MaxValue)
                        {
                            objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPowerWindow"), String.Format("{0:HH:mm}-{1:HH:mm}", a_objExportInfo.StandByStart, a_objExportInfo.StandByEnd)));
                        }
                        else
                        {
                            objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPowerWindow"), "NONE"));
                        }
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointNumber"), m_strPointNumber));
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointDescription"), m_strPointDescription));
                        objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointType"), m_enPointType.ToString()));

                        // Only these three actions write the logged-data line and the readings;
                        // any other action, including ListeSignal, leaves a header-only file.
                        if (m_enFileAction == FileAction.FileActionReplace || m_enFileAction == FileAction.FileActionMerge || m_enFileAction == FileAction.FileActionTransfer)
                        {
                            objStreamWriter.WriteLine(LoggedDataInformation(objLoggingFunction));

                            double reading;
                            DateTime objReadingTime;
                            // When no reading exists at or after the start time, the file ends
                            // after the logged-data line.
                            if (objLoggingFunction.GetFirstReading(out reading, out objReadingTime, objCurrentTime))
                            {
                                bool blnLineIncrementReading = true;
                                do
                                {
                                    // Missing readings are written as the resource placeholder
                                    // text, so the line count stays one per interval.
                                    if (LoggingFunction.IsNoValueReading(reading))
                                    {
                                        objStreamWriter.WriteLine(m_objResourceManager.GetString("srNoValue"));
                                    }
                                    else
                                    {
                                        // Formatted with the thread's current culture, which
                                        // controls the decimal separator.
                                        objStreamWriter.WriteLine(reading.ToString());
                                    }
                                }
                                while (objLoggingFunction.GetNextReading(out reading, out objReadingTime, a_objExportInfo.FinishTime, ref blnLineIncrementReading));
                            }
                        }
                        // Counted whenever an average-type file was written, even if it ended up
                        // with no reading lines.
                        a_objExportInfo.SuccessfulExportCount++;
                    }
                    else
                    {
                        blnSuccessfull = false;
                    }
                }
                else
                {
                    blnSuccessfull = false;
                }
            }
            catch
            {
                blnSuccessfull = false;
            }
            finally
            {
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
            }
            return blnSuccessfull;
        }

        /// <summary>
        /// Method that populates the properties for the class.
        /// 
        /// method GetOperationSubOperationalData(a_objPWObject)
        /// gets the appropriate information for m_strOperationalArea && m_strSubOperationalArea,
        ///          depending on where the point is in the hierarchy of the tree.
        /// </summary>
        /// <param name="a_objPWObject">The PWObject</param>
        /// <param name="a_objExportInfo">Export Information</param>
        /// <param name="a_objLoggingFunction">Sampling information used to populate m_strTitle, m_strSiteName, m_strPointDescription</param>
        private void PopulateObject(PWObject a_objPWObject, ExportInfo a_objExportInfo, LoggingFunction a_objLoggingFunction)
        {
            // Reads only from the logging function; the tree object is used just for the area
            // lookup below and may be null.
            m_strSiteName = a_objLoggingFunction.SiteName;
            //Syvavia change this from shortname to fullname
            m_strTitle = m_strPointDescription = a_objLoggingFunction.FullDescription;
            //"dd/mm/yy,hh:mm:ss"
            m_strDateTime = a_objExportInfo.StartTime.ToString("dd/MM/yy,HH:mm:ss");

            if (a_objPWObject != null)
            {
                GetOperationSubOperationalData(a_objPWObject);
            }
        }

        ///<summary>
        /// Method used to obtain the operational data for the site.
        ///</summary>
        ///<param name="a_objPWObject"></param>
        private void GetOperationSubOperationalData(PWObject a_objPWObject)
        {
            // Expects a point with at least two ancestors; a missing ancestor throws, and
            // WriteFile's catch turns that into false.
            if (a_objPWObject == null) { return; }
            bool hasSubOperationalData = false;

            // When the grandparent is a sub-operational node, its parent is checked below for the
            // site; when the grandparent is itself a site, it supplies the operational area
            // directly.
            if (a_objPWObject.Parent.Parent.DataObjectType == ObjectType.SubOps)
            {
                m_strSubOperationalArea = a_objPWObject.Parent.Parent.Name;
                hasSubOperationalData = true;
            } else if (a_objPWObject.Parent.Parent.DataObjectType == ObjectType.Site) //new site structure 8/7/14
            {
                m_strOperationalArea = a_objPWObject.Parent.Parent.Name;
            }

            if (hasSubOperationalData && a_objPWObject.Parent.Parent.Parent.DataObjectType == ObjectType.Site)//new site structure 8/7/14
            {
                m_strOperationalArea = a_objPWObject.Parent.Parent.Parent.Name;
            }
        }

        ///<summary>
        /// This method will return the information about the logged data.
        ///</summary>
        ///<param name="a_objLoggingFunction"></param>
        ///<returns></returns>
        private string LoggedDataInformation(LoggingFunction a_objLoggingFunction)
        {
            // Reads m_strDateTime, so PopulateObject must already have run.
            var strStartTime = String.Format(@"""{0}:{1}""", m_objResourceManager.GetString("srStartTime"), m_strDateTime);
            var unitDescription = a_objLoggingFunction.MostAppropriateDataIntervalUnitsDesc;
            double intervalUnits = a_objLoggingFunction.MostAppropriateDataIntervalUnits;

            // Units are compared with resource strings: minutes are renamed, days become hours,
            // and any other unit passes through unchanged.
            if (unitDescription == m_objResourceManager.GetString("srMinute"))
            {
                unitDescription = m_objResourceManager.GetString("srMins");
            }
            else if (unitDescription == m_objResourceManager.GetString("srDay"))
            {
                unitDescription = m_objResourceManager.GetString("srHour");
                intervalUnits *= TWENTY_FOUR_MULTIPLIER;
            }

            // For a 15-minute interval this gives "IntervalType:Mins","INT","Interval:15", with
            // the titles taken from resources.
            string strIntervalInformation = String.Format(@"""{0}:{1}"",{2},""{3}:{4}""", m_objResourceManager.GetString("srIntervalType"), unitDescription, INT, m_objResourceManager.GetString("srInterval"), intervalUnits);

            // The final line reads "TIME","StartTime:dd/MM/yy,HH:mm:ss","TEXT" and is followed by
            // the interval part.
            return String.Format(@"{0},{1},{2},{3}", TIME, strStartTime, TEXT, strIntervalInformation);
        }
    }
}
