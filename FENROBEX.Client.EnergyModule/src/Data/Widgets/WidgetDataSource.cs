/*
 * Holds one widget's settings and fetched data: its type, resolution, compare offset and ID, plus
 * per-feeder parameter value lists for the main range, the compare range and billing-to-date.
 * Subclasses override ClearAllSeries, UpdateData and GetSelectedParameters, whose base versions do
 * nothing or return an empty list. FireChanges tells DataSourceChanged subscribers that the data
 * was replaced. WidgetBillingData adds billing table rows and comparisons.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.TOU;
using TelroLor;
using System;
using System.Collections.Generic;
 
namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class WidgetDataSource
    {
        public WidgetType WidgetType { get; set; }
        public PQZTimeSpan CompareOffset { get; set; }

        public Resolution Resolution { get; set; }
        public ResolutionObject ResolutionObject { get; set; }
        public Guid WidgetID { get; set; }
        /// <summary>
        /// Passing false leaves WidgetID as Guid.Empty until its setter assigns one; true, the
        /// default, gives a fresh Guid.
        /// </summary>
        public WidgetDataSource(bool isNew = true)
        {
            if (isNew)
            {
                WidgetID = Guid.NewGuid();
            }
        }
        /// <summary>
        /// The private setter keeps this dictionary instance for the object's life, so callers
        /// change it in place, while the other maps can be replaced whole.
        /// </summary>
        public Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> FeederParameterMap { get; private set; } = new Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>();
        public Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> CompareToFeederParameterMap { get; set; } = new Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>();
        public List<PQZDateTime> ChartTimeVector { get; set; } = new List<PQZDateTime>();

        public Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> FeederParameterBillingToDateMap { get; set; } = new Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>();
        public Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>> CompareToFeederParameterBillingToDateMap { get; set; } = new Dictionary<Tuple<string, Guid, uint>, List<MeasurementParameterAndValues>>();
        public List<MeasurementParameterAndValues> ParametersAndValuesBillingDate { get; set; } = new List<MeasurementParameterAndValues>();
        public List<PQZDateTime> ChartTimeVectorByBillingDate { get; set; } = new List<PQZDateTime>();

        public event EventHandler DataSourceChanged;
        public Tuple<int, int> place;

        public void FireChanges()
        {
            // The null-conditional call does nothing when no handler is attached; any handlers run
            // synchronously on the calling thread.
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void ClearAllSeries()
        {
        }

        public virtual void UpdateData(List<TOUConfigurationData> billings)
        {
        }
        public virtual List<MeasurementParameterBase> GetSelectedParameters()
        {
            return new List<MeasurementParameterBase>();
        }
    }
    public class WidgetBillingData : WidgetDataSource
    {
        /// <summary>
        /// Keyed by a Guid and string pair, with one row list per key; SelectedBillingIndex is a
        /// plain value with no range check here.
        /// </summary>
        public Dictionary<Tuple<Guid, string>, List<BaseBillingRowData>> TablesDataMap { get; set; } = new Dictionary<Tuple<Guid, string>, List<BaseBillingRowData>>();
        public List<BillingComparisonData> Comparisons { get; set; } = new List<BillingComparisonData>();
        public int SelectedBillingIndex { get; set; }
        /// <summary>
        /// Passes true, so each billing widget gets a new WidgetID.
        /// </summary>
        public WidgetBillingData() : base(true)
        {
        }
    }
}
