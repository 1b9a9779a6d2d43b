// Stand-in for the host program's DalleRex.DataBaseLibrary, which can't be had here: the database
// is a small XML file, one element per object, the element name its ObjectType, nested as the tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.SLI;

namespace DalleRex.DataBaseLibrary
{
    public enum ObjectType
    {
        None,
        DataBase,
        Site,
        SubOps,
        Ptlt,
        Logger,
        Alam,
    }

    /// <summary>
    /// One object of the database's tree.
    /// </summary>
    public class PWObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PWObject(ObjectType a_enDataObjectType, string a_strName, PWObject a_objParent)
        {
            DataObjectType = a_enDataObjectType;
            Name = a_strName;
            Parent = a_objParent;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The names from the site level down to this object, such as "North/Upper/Pump station 1".
        /// </summary>
        public string LongName
        {
            get { return Parent == null || Parent.Parent == null ? Name : Parent.LongName + "/" + Name; }
        }

        public ObjectType DataObjectType { get; private set; }

        public PWObject Parent { get; private set; }

        public List<PWObject> Children { get; } = new List<PWObject>();

        public DateTime SelectedDataStart { get; set; }

        public DateTime SelectedDataEnd { get; set; }

        /// <summary>
        /// The object's stored values: its element's attributes, EventDataType as an EventDataBlockTypes.
        /// </summary>
        public Dictionary<string, object> CustomValues { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The database, read from an XML file. The root element carries the selected data start and
    /// end that every object reports; a Site may carry a SiteID and standby times; a Logger its
    /// readings; an Alam its EventDataType and its Event elements.
    /// </summary>
    public class DataBase
    {
        private Dictionary<PWObject, XmlElement> m_dicElements = new Dictionary<PWObject, XmlElement>();

        /// <summary>
        /// Opens the database file.
        /// </summary>
        public DataBase(string a_strPath)
        {
            XmlDocument objDocument = new XmlDocument();
            objDocument.Load(a_strPath);
            XmlElement objRoot = objDocument.DocumentElement;
            Root = Load(objRoot, null, ParseTime(objRoot.GetAttribute("SelectedDataStart")), ParseTime(objRoot.GetAttribute("SelectedDataEnd")));
        }

        /// <summary>
        /// The database object at the top of the tree.
        /// </summary>
        public PWObject Root { get; private set; }

        /// <summary>
        /// The readings of a Logger; null for any other object.
        /// </summary>
        public LoggingFunction GetLoggedData(PWObject a_objPWObject)
        {
            if (a_objPWObject.DataObjectType != ObjectType.Logger)
            {
                return null;
            }
            XmlElement objElement = m_dicElements[a_objPWObject];
            PWObject objSite = GetAssociatedSite(a_objPWObject);
            // The readings are separated by commas; an empty one holds no value.
            double[] adblReadings = objElement.InnerText.Split(',').Select(s => s.Trim().Length == 0 ? LoggingFunction.NO_VALUE : double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new LoggingFunction(a_objPWObject.Name, objSite == null ? "" : objSite.Name, objElement.GetAttribute("Description"),
                (ReadingsTypeEnum)Enum.Parse(typeof(ReadingsTypeEnum), objElement.GetAttribute("ReadingsType")),
                ParseTime(objElement.GetAttribute("Start")), TimeSpan.Parse(objElement.GetAttribute("Interval"), CultureInfo.InvariantCulture), adblReadings);
        }

        /// <summary>
        /// The events of an Alam over the selected period, in one block; null for any other object.
        /// An event with a State is a ThresholdEventEntry.
        /// </summary>
        public EventData GetEventData(PWObject a_objPWObject)
        {
            if (a_objPWObject.DataObjectType != ObjectType.Alam)
            {
                return null;
            }
            EventData objEventData = new EventData(a_objPWObject.SelectedDataStart, a_objPWObject.SelectedDataEnd);
            EventDataBlock objBlock = new EventDataBlock();
            foreach (XmlElement objEvent in m_dicElements[a_objPWObject].GetElementsByTagName("Event"))
            {
                DateTime dtTime = ParseTime(objEvent.GetAttribute("Time"));
                EventType enType = (EventType)Enum.Parse(typeof(EventType), objEvent.GetAttribute("Type"));
                string strDescription = objEvent.GetAttribute("Description");
                objBlock.EventDataEntries.Add(objEvent.HasAttribute("State")
                    ? new ThresholdEventEntry(dtTime, enType, strDescription, (ThresholdEventState)Enum.Parse(typeof(ThresholdEventState), objEvent.GetAttribute("State")))
                    : new EventEntry(dtTime, enType, strDescription));
            }
            objEventData.EventDataBlocks.Add(objBlock);
            return objEventData;
        }

        /// <summary>
        /// The config of the given type held for an object: an SLILoggerConfig for a site with a
        /// SiteID, else null.
        /// </summary>
        public object GetConfigData(PWObject a_objPWObject, Type a_objConfigType)
        {
            if (a_objConfigType == typeof(SLILoggerConfig) && a_objPWObject.CustomValues.ContainsKey("SiteID"))
            {
                return new SLILoggerConfig(a_objPWObject) { SiteID = (string)a_objPWObject.CustomValues["SiteID"] };
            }
            return null;
        }

        /// <summary>
        /// The object's stored values. The stand-in reads them all when it opens the file, so
        /// a_blnLoad has nothing more to load.
        /// </summary>
        public object GetConfigData(PWObject a_objPWObject, bool a_blnLoad)
        {
            return a_objPWObject.CustomValues;
        }

        /// <summary>
        /// The nearest Site at or above the object; null when there is none.
        /// </summary>
        public static PWObject GetAssociatedSite(PWObject a_objPWObject)
        {
            for (PWObject objCurrent = a_objPWObject; objCurrent != null; objCurrent = objCurrent.Parent)
            {
                if (objCurrent.DataObjectType == ObjectType.Site)
                {
                    return objCurrent;
                }
            }
            return null;
        }

        /// <summary>
        /// The channel number in a name, such as 2 in "Pump alarm D2b".
        /// </summary>
        /// <exception cref="ArgumentException">The name holds no number.</exception>
        public static int GetChannelNumberFromDescription(string a_strDescription)
        {
            Match objMatch = Regex.Match(a_strDescription, @"\d+");
            if (!objMatch.Success)
            {
                throw new ArgumentException("No channel number in " + a_strDescription);
            }
            return int.Parse(objMatch.Value);
        }

        private PWObject Load(XmlElement a_objElement, PWObject a_objParent, DateTime a_dtSelectedStart, DateTime a_dtSelectedEnd)
        {
            ObjectType enType = (ObjectType)Enum.Parse(typeof(ObjectType), a_objElement.Name);
            PWObject objPWObject = new PWObject(enType, a_objElement.GetAttribute("Name"), a_objParent) { SelectedDataStart = a_dtSelectedStart, SelectedDataEnd = a_dtSelectedEnd };
            m_dicElements[objPWObject] = a_objElement;
            foreach (XmlAttribute objAttribute in a_objElement.Attributes)
            {
                objPWObject.CustomValues[objAttribute.Name] = objAttribute.Name == "EventDataType" ? Enum.Parse(typeof(EventDataBlockTypes), objAttribute.Value) : objAttribute.Value;
            }
            foreach (XmlElement objChild in a_objElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name != "Event"))
            {
                objPWObject.Children.Add(Load(objChild, objPWObject, a_dtSelectedStart, a_dtSelectedEnd));
            }
            return objPWObject;
        }

        private static DateTime ParseTime(string a_strTime)
        {
            return DateTime.Parse(a_strTime, CultureInfo.InvariantCulture);
        }
    }
}
