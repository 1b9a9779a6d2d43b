// Stand-in for the host program's DalleRex.PlugIn library, which can't be had here: the
// interfaces between the host and its plug-ins.
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace DalleRex.PlugIn
{
    /// <summary>
    /// What an export does with the data already at its destination.
    /// </summary>
    public enum FileAction
    {
        FileActionTransfer,
        FileActionReplace,
        FileActionMerge,
        FileActionListeSignal,
    }

    /// <summary>
    /// A file format plug-in, as the host loads it.
    /// </summary>
    public interface IPlugInFileFormat
    {
        Encoding TextEncoding { get; set; }
        string FormatID { get; }
        string DisplayName { get; }
        string[] FileExtensions { get; }
        string FileTypeDescription { get; }
        ObjectType SupportedObjectTypes { get; }
        void GetSettings(XmlElement objXmlNode);
        void SaveSettings(XmlElement objXmlNode);
        string OutputPath { get; set; }
        bool ImportSupport { get; }
        LoggingFunction[] ImportFile(string strFilename);
        bool ExportSupport { get; }
        bool EnableAdvancedExportOptions { get; }
        bool EnableMinuteOfDayExportOption { get; }
        bool EnableSelectedLocationExportOption { get; }
        bool EnableFrequencyExportOption { get; }
        bool CanExportAll { get; }
        void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn);
        bool CanExport(PWObject a_PWObject);
        bool UseTimer { get; }
        string ExportTime { get; }
        FileAction FileActionProperty { get; set; }
        DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport);
        int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn);
        void ExportObject(EventData evt, object data);
        void ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data);
        void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject);
    }

    /// <summary>
    /// The plug-in side of the host's link: the way back to the host.
    /// </summary>
    public interface IPlugBI
    {
        IPlugHost Host { get; }
    }

    /// <summary>
    /// The host, as a plug-in reaches it.
    /// </summary>
    public interface IPlugHost
    {
        /// <summary>
        /// Runs a command; false when the host has no answer.
        /// </summary>
        bool ExecuteReturn(PlugCmd a_objCommand, out ArrayList a_arlResults);

        AppInfo GetAppInfo();

        /// <summary>
        /// Reports an error; a_blnShow false writes it to the user log only.
        /// </summary>
        void ErrorMessage(bool a_blnShow, string a_strMessage);
    }

    /// <summary>
    /// What the host tells of itself.
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// The open database.
        /// </summary>
        public object Database { get; set; }
    }

    /// <summary>
    /// A command from a plug-in to the host, and its answer.
    /// </summary>
    public class PlugCmd
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PlugCmd(IPlugBI a_objSender, string a_strTarget, string a_strCommand, object a_objArgIn)
        {
            Command = a_strCommand;
            ArgIn = a_objArgIn;
        }

        public string Command { get; private set; }

        public object ArgIn { get; private set; }

        /// <summary>
        /// The host's answer.
        /// </summary>
        public object ArgOut { get; set; }
    }
}
