using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.ExampleHost
{
    /// <summary>
    /// The host's side of the plug-in link, over the stand-in database: the plug-in's only way
    /// back to the host.
    /// </summary>
    public class ExampleHost : IPlugBI, IPlugHost
    {
        private DataBase m_objDataBase;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExampleHost(DataBase a_objDataBase)
        {
            m_objDataBase = a_objDataBase;
        }

        /// <summary>
        /// The messages written to the user log.
        /// </summary>
        public List<string> UserLog { get; } = new List<string>();

        public IPlugHost Host
        {
            get { return this; }
        }

        /// <summary>
        /// Answers "getstandbytimes" with one PlugCmd whose ArgOut is [start, end] of the object's
        /// site: DateTime.MinValue and DateTime.MaxValue where none are set.
        /// </summary>
        public bool ExecuteReturn(PlugCmd a_objCommand, out ArrayList a_arlResults)
        {
            a_arlResults = new ArrayList();
            if (a_objCommand.Command != "getstandbytimes")
            {
                return false;
            }
            PWObject objSite = DataBase.GetAssociatedSite((PWObject)a_objCommand.ArgIn);
            a_objCommand.ArgOut = new ArrayList { StandByTime(objSite, "StandByStart", DateTime.MinValue), StandByTime(objSite, "StandByEnd", DateTime.MaxValue) };
            a_arlResults.Add(a_objCommand);
            return true;
        }

        public AppInfo GetAppInfo()
        {
            return new AppInfo { Database = m_objDataBase };
        }

        /// <summary>
        /// Writes the message to the user log, here the console.
        /// </summary>
        public void ErrorMessage(bool a_blnShow, string a_strMessage)
        {
            UserLog.Add(a_strMessage);
            Console.WriteLine(a_strMessage);
        }

        /// <summary>
        /// The handler for the plug-in's OnGetSiteID: the SiteID of the site whose name is the
        /// function's SiteName; empty where there is none.
        /// </summary>
        public void GetSiteID(ref string a_strSiteID, LoggingFunction a_objLoggingFunction)
        {
            PWObject objSite = Find(m_objDataBase.Root, a_objLoggingFunction.SiteName);
            Valmebex.SLI.SLILoggerConfig objConfig = objSite == null ? null : m_objDataBase.GetConfigData(objSite, typeof(Valmebex.SLI.SLILoggerConfig)) as Valmebex.SLI.SLILoggerConfig;
            a_strSiteID = objConfig == null ? "" : objConfig.SiteID;
        }

        /// <summary>
        /// The first object at or below a_objPWObject with the given name; null when there is none.
        /// </summary>
        public static PWObject Find(PWObject a_objPWObject, string a_strName)
        {
            if (a_objPWObject.Name == a_strName)
            {
                return a_objPWObject;
            }
            return a_objPWObject.Children.Select(objChild => Find(objChild, a_strName)).FirstOrDefault(objFound => objFound != null);
        }

        private static DateTime StandByTime(PWObject a_objSite, string a_strName, DateTime a_dtNone)
        {
            return a_objSite != null && a_objSite.CustomValues.ContainsKey(a_strName) ? DateTime.Parse((string)a_objSite.CustomValues[a_strName], System.Globalization.CultureInfo.InvariantCulture) : a_dtNone;
        }
    }
}
