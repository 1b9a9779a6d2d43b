using System;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using System.Text;
using System.Globalization;

namespace DalleRex.DalriVik
{
    /// <summary>
    /// This class handles Exporting Event data into DalriVik.
    /// </summary>
    public class SyvaViaExport : IPlugInFileFormat
    {
        /// <summary>
        /// One resource manager is shared by every instance and is used for the display name, the
        /// file type description and the log message text.
        /// </summary>
        private static ResourceManager m_objResourceManager = new ResourceManager("DalriVik.Language", Assembly.GetExecutingAssembly());
        private IPlugBI m_exportPlugIn;
        private ArrayList m_arlExportedSiteNames = new ArrayList();
        private string m_strOutputPath = @"C:\DalleRex\Export";
        private FileAction m_enFileAction = FileAction.FileActionTransfer;

        /// <summary>
        /// This is implemented explicitly, so it is reachable only through IPlugInFileFormat. The
        /// constructor sets it to Encoding.Default, and every SLA and SLI writer created here takes
        /// it.
        /// </summary>
        Encoding IPlugInFileFormat.TextEncoding  { get; set; }
        
        ///<summary>
        ///Constructor
        ///</summary>
        public SyvaViaExport()
        {
            ((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
        }
        #region Event Handlers
        /// <summary>
        /// This event is used to get the Site ID.
        /// </summary>
        public event GetSiteID OnGetSiteID;
        #endregion Event Handlers
        #region IPlugInFileFormat Members
        /// <summary>
        /// ID for this FormatPlugIn.
        /// </summary>
        public string FormatID
        {
            get { return "SyvaVia"; }
        }

        /// <summary>
        /// Display name for this FormatPlugIn.
        /// </summary>
        public string DisplayName
        {
            get { return m_objResourceManager.GetString("srSWFileFormat"); }
        }

        /// <summary>
        /// Supported file extensions that this FormatPlugIn supports.
        /// </summary>
        public string[] FileExtensions
        {
            // Both extensions are listed because this format writes SLI interval files and SLA
            // alarm files.
            get { return new string[] { SLIFile.SLI_EXT, SLAFile.SLA_EXT }; }
        }

        /// <summary>
        /// File type description that this FormatPlugIn supports.
        /// </summary>
        public string FileTypeDescription
        {
            get { return m_objResourceManager.GetString("srSWFiles"); }
        }

        /// <summary>
        /// Specifies object types that this FormatPlugIn supports.
        /// </summary>
        public ObjectType SupportedObjectTypes
        {
            // Returning None means no object type is declared as supported here. CanExport still
            // returns true for every object.
            get { return ObjectType.None; }
        }

        /// <summary>
        /// this FormatPlugIn should load any settings specific to that format,
        /// which it will have saved in saveSettings().
        /// </summary>
        /// <param name="objXmlNode">Settings File</param>
        public void GetSettings(XmlElement objXmlNode) { }

        /// <summary>
        /// this FormatPlugIn should save any format specific settings into the XML nodes it contains.
        /// </summary>
        /// <param name="objXmlNode">Settings file</param>
        public void SaveSettings(XmlElement objXmlNode) { }


        /// <summary>
        /// The output path of where to place the exported data.
        /// </summary>
        public string OutputPath
        {
            get { return m_strOutputPath; }
            set { m_strOutputPath = value; }
        }

        /// <summary>
        /// this FormatPlugIn can Import.
        /// </summary>
        public bool ImportSupport
        {
            get { return false; }
        }

        /// <summary>
        /// Not Supported by FormatPlugIn.
        /// </summary>
        /// <param name="strFilename"></param>
        /// <returns></returns>
        public LoggingFunction[] ImportFile(string strFilename)
        {
            return null;
        }

        /// <summary>
        /// this FormatPlugIn can Export.
        /// </summary>
        public bool ExportSupport
        {
            get { return true; }
        }

        bool IPlugInFileFormat.EnableAdvancedExportOptions
        {
            get { return false; }
        }

        bool IPlugInFileFormat.EnableMinuteOfDayExportOption
        {
            get { return false; }
        }

        bool IPlugInFileFormat.EnableSelectedLocationExportOption
        {
            get { return false; }
        }

        bool IPlugInFileFormat.EnableFrequencyExportOption
        {
            get { return false; }
        }

        bool IPlugInFileFormat.CanExportAll { get { return true; } }
        /// <summary>
        /// Export all goes through the same path as an on-demand export from the root. The exported
        /// count is discarded here.
        /// </summary>
        void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {
            ExportObject(a_PWRoot, objExportPlugIn);
        }
        bool IPlugInFileFormat.CanExport(PWObject a_PWObject) { return true; }

        /// <summary>
        /// UseTimer is true and ExportTime is empty, so the host decides when automatic export
        /// runs.
        /// </summary>
        bool IPlugInFileFormat.UseTimer { get { return true; } }

        string IPlugInFileFormat.ExportTime { get { return ""; } }

        FileAction IPlugInFileFormat.FileActionProperty
        {
            get
            {
                return m_enFileAction;
            }
            set
            {
                m_enFileAction = value;
            }
        }

        /// <summary>
        ///  Method that presents advanced options for exporting.
        /// </summary>
        /// <param name="objOwner">Parent IWin32Window</param>
        /// <param name="bAutoExport">Boolean deciding if exporting is automatic or not.</param>
        /// <returns>Dialog Result</returns>
        public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
        {
            return DialogResult.OK;
        }

        /// <summary>
        /// This is called by Host Export OnDemand or OnExport.
        /// </summary>
        /// <param name="objPWObject">Start PWObject</param>
        /// <param name="objExportPlugIn">ExportPlugIn</param>
        /// <returns>Number of objects exported.</returns>        
        public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            // This is the sum of the SLI files counted in SuccessfulExportCount. SLA writes never
            // add to it.
            int iCount = 0;

            m_exportPlugIn = objExportPlugIn;
            //save current culture info
            CultureInfo objCI = Thread.CurrentThread.CurrentCulture;
            {
                try
                {
                    ArrayList arlResults = new ArrayList();
                    PlugCmd pcmd;
                    ExportInfo objExportInfo = new ExportInfo();
                    // Standby times are requested only for objects other than the database.
                    // Otherwise StandByStart and StandByEnd keep the values ExportInfo gives them.
                    if (objPWObject.DataObjectType != ObjectType.DataBase)
                    {
                        pcmd = new PlugCmd(m_exportPlugIn, "", "getstandbytimes", objPWObject);

                        if (m_exportPlugIn.Host.ExecuteReturn(pcmd, out arlResults) == true)
                        {
                            // Only the first result is read. Its ArgOut holds [start, end], and
                            // when no standby time is set these are DateTime.MinValue and
                            // DateTime.MaxValue, which SLIFile writes as "NONE".
                            pcmd = (PlugCmd)arlResults[0];
                            if (pcmd.ArgOut != null)
                            {
                                //if there is no stand by time set these will be min and max value
                                ArrayList objCommandDetails = (ArrayList)(pcmd.ArgOut);
                                objExportInfo.StandByStart = (DateTime)objCommandDetails[0];
                                objExportInfo.StandByEnd = (DateTime)objCommandDetails[1];
                            }
                        }
                    }

                    //impose syvavia specific culture into the thread
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                    // The "as" cast leaves Database null if the host returns another type. The
                    // site, config and event lookups all go through this field.
                    objExportInfo.Database = m_exportPlugIn.Host.GetAppInfo().Database as DataBase;
                    objExportInfo.StartTime = objPWObject.SelectedDataStart;
                    objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
                    objExportInfo.SuccessfulExportCount = 0;
                    // The ExportInfo argument selects the private recursive overload instead of this
                    // public one.
                    ExportObject(objPWObject, objExportInfo);
                    // The count is read after the recursion has finished, because every SLI write
                    // increments the one shared ExportInfo.
                    iCount += objExportInfo.SuccessfulExportCount;
                }
                finally
                {
                    //re-instate thread culture
                    Thread.CurrentThread.CurrentCulture = objCI;
                }
            }
            return iCount;
        }

        void IPlugInFileFormat.ExportObject(EventData evt, object data)
        {
            var exportInfo = data as ExportInfo;
            // When the host passes no ExportInfo, a minimal one is built from the event range. It
            // has no Database.
            if (exportInfo == null)
            {
                exportInfo = new ExportInfo
                {
                    StartTime = evt.StartDate,
                    FinishTime = evt.EndDate,
                };
            }

            // One SLA writer serves every entry, so the device number, point number, status and
            // priority it worked out earlier carry over to later entries.
            var fileSLA = new SLAFile(((IPlugInFileFormat)this).TextEncoding);
            foreach (EventDataBlock ev in evt.EventDataBlocks)
            {
                foreach (DalleRex.CommonData.EventEntry ent in ev.EventDataEntries)
                {
                    // A null PWObject makes GetFileName skip the site lookup, so the device number
                    // stays empty for this file.
                    fileSLA.WriteFile(this, null, exportInfo, evt, ent);
                    // StartTime is moved to each entry's time after that entry is written.
                    exportInfo.StartTime = ent.EventTime;
                }
            }
        }

        void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
        {
            // New data takes precedence. The existing data is used only when no new data is given.
            var loggingFunction = (lfnewdata == null ? lfexistingdata : lfnewdata);
            var exportInfo = data as ExportInfo
                ?? new ExportInfo
                {
                    StartTime = loggingFunction.DataStart,
                    FinishTime = loggingFunction.DataFinish,
                };

            var fileSLI = new SLIFile(m_enFileAction, ((IPlugInFileFormat)this).TextEncoding);
            // The device number is set only when a handler is subscribed. The handler receives an
            // empty id by ref and may fill it in. Without a handler the number stays empty,
            // because GetFileName receives a null PWObject.
            if (OnGetSiteID != null)
            {
                var id = "";
                OnGetSiteID.Invoke(ref id, loggingFunction);
                fileSLI.SetDeviceNumber(id);
            }
            fileSLI.WriteFile(this, loggingFunction, exportInfo, null);
        }

        /// <summary>
        /// Method that will check Auto Export dates and action it accordingly.
        /// </summary>
        /// <param name="a_dtTime">current time</param>
        /// <param name="a_objPWObject">AutoExport Successful ConfigData</param>
        public void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject) { }
        #endregion IPlugInFileFormat Members
        #region Private Methods
        /// <summary>
        /// This walks the object tree recursively and shares one ExportInfo with every descendant.
        /// </summary>
        private void ExportObject(PWObject a_objPWObject, object a_objExportInfo)
        {
            bool blnExport = true;
            ExportInfo objExportInfo = a_objExportInfo as ExportInfo;

            // Only alarm, logger and Ptlt objects are checked for a site ID. Every other type is
            // exported, or traversed, unconditionally.
            switch (a_objPWObject.DataObjectType)
            {
                case ObjectType.Alam:
                case ObjectType.Logger:
                case ObjectType.Ptlt:
                    // When the check fails, the object and all its children are skipped, and a
                    // single error is logged.
                    blnExport = CheckConfig(a_objPWObject, a_objExportInfo);
                    break;
            }

            if (blnExport)
            {
                switch (a_objPWObject.DataObjectType)
                {
                    case ObjectType.Logger:
                        var fileSLI = new SLIFile(m_enFileAction, ((IPlugInFileFormat)this).TextEncoding);
                        fileSLI.WriteFile(this, a_objPWObject, objExportInfo);
                        break;
                    case ObjectType.Alam:
                        // Event data comes from the database on ExportInfo, so Database must be
                        // set on this path.
                        EventData evt = objExportInfo.Database.GetEventData(a_objPWObject);
                        if (evt != null)
                        {
                            var fileSLA = new SLAFile(((IPlugInFileFormat)this).TextEncoding);
                            DateTime dtStartTime = objExportInfo.StartTime;
                            foreach (EventDataBlock ev in evt.EventDataBlocks)
                            {
                                foreach (DalleRex.CommonData.EventEntry ent in ev.EventDataEntries)
                                {
                                    // Entries earlier than the start time are skipped, and the
                                    // start time then advances. It is a local copy, so the shared
                                    // ExportInfo's StartTime stays for the objects after this one.
                                    if (ent.EventTime >= dtStartTime)
                                    {
                                        fileSLA.WriteFile(this, a_objPWObject, objExportInfo, evt, ent);
                                        dtStartTime = ent.EventTime;
                                    }
                                }
                            }
                        }
                        break;
                }

                // Export child objects
                foreach (PWObject objChildObject in a_objPWObject.Children)
                {
                    ExportObject(objChildObject, objExportInfo);
                }
            }
            else
            {
                // The message is written as "<LongName>: <format> <export error>. <site ID
                // missing>.". Passing false to ErrorMessage goes to the user log.
                string strLogMessage = string.Format("{0}: {1} {2}. {3}.", a_objPWObject.LongName, m_objResourceManager.GetString("srSWFileFormat"), m_objResourceManager.GetString("srExportError"), m_objResourceManager.GetString("srSiteIDMissing"));

                //log the error to the user log file
                m_exportPlugIn.Host.ErrorMessage(false, strLogMessage);
            }
        }

