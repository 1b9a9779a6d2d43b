using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using System;
using System.Reflection;
using System.Resources;
using System.Text;

namespace DalleRex.DalriVik
{
    /// <summary>
    /// This class handles outputing the SyvaVia file format.
    /// </summary>
    public class SWFile
    {
        /// <summary>
        /// Returns the ResourceManager that holds all the Resources for this DataFormat.
        /// </summary>
        public static ResourceManager m_objResourceManager = new ResourceManager("DalriVik.Language", Assembly.GetExecutingAssembly());
        
        /// <summary>
        /// Every file name starts with this prefix, and the SLA and SLI device type header repeats
        /// it.
        /// </summary>
        private const string DEVICE_TYPE = "PR";

        /// <summary>
        /// Constant value for the data type.
        /// </summary>
        public const string TEXT = @"""TEXT""";

        /// <summary>
        /// Constant value for 1 second.
        /// </summary>
        public const int ONE_SECOND = 1000;

        /// <summary>
        /// Enum value for point type.
        /// </summary>
        protected PointType m_enPointType;

        public Encoding TextEncoding { get; set; }

        /// <summary>
        /// DateTime information on when to start the sampling from.
        /// </summary>
        protected string m_strDateTime = "";

        /// <summary>
        /// Device number that the SyvaVia software expects.
        /// </summary>
        protected string m_strDeviceNumber = "";

        /// <summary>
        /// Point number that the SyvaVia software expects.
        /// </summary>
        protected string m_strPointNumber = "";

        /// <summary>
        /// Device type that the SyvaVia software expects. - In our case this is PR.
        /// </summary>
        protected string m_strDeviceType = "";

        /// <summary>
        /// Create a new SW File object.
        /// </summary>
        /// <param name="textEncoding"></param>
        public SWFile(Encoding textEncoding)
        {
            TextEncoding = textEncoding;
            m_strDeviceType = DEVICE_TYPE;
        }

        /// <summary>
        /// Method that sets the point type and its number.
        /// </summary>
        /// <param name="a_objExportInfo"></param>
        /// <param name="a_objPWObject"></param>
        /// <param name="a_objEventData"></param>
        protected void SetPointTypeAndNumber(ExportInfo a_objExportInfo, PWObject a_objPWObject, EventData a_objEventData)
        {
            // Without a database the point type and number are left unset. They stay at the enum
            // default and an empty string.
            if (a_objExportInfo.Database != null)
            {
                a_objExportInfo.Database.GetConfigData(a_objPWObject, true);
                // The PWObject must carry an "EventDataType" custom value, and its name must
                // contain a channel number. If either is missing, the exception is caught by the
                // caller's write.
                LoggingFunction objLoggingFunction = a_objEventData.CreateNonDerivedLoggingFunction((EventDataBlockTypes)a_objPWObject.CustomValues["EventDataType"], DataBase.GetChannelNumberFromDescription(a_objPWObject.Name));
                SetPointTypeAndNumber(objLoggingFunction, true);
            }
        }

        /// <summary>
        /// Method that Sets the point type and its number.
        /// </summary>
        /// <param name="a_objLoggingFunction">Logging Function type of represented data.</param>
        /// <param name="a_blnDerivedData">Bool to indicate if this is derived data.</param>
        protected void SetPointTypeAndNumber(LoggingFunction a_objLoggingFunction, bool a_blnDerivedData)
        {
            // Count readings are marked DI, and every other readings type is marked AI.
            m_enPointType = a_objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Count ? PointType.DI : PointType.AI;

            string s = a_objLoggingFunction.SplitName(a_blnDerivedData);

            // A name not listed leaves the point number unchanged. On a new writer that is empty,
            // and GetFileName then tries again on the next call.
            switch (s)
            {
                case "1a":
                case "D1a":
                    m_strPointNumber = "0001";
                    break;
                case "1b":
                case "D1b":
                    m_strPointNumber = "0002";
                    break;
                case "1":
                case "A1":
                    m_strPointNumber = "0003";
                    break;
                case "2a":
                case "D2a":
                    m_strPointNumber = "0004";
                    break;
                case "2b":
                case "D2b":
                    m_strPointNumber = "0005";
                    break;
                case "2":
                case "A2":
                    m_strPointNumber = "0006";
                    break;
            }
        }

