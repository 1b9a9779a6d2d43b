using System;
using System.Collections.Generic;
using System.IO;
using DalleRex.DalriVik;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.ExampleHost
{
    /// <summary>
    /// The example host program: opens the stand-in database, creates the plug-in as the host
    /// does and runs one of its exports.
    /// </summary>
    public static class Program
    {
        private const string USAGE = "usage: ExampleHost.exe <database.xml> <output folder> export <name> | all | events <alarm name> | data <logger name> [--action Transfer|Replace|Merge|ListeSignal]";

        public static int Main(string[] a_astrArgs)
        {
            List<string> lstArgs = new List<string>(a_astrArgs);
            int iAction = lstArgs.IndexOf("--action");
            string strAction = iAction >= 0 && iAction + 1 < lstArgs.Count ? lstArgs[iAction + 1] : null;
            if (strAction != null)
            {
                // Takes out both the flag and its value, so lstArgs[0] to lstArgs[3] line up
                // wherever --action stood.
                lstArgs.RemoveRange(iAction, 2);
            }
            FileAction enAction = FileAction.FileActionTransfer;
            // The value gets the enum's prefix, so "Merge" parses to FileActionMerge; an unknown
            // value, or fewer than three positional arguments, prints the usage.
            if (lstArgs.Count < 3 || (strAction != null && !Enum.TryParse("FileAction" + strAction, out enAction)))
            {
                return Usage();
            }

            DataBase objDataBase = new DataBase(lstArgs[0]);
            ExampleHost objHost = new ExampleHost(objDataBase);
            SyvaViaExport objExport = new SyvaViaExport();
            IPlugInFileFormat objFormat = objExport;
            // The plug-in joins its paths with backslashes; Mono maps them only in a full path.
            objFormat.OutputPath = Path.GetFullPath(lstArgs[1]);
            // Without --action the plug-in keeps its own FileActionProperty.
            if (strAction != null)
            {
                objFormat.FileActionProperty = enAction;
            }
            Console.WriteLine("{0}: {1}, {2} ({3})", objFormat.FormatID, objFormat.DisplayName, objFormat.FileTypeDescription, string.Join(" ", objFormat.FileExtensions));

            // A name that isn't found gives null, which fails every when guard below and falls
            // through to the usage.
            PWObject objPWObject = lstArgs.Count > 3 ? ExampleHost.Find(objDataBase.Root, lstArgs[3]) : null;
            switch (lstArgs[2])
            {
                case "export" when objPWObject != null:
                    // Prints the count the plug-in returns, such as 2 for a site with two exported
                    // loggers.
                    Console.WriteLine("Exported: {0}", objFormat.ExportObject(objPWObject, objHost));
                    break;
                case "all":
                    objFormat.ExportAll(objDataBase.Root, objHost);
                    break;
                case "events" when objPWObject != null && objPWObject.DataObjectType == ObjectType.Alam:
                    objFormat.ExportObject(objDataBase.GetEventData(objPWObject), null);
                    break;
                case "data" when objPWObject != null && objPWObject.DataObjectType == ObjectType.Logger:
                    // Attached before the export, because this route is handed no host and gets
                    // the SiteID only through this event.
                    objExport.OnGetSiteID += objHost.GetSiteID;
                    objFormat.ExportObject(null, objDataBase.GetLoggedData(objPWObject), null);
                    break;
                default:
                    return Usage();
            }
            Console.WriteLine("Files written to {0}", objFormat.OutputPath);
            return 0;
        }

        private static int Usage()
        {
            Console.WriteLine(USAGE);
            return 1;
        }
    }
}
