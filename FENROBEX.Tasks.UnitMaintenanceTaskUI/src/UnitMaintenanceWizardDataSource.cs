/*
 * Holds the unit maintenance wizard's state as an export wizard data source: which configuration,
 * upgrade, certificate and CA items are chosen, their source paths and loaded bytes, plus the unit
 * type and certificate password.
 */
using System;


using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;

using FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels.Pages;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI
{
    public class UnitMaintenanceWizardDataSource : ExportDataWizardDataSource
    {
        /// <summary>
        /// Flags, paths and byte arrays form parallel groups; nothing here keeps them consistent,
        /// so callers must set them together.
        /// </summary>
        public bool IsConfigurationUnit { get; set; }
        public bool IsUpgradeUnit { get; set; }
        public bool IsCertificateFile { get; set; }
        public bool IsCertificatePassword { get; set; }
        public bool IsCAFile { get; set; }
        public String ConfigurationSourceFilePath { get; set; }
        public String UpgradeSourceFilePath { get; set; }
        public String CertificateSourceFilePath { get; set; }
        public String CertificatePassword { get; set; }
        public String UnitType { get; set; }
        public String CASourceFilePath { get; set; }
        public byte[] UpgradeData { get; set; }
        public byte[] ConfigurationData { get; set; }
        public byte[] CertificateData { get; set; }
        public byte[] CAData { get; set; }

        /// <summary>
        /// Only passes false to the base, so all flags start false and all strings and arrays null.
        /// </summary>
        public UnitMaintenanceWizardDataSource() : base(false) { }
    }
}
