using System.Collections.Generic;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer.OldObjects
{
    /// <summary>
    /// Job settings as the 3.2 job data blobs hold them. UpgradeJobData fills the properties by
    /// name from the blob's keys, so each name matches its key.
    /// </summary>
    public class JobParametersBase
    {
        public TimeFrameDefinition TimeFrameDetails { get; set; }
        public List<string> Components { get; set; }
        public List<int> Templates { get; set; }
        public string Prefix { get; set; }
        public string DataRootDirectory { get; set; }
        public string DataContext { get; set; }
    }
}
