using System;
using System.IO;
using System.Linq;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Xunit;

namespace DalleRex.DalriVik.Tests
{
    /// <summary>
    /// The plug-in's jobs, run on the example's sample.xml as the example host runs them.
    /// </summary>
    public class SyvaViaExportTests : IDisposable
    {
        private DataBase m_objDataBase = new DataBase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml"));
        private ExampleHost.ExampleHost m_objHost;
        private SyvaViaExport m_objExport = new SyvaViaExport();
        private IPlugInFileFormat m_objFormat;
        private string m_strOutputPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SyvaViaExportTests()
        {
            m_objHost = new ExampleHost.ExampleHost(m_objDataBase);
            m_objFormat = m_objExport;
            m_objFormat.OutputPath = m_strOutputPath;
        }

        public void Dispose()
        {
            if (Directory.Exists(m_strOutputPath))
            {
                Directory.Delete(m_strOutputPath, true);
            }
        }

        [Fact]
        public void FormatNamesComeFromTheResources()
        {
            Assert.Equal("SyvaVia", m_objFormat.DisplayName);
            Assert.Equal("SyvaVia files (*.sli, *.sla)", m_objFormat.FileTypeDescription);
        }

        [Fact]
        public void ExportingASiteWritesItsReadingsAndAlarms()
        {
            // "General alarm", with no channel number, comes first and writes no file; the export
            // goes on, and its later event leaves the loggers' start time alone. "Pump starts D1a"
            // holds Count readings: no file, not counted.
            Assert.Equal(2, m_objFormat.ExportObject(Find("North"), m_objHost));
            Assert.Equal(new[] { "PR4711-AI0003", "PR4711-AI0006" }, Directory.GetFiles(Path.Combine(m_strOutputPath, "SLI")).Select(f => Path.GetFileName(f).Substring(0, 13)).OrderBy(f => f));
            Assert.Equal(new[]
            {
                Text("Title:Wet well level"), Text("Signal Status:FileActionTransfer"), Text("Site Name:North"), Text("Device Type:PR"),
                Text("Device Number:4711"), Text("Power Window:22:00-06:30"), Text("Point Number:0003"),
                Text("Point Description:Wet well level"), Text("Point Type:AI"),
                @"""TIME"",""Start Time:01/03/26,00:00:00"",""TEXT"",""Interval Type:Mins"",""INT"",""Interval:15""",
                "1.25", "1.5", "No Value", "1.75", "2",
            }, Lines("SLI", "*AI0003*"));
            // A 1-day interval is written as 24 Hour.
            Assert.Contains(@"""TIME"",""Start Time:01/03/26,00:00:00"",""TEXT"",""Interval Type:Hour"",""INT"",""Interval:24""", Lines("SLI", "*AI0006*"));
            // Each block carries its own event's time; a threshold state sets Alarm or Cleared, any
            // other event is an Alarm; HighHighAlarm gives P1.
            Assert.Equal(new[]
            {
                Text("Alarm Status:Alarm"), Text("Device Type:PR"), Text("Device Number:4711"), Text("Point Type:DI"), Text("Point Number:0001"),
                Text("Description:Pump fault"), Text("Alarm Time:01/03/26,00:20:00"), Text("Priority:P1"),
                Text("Alarm Status:Cleared"), Text("Device Type:PR"), Text("Device Number:4711"), Text("Point Type:DI"), Text("Point Number:0001"),
                Text("Description:Pump fault"), Text("Alarm Time:01/03/26,00:40:00"), Text("Priority:P3"),
                Text("Alarm Status:Alarm"), Text("Device Type:PR"), Text("Device Number:4711"), Text("Point Type:DI"), Text("Point Number:0001"),
                Text("Description:Power fail"), Text("Alarm Time:01/03/26,00:50:00"), Text("Priority:P3"),
            }, Lines("SLA", "PR4711-DI0001-*"));

            // "South" has no SiteID: its Ptlt is skipped, with one message in the user log.
            Assert.Equal(0, m_objFormat.ExportObject(Find("South"), m_objHost));
            Assert.Equal(new[] { "South/Pump station 2: SyvaVia export error. Site ID missing." }, m_objHost.UserLog);
        }

        [Fact]
        public void ExportAllFromTheRootAsksNoStandbyTimes()
        {
            m_objFormat.ExportAll(m_objDataBase.Root, m_objHost);
            Assert.Contains(Text("Power Window:NONE"), Lines("SLI", "*AI0003*"));
        }

        [Fact]
        public void EventsHandedInWriteOneSlaBlockPerEntry()
        {
            m_objFormat.ExportObject(m_objDataBase.GetEventData(Find("Pump alarm D1a")), null);
            string[] astrLines = Lines("SLA", "*");
            Assert.Equal(3 * 8, astrLines.Length);
            Assert.Equal(new[] { Text("Alarm Time:01/03/26,00:20:00"), Text("Alarm Time:01/03/26,00:40:00"), Text("Alarm Time:01/03/26,00:50:00") }, astrLines.Where(l => l.Contains("Alarm Time")));
        }

        [Fact]
        public void LoggedDataHandedInTakesTheDeviceNumberFromOnGetSiteID()
        {
            m_objExport.OnGetSiteID += m_objHost.GetSiteID;
            m_objFormat.ExportObject(null, m_objDataBase.GetLoggedData(Find("Level A1")), null);
            Assert.Contains(Text("Device Number:4711"), Lines("SLI", "PR4711-AI0003-*"));

            // An ExportInfo without a database, with an object that has a site, still writes.
            var objLoggingFunction = m_objDataBase.GetLoggedData(Find("Rain A2"));
            var objExportInfo = new ExportInfo { StartTime = objLoggingFunction.DataStart, FinishTime = objLoggingFunction.DataFinish };
            Assert.True(new SLIFile(FileAction.FileActionTransfer, System.Text.Encoding.UTF8).WriteFile(m_objFormat, objLoggingFunction, objExportInfo, Find("Rain A2")));
        }

        [Fact]
        public void ListeSignalIsWrittenAsReplaceWithHeadersOnly()
        {
            m_objFormat.FileActionProperty = FileAction.FileActionListeSignal;
            Assert.Equal(1, m_objFormat.ExportObject(Find("Level A1"), m_objHost));
            string[] astrLines = Lines("SLI", "*");
            Assert.Equal(9, astrLines.Length);
            Assert.Equal(Text("Signal Status:FileActionReplace"), astrLines[1]);
        }

        private PWObject Find(string a_strName)
        {
            return ExampleHost.ExampleHost.Find(m_objDataBase.Root, a_strName);
        }

        /// <summary>
        /// The lines of the files in OutputPath\a_strFolder that fit the pattern, in name order.
        /// </summary>
        private string[] Lines(string a_strFolder, string a_strPattern)
        {
            return Directory.GetFiles(Path.Combine(m_strOutputPath, a_strFolder), a_strPattern).OrderBy(f => f).SelectMany(File.ReadAllLines).ToArray();
        }

        private static string Text(string a_strLine)
        {
            return "\"TEXT\",\"" + a_strLine + "\"";
        }
    }
}
