using System;

namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        /// <summary>
        /// This must be kept equal to the AddIn attribute version on ExportExcelTaskFactory.
        /// </summary>
        public string Version => "1.0.0.72"; // Provides the version of your AddIn
    }
}
