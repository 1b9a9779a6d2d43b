// Stand-in for the host program's Valmebex.SLI library, which can't be had here.
using DalleRex.DataBaseLibrary;

namespace Valmebex.SLI
{
    /// <summary>
    /// A site's SLI settings.
    /// </summary>
    public class SLILoggerConfig
    {
        /// <summary>
        /// A new, empty config for a site.
        /// </summary>
        public SLILoggerConfig(PWObject a_objSite)
        {
            SiteID = "";
        }

        /// <summary>
        /// The site's ID, which SyvaVia knows it by.
        /// </summary>
        public string SiteID { get; set; }
    }
}
