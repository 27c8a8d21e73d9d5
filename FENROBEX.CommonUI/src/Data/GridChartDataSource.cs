/*
 * Chart data source for grid views that keeps one resolution for all its parameters, a time vector
 * taken from incoming data, and percentile settings. Setting Resolution pushes the value to every
 * component through the base class and each parameter added later gets its own clone of it, while
 * the public SetResolution override does nothing. UpdateData either marks a failed server's
 * parameters with the failure status and empties them, or refreshes the time vector and each known
 * component. Percentile parameters are registered separately through AddPercentileDSItem.
 */
using FENROBEX.CommonUI.Enums;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Data.Measurements;

namespace FENROBEX.CommonUI.Data
{
    public class GridChartDataSource : MeasurementParametersChartDataSource
    {
        /// <summary>
        /// Defaults to true for new instances; the copy constructor then overwrites it with the
        /// source's value.
        /// </summary>
        public bool UseViewResolution { get; set; } = true;

        private SyncInterval _resolution;

        public GridChartDataSource(ChartDisplayType type) : base(type) { }

        /// <summary>
        /// Copies other.Resolution when it is set; a source whose resolution was never assigned
        /// clones with no resolution.
        /// </summary>
        protected GridChartDataSource(GridChartDataSource other) : base(other)
        {
            if (other.TimeVector != null)
            {
                TimeVector = new List<PQZDateTime>(other.TimeVector);
            }

            if (other.Resolution != null)
            {
                // Assigned to the field, not the property, so cloning does not push the resolution
                // to the parameters again.
                _resolution = (SyncInterval)other.Resolution.Clone();
            }
            this.UseViewResolution = other.UseViewResolution;
            _percentile = other.Percentile;
            this.UsePercentile = other.UsePercentile;
        }
        public List<PQZDateTime> TimeVector { get; set; }

        public SyncInterval Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                _resolution = value;
                // This setter and AddDataSourceItem are how a resolution reaches the parameters,
                // since the public SetResolution override is empty.
                SetParametersResolution();
            }
        }

        private double _percentile;
        public double Percentile
        {
            get
            {
                return _percentile;
            }
            set
            {
                _percentile = value;
            }
        }
        public bool UsePercentile { get; set; }
        public override object Clone()
        {
            return new GridChartDataSource(this);
        }

        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            MeasurementParameterDataSource measParamDS = dataSourceItem as MeasurementParameterDataSource;
            if (_resolution != null)
            {
                // Each added parameter gets its own clone of the resolution rather than sharing
                // this source's instance; with no resolution set, the parameter keeps its own
                // interval.
                measParamDS.Parameter.SyncInterval = (SyncInterval)_resolution.Clone();
            }
            base.AddDataSourceItem(measParamDS);
        }

        public override void SetResolution(SyncInterval resolution)
        {
            //no use
        }
        private void SetParametersResolution()
        {
            base.SetResolution(_resolution);
        }


        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<System.Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            foreach (var group in data)
            {
                // A failed group is matched to its server's components, whose parameter series are
                // given the group status and emptied.
                if (group.Status != FENROBEX.Data.Common.PQZStatus.OK)
                {
                    HashSet<System.Guid> serverComponents;
                    if (TryGetServerComponents(group.Key, out serverComponents))
                    {
                        foreach (var component in serverComponents)
                        {
                            ComponentParametersContainer componentContainer;
                            if (TryGetParameterContainer(component, out componentContainer))
                            {
                                foreach (MeasurementParameterDataSource paramSource in componentContainer.GetParameterDataSourceList())
                                {
                                    paramSource.Status = group.Status;
                                    paramSource.Data.Clear();
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (group.Configuration.Count() != 0)
                    {
                        // Timestamps come from the group's first component; each OK group that has
                        // them replaces TimeVector, so the last such group wins.
                        ComponentMeasurementParametersData measParamData = group.Configuration.First().Configuration as ComponentMeasurementParametersData;
                        if ((measParamData != null) && (measParamData.DataTimeStamps != null))
                        {
                            TimeVector = new List<PQZDateTime>(measParamData.DataTimeStamps);
                        }
                    }
                    foreach (var item in group.Configuration)
                    {
                        ComponentParametersContainer componentContainer;
                        // Components not already held by this source are skipped.
                        if (TryGetParameterContainer(item.Key, out componentContainer))
                        {
                            UpdateComponent(componentContainer, item, powerFactorDisplay);
                        }
                    }
                }
            }
        }

        public void AddPercentileDSItem(MeasurementParameterDataSource parameterDataSource)
        {
            if(parameterDataSource == null)
            {
                return;
            }

            ComponentParametersContainer componentParametersContainer;
            if (_componentIDToParametersDataSourceMap.TryGetValue(parameterDataSource.ComponentID, out componentParametersContainer))
            {
                // An existing component keeps its regular parameters and gains the percentile one.
                componentParametersContainer.PercentileParams.Add(parameterDataSource.Parameter, parameterDataSource);
            }
            else
            {
                List<MeasurementParameterDataSource> parameterDSList = new List<MeasurementParameterDataSource>();
                parameterDSList.Add(parameterDataSource);
                // A new component gets a container with an empty regular parameter list, so it
                // holds only the percentile parameter.
                _componentIDToParametersDataSourceMap[parameterDataSource.ComponentID] = new ComponentParametersContainer(parameterDataSource.ServerURL, parameterDataSource.ComponentID, new List<MeasurementParameterDataSource>());
                _componentIDToParametersDataSourceMap[parameterDataSource.ComponentID].PercentileParams.Add(parameterDataSource.Parameter, parameterDataSource);
            }

            //update map
            if (!_serversURLsAndComponentsIDsMap.ContainsKey(parameterDataSource.ServerURL))
            {
                // The component is also recorded under its server URL, creating that server's set
                // on first use, so the server-to-component map stays in step with the component
                // map.
                _serversURLsAndComponentsIDsMap[parameterDataSource.ServerURL] = new HashSet<System.Guid>() { parameterDataSource.ComponentID };
            }
            else
            {
                _serversURLsAndComponentsIDsMap[parameterDataSource.ServerURL].Add(parameterDataSource.ComponentID);
            }
        }
    }
}
