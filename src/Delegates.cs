namespace DalleRex.DalriVik
{
    using DalleRex.CommonData;

    /// <summary>
    /// A handler for the SuperUserFilter.DecodeHandler object.
    /// </summary>
    /// <param name="siteID">The siteID variable identifying the site this message is for.</param>
    /// <param name="lf">A handle to the central logging function.</param>
    public delegate void GetSiteID(ref string siteID, LoggingFunction lf);
}