        /// <summary>
        /// This returns false only when an associated site exists and its config has an empty
        /// SiteID, including when no config exists at all. An object with no associated site always
        /// passes.
        /// </summary>
        private bool CheckConfig(PWObject a_objPWObject, object a_objExportInfo)
        {
            PWObject objMissingConfigData = null;
            if (a_objPWObject.DataObjectType != ObjectType.DataBase)
            {
                PWObject objSite = DataBase.GetAssociatedSite(a_objPWObject);

                if (objSite != null)
                {
                    ExportInfo objExportInfo = (ExportInfo)a_objExportInfo;

                    string strSiteID = "";

                    // only export if we have config for this channel
                    Valmebex.SLI.SLILoggerConfig config = objExportInfo.Database.GetConfigData(objSite, typeof(Valmebex.SLI.SLILoggerConfig)) as Valmebex.SLI.SLILoggerConfig;
                    if (config == null)
                    {
                        // A default config is created only to fill the gap. Its SiteID is never
                        // read, so the ID stays empty and the check fails.
                        config = new Valmebex.SLI.SLILoggerConfig(objSite);
                    }
                    else
                    {
                        //used for sub basin code
                        strSiteID = config.SiteID;
                    }

                    if (strSiteID.Length == 0)
                    {
                        //Only record if sub basine code is missing
                        objMissingConfigData = a_objPWObject;
                    }
                }
            }
            return objMissingConfigData == null;
        }

        #endregion Private Methods
    }
}
