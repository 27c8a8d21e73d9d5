/*
 * Int codes for add-on features such as protocols, exports, reports and file formats, each with a
 * plain, non-localized Description.
 */
using System.ComponentModel;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// Represents all FENROBEXAddon types
    /// </summary>
    public enum FENROBEXAddonType : int
    {
        /// <summary>
        /// No values are assigned, so codes follow declaration order from PQZ at 0 to PQZIP at 15;
        /// inserting a member shifts every later code.
        /// </summary>
        [Description("PQZ")]
        PQZ,
        [Description("IEC61850")]
        IEC61850,
        [Description("Modbus")]
        Modbus,
        [Description("Jalrino")]
        Jalrino,
        [Description("Belnorel")]
        Belnorel,
        [Description("Export Comtrade")]
        ExportComtrade,
        [Description("Export CSV")]
        ExportCSV,
        [Description("Export Excel")]
        ExportExcel,
        [Description("Export PQDIF")]
        ExportPQDIF,
        [Description("Export PQZ")]
        ExportPQZ,
        /// <summary>
        /// The Description reads ReportEN 50160 with a space, unlike the member name.
        /// </summary>
        [Description("ReportEN 50160")]
        ReportEN50160 ,
        [Description("Report NRS")]
        ReportNRS,
        [Description("Report IEEE519 Consumers")]
        ReportIEEE519Consumers,
        [Description("COMTRADE")]
        COMTRADE,
        [Description("PQDIF")]
        PQDIF,
        [Description("PQZIP")]
        PQZIP
    }
}