        /// <summary>
        /// Method to set the Device Number.
        /// </summary>
        /// <param name="a_strDeviceNumber">The Device Number.</param>
        public void SetDeviceNumber(string a_strDeviceNumber)
        {
            m_strDeviceNumber = a_strDeviceNumber;
        }

        ///<summary>
        /// Constructs a header string.
        ///</summary>
        ///<param name="a_strTitle">The header information title.</param>
        ///<param name="a_strInformation">The header information payload.</param>
        ///<returns>A prepared header String.</returns>
        protected string HeaderInformation(string a_strTitle, string a_strInformation)
        {
            // For example, title "Site" with value "X" becomes "TEXT","Site:X".
            return String.Format(@"{0},""{1}:{2}""", TEXT, a_strTitle, a_strInformation);
        }

        ///<summary>
        ///This method returns the filename used to record or transfer the data.
        ///</summary>
        ///<param name="a_objIPlugInFileFormat">IPlugFileFormat object.</param>
        ///<param name="a_objExportInfo">Export Information.</param>
        ///<param name="a_objLoggingFunction">The Logging Function.</param>
        ///<param name="a_objEventData">The Event Data.</param>
        ///<param name="a_objPWObject">The Primeware Object.</param>
        ///<param name="a_strExtention">The file extension to be used.</param>
        ///<returns></returns>
        protected string GetFileName(IPlugInFileFormat a_objIPlugInFileFormat, ExportInfo a_objExportInfo, LoggingFunction a_objLoggingFunction, DalleRex.CommonData.EventData a_objEventData, PWObject a_objPWObject, string a_strExtention)
        {
            // The files are placed in a subfolder named from the extension, for example
            // OutputPath\SLI or OutputPath\SLA. The subfolder is created if it is missing.
            string path = string.Format(@"{0}\{1}", a_objIPlugInFileFormat.OutputPath, a_strExtention.Replace(".", "").ToUpper());
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            if (a_objPWObject != null)
            {
                PWObject objSite = DataBase.GetAssociatedSite(a_objPWObject);

                // Without a database the device number is left as it is, as in SetPointTypeAndNumber.
                if (objSite != null && a_objExportInfo.Database != null)
                {
                    Valmebex.SLI.SLILoggerConfig config = a_objExportInfo.Database.GetConfigData(objSite, typeof(Valmebex.SLI.SLILoggerConfig)) as Valmebex.SLI.SLILoggerConfig;
                    // An existing device number is kept. For example, the number set from
                    // OnGetSiteID is never overwritten by the site config.
                    if (config != null && m_strDeviceNumber == "")
                    {
                        SetDeviceNumber(config.SiteID);
                    }
                }
            }

            // The point number is resolved once per writer instance and reused for every later
            // file from that instance.
            if (m_strPointNumber == "")
            {
                if (a_objLoggingFunction != null)
                {
                    SetPointTypeAndNumber(a_objLoggingFunction, false);
                }
                else if(a_objEventData != null)
                {
                    SetPointTypeAndNumber(a_objExportInfo, a_objPWObject, a_objEventData);
                }
            }

            // The pattern is PR<device><pointType><point>-yyyyMMdd-HHmmss<ext>. Because the name
            // has one-second resolution, writes within the same second share one file.
            return String.Format(@"{0}\{1}{2}-{3}{4}-{5}{6}", path, DEVICE_TYPE, m_strDeviceNumber, m_enPointType.ToString(), m_strPointNumber, DateTime.Now.ToString("yyyyMMdd-HHmmss"), a_strExtention);
        }
        #region Private Methods

        private string ReturnReadingsTypeString(ReadingsType a_enReadingsType)
        {
            string strRetVal = "";
            switch (a_enReadingsType.ReadingsTypeEnum)
            {
                case ReadingsTypeEnum.Average:
                    strRetVal = "Av";
                    break;
                case ReadingsTypeEnum.Maximum:
                    strRetVal = "Mx";
                    break;
                case ReadingsTypeEnum.Minimum:
                    strRetVal = "Mn";
                    break;
                case ReadingsTypeEnum.Total:
                    strRetVal = "Tt";
                    break;
                case ReadingsTypeEnum.Count:
                    strRetVal = "Ct";
                    break;
                case ReadingsTypeEnum.Maximum_ThreeDigit:
                    break;
                case ReadingsTypeEnum.Minimum_ThreeDigit:
                    break;
            }
            return strRetVal;
        }
        #endregion Private Methods
   }
}
