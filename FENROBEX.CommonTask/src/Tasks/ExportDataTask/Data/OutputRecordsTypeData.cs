using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Data.Tasks.ExportDataTask.Data
{
    /// <summary>
    /// Base for the export record settings. Every shown subclass constructor sets
    /// TypeOfExportDataRecords except the two-part one, which leaves the default.
    /// </summary>
    public abstract class OutputRecordsTypeData
    {
        #region Property

        /// <summary>
        /// Defaults to PeriodicAndEvents, the enum's zero value, if a subclass never assigns it.
        /// </summary>
        public ExportDataRecordsType TypeOfExportDataRecords { get; set; }

        #endregion Property

        #region Abstract

        /// <summary>
        /// get all parameters of every high resolutions and waveform parameters
        /// </summary>
        public abstract HashSet<MeasurementParameterBase> GetAllParameters();

        #endregion Abstract
    }
}
