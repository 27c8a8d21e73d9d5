/*
 * Declares an internal class that holds only an IContainer field and a constructor that does
 * nothing.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using System.ComponentModel;

namespace FENROBEX.Tasks.ReportTask
{
    internal class MasterReportBase
    {
        /// <summary>
        /// This field is private by default and stays null, because nothing in the class assigns
        /// it.
        /// </summary>
        IContainer components;

        public MasterReportBase()
        {
        }
    }
}
