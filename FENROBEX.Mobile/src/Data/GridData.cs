/*
 * Holds process-wide static lookups keyed by Guid, mapping each key to a table layout, its
 * measurement parameters as a set and a list, and its grid rows. A second, parallel group of four
 * dictionaries ends in "2". Because everything is static, entries live until removed, and any code
 * may replace a whole dictionary through the public setters.
 */
using System.Collections.Generic;
using Android.Widget;
using FENROBEX.Data.Measurements;
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data {

    public class GridData {
        public static Dictionary<System.Guid, TableLayout> DataGrid { get; set; } = new Dictionary<System.Guid, TableLayout>();
        public static Dictionary<System.Guid, HashSet<MeasurementParameterBase>> MsrPrmSet { get; set; } = new Dictionary<System.Guid, HashSet<MeasurementParameterBase>>();
        public static Dictionary<System.Guid, List<MeasurementParameterBase>> MsrPrmList { get; set; } = new Dictionary<System.Guid, List<MeasurementParameterBase>>();
        public static Dictionary<System.Guid, List<TableBaseGridRow>> GridRowList { get; set; } = new Dictionary<System.Guid, List<TableBaseGridRow>>();

        public static Dictionary<System.Guid, TableLayout> DataGrid2 { get; set; } = new Dictionary<System.Guid, TableLayout>();
        public static Dictionary<System.Guid, HashSet<MeasurementParameterBase>> MsrPrmSet2 { get; set; } = new Dictionary<System.Guid, HashSet<MeasurementParameterBase>>();
        public static Dictionary<System.Guid, List<MeasurementParameterBase>> MsrPrmList2 { get; set; } = new Dictionary<System.Guid, List<MeasurementParameterBase>>();
        public static Dictionary<System.Guid, List<TableBaseGridRow>> GridRowList2 { get; set; } = new Dictionary<System.Guid, List<TableBaseGridRow>>();
    }
}
