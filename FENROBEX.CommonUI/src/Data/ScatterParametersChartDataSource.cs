/*
 * Holds the X/Y series shown on a scatter chart and keeps the inherited map from server URL to
 * component IDs in step with them. Adding an item registers each axis's component under its server
 * and makes sure both axes have a SeriesData. Removing an item drops a component ID only when no
 * remaining item uses it on either axis. Resolution changes are written into every axis parameter.
 * UpdateData either spreads a failing server's status over the items or hands that server's
 * configuration to InvestigationUtils.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Items;

namespace FENROBEX.CommonUI.Data
{
    public class ScatterParametersChartDataSource : ChartDataSourceBase
    {
        /// <summary>
        /// The list is exposed directly through XYDataSourceList. The copy constructor fills a
        /// fresh list with cloned items, so the copy holds none of the source's pair instances.
        /// </summary>
        private List<MeasurementParametersXYDataSource> _xyDataSourceList;
        private MeasurementParameterDataSource _filterDataSourceList;

        public ScatterParametersChartDataSource(ChartDisplayType chartType)
           : base(chartType)
        {
            this._xyDataSourceList = new List<MeasurementParametersXYDataSource>();
            this._filterDataSourceList = null;
        }

        protected ScatterParametersChartDataSource(ScatterParametersChartDataSource other)
            : base(other)
        {
            this._xyDataSourceList = new List<MeasurementParametersXYDataSource>();
            foreach (var item in other._xyDataSourceList)
            {
                var clone = (MeasurementParametersXYDataSource)item.Clone();
                this._xyDataSourceList.Add(clone);
            }

            // FilterDataSourceList, FilterParamSource and the regression parameters are not set
            // here and start at their defaults in the copy.
            try
            {
                this.IsRegressionLineVisible = other.IsRegressionLineVisible;
            }
            catch { }
        }

        public MeasurementParameterDataSource FilterDataSourceList
        {
            get { return _filterDataSourceList; }
            set { _filterDataSourceList = value; }
        }

        public List<MeasurementParametersXYDataSource> XYDataSourceList 
        {
            get { return this._xyDataSourceList; }
        }

        public FilterParameterDataSource FilterParamSource { get; set; }

        /// <summary>
        /// A null list also counts as empty, though both constructors create one.
        /// </summary>
        public override bool IsEmpty()
        {
            return (this._xyDataSourceList == null || this._xyDataSourceList.Count == 0);
        }

        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            // Items of any other type are ignored without error.
            var item = dataSourceItem as MeasurementParametersXYDataSource;
            if (item == null)
                return;

            // The HashSet makes a repeated component a no-op. When X and Y share a server URL,
            // both IDs land in the same set, for example one URL mapped to {idX, idY}.
            if (!this._serversURLsAndComponentsIDsMap.ContainsKey(item.XDataSource.ServerURL))
            {
                this._serversURLsAndComponentsIDsMap[item.XDataSource.ServerURL] = new HashSet<Guid>() { item.XDataSource.ComponentID };
            }
            else
            {
                this._serversURLsAndComponentsIDsMap[item.XDataSource.ServerURL].Add(item.XDataSource.ComponentID);
            }

            if (!this._serversURLsAndComponentsIDsMap.ContainsKey(item.YDataSource.ServerURL))
            {
                this._serversURLsAndComponentsIDsMap[item.YDataSource.ServerURL] = new HashSet<Guid>() { item.YDataSource.ComponentID };
            }
            else
            {
                this._serversURLsAndComponentsIDsMap[item.YDataSource.ServerURL].Add(item.YDataSource.ComponentID);
            }

            // SetParameterData runs on every added item, so once added, both axis sources carry
            // non-null Data.
            this._xyDataSourceList.Add(item);
            this.SetParameterData(item);
        }

        public override void RemoveDataSourceItem(IDataSourceBase dataSourceItem)
        {
            var item = dataSourceItem as MeasurementParametersXYDataSource;
            if (item == null)
                return;

            // List.Remove matches through the pair's overridden Equals. The component cleanup
            // below runs even if nothing was removed.
            this._xyDataSourceList.Remove(item);
            this.RemoveComponentFromListIfNeeded(item.XDataSource);
            this.RemoveComponentFromListIfNeeded(item.YDataSource);
        }

        private void RemoveComponentFromListIfNeeded(MeasurementParameterDataSource paramDS)
        {
            bool isInList = false;

            foreach (var item in this._xyDataSourceList)
            {
                // Matches by ComponentID alone, on either axis, regardless of which server URL the
                // remaining item uses.
                if (item.XDataSource.ComponentID == paramDS.ComponentID || item.YDataSource.ComponentID == paramDS.ComponentID)
                {
                    isInList = true;
                    break;
                }
            }

            if (!isInList)
            {
                HashSet<Guid> componentIDList;
                if (this._serversURLsAndComponentsIDsMap.TryGetValue(paramDS.ServerURL, out componentIDList))
                {
                    componentIDList.Remove(paramDS.ComponentID);
                    // An emptied set is dropped, so the map keeps no server entry without
                    // components.
                    if (componentIDList.Count == 0)
                    {
                        this._serversURLsAndComponentsIDsMap.Remove(paramDS.ServerURL);
                    }
                }
            }
        }

        public override object Clone()
        {
            return new ScatterParametersChartDataSource(this);
        }

        public override void SetResolution(SyncInterval resolution)
        {
            // C1200ms is replaced by IS3SEC for the parameters, and any other interval is cloned.
            // For example, choosing C1200ms leaves every X and Y parameter at IS3SEC.
            var resolutionForNewData = resolution.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.C1200ms ? 
                new SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.IS3SEC) : (SyncInterval)resolution.Clone();

            foreach (var item in this._xyDataSourceList)
            {
                // Each axis parameter gets its own Clone() result instead of sharing one instance
                // with the others.
                item.XDataSource.Parameter.SyncInterval = (SyncInterval)resolutionForNewData.Clone();
                item.YDataSource.Parameter.SyncInterval = (SyncInterval)resolutionForNewData.Clone();
            }
        }

        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            foreach (var dataAepServer in data)
            {
                // For a server that is not OK, every pair's status is set, which raises each
                // pair's visual-state event. An axis source is updated only if its ServerURL
                // equals this server's key. A later failing server in data overwrites the pair
                // status set by an earlier one.
                if (dataAepServer.Status != PQZStatus.OK)
                {
                    foreach (var item in this.XYDataSourceList)
                    {
                        item.Status = dataAepServer.Status;

                        if (dataAepServer.Key == item.XDataSource.ServerURL)
                        {
                            item.XDataSource.Status = dataAepServer.Status;
                        }
                        if (dataAepServer.Key == item.YDataSource.ServerURL)
                        {
                            item.YDataSource.Status = dataAepServer.Status;
                        }
                    }

                    // A failed server's configuration is never passed to InvestigationUtils.
                    continue;
                }


                InvestigationUtils.UpdateScetterParameterDataSource(dataAepServer.Configuration, this);

            }
        }


        public double regressionLineMParameter { get; set; }
        public double regressionLineBParameter { get; set; }
        public double regressionLineRParameter { get; set; }

        public bool IsRegressionLineVisible { get; set; }
        /// <summary>
        /// Only fills in missing Data; existing series data on either axis is kept.
        /// </summary>
        private void SetParameterData(MeasurementParametersXYDataSource xyDataSource)
        {
            if (xyDataSource.XDataSource.Data == null)
            {
                xyDataSource.XDataSource.Data = new SeriesData();
            }

            if (xyDataSource.YDataSource.Data == null)
            {
                xyDataSource.YDataSource.Data = new SeriesData();
            }
        }
    }
}
