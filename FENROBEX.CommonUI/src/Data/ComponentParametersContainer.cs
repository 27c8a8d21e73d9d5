/*
 * Holds the measurement parameter data sources selected for one component on one server, keyed by
 * parameter together with quantity type. Three extra maps sort the same sources by parameter
 * subtype. Adding and removing go through AddParameter and RemoveParameterSeriesDataSource, so the
 * combined map and the typed maps change together; both constructors feed their input through
 * InitData into AddParameter. GetAllParameters expands each stored pair into concrete quantity
 * variants. The two resolution setters rewrite the sync interval on the stored parameters and
 * rebuild every map. Percentile sources live in a separate map that adding and removing do not
 * touch, and Clone copies the container with cloned data sources.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data {
    public class ComponentParametersContainer : ICloneable {
        /// <summary>
        /// Main store, with one entry per parameter and quantity type pair. A parameter stored with
        /// two quantity types has two entries here, while each typed map keeps one entry per
        /// parameter.
        /// </summary>
        Dictionary<MeasurementParamBaseWithQuantity, MeasurementParameterDataSource> _paramsWithQuantitiesToParamsDataSourceMap;

        /// <summary>
        /// Within this class, entries are added only by the copy constructor, as cloned sources;
        /// RemovePercentileSeries empties it.
        /// </summary>
        public Dictionary<MeasurementParameterBase, MeasurementParameterDataSource> PercentileParams { get; private set; } = new Dictionary<MeasurementParameterBase, MeasurementParameterDataSource>();

        /// <summary>
        /// All four maps are created before InitData because AddParameter writes into them. A null
        /// or empty parameters sequence leaves them empty.
        /// </summary>
        public ComponentParametersContainer(string serverURL, Guid compID, IEnumerable<MeasurementParameterDataSource> parameters) {
            ServerURL = serverURL;
            ComponentID = compID;
            ChannelsParams = new Dictionary<ChannelMeasurementParameter, MeasurementParameterDataSource>();
            NetworkFeedersParams = new Dictionary<NetworkFeederMeasurementParameter, MeasurementParameterDataSource>();
            CustomParams = new Dictionary<CustomMeasurementParameter, MeasurementParameterDataSource>();
            _paramsWithQuantitiesToParamsDataSourceMap = new Dictionary<MeasurementParamBaseWithQuantity, MeasurementParameterDataSource>();
            InitData(parameters);
        }

        /// <summary>
        /// Each data source in the other container's main map is cloned and added again through
        /// InitData, so the typed maps are rebuilt from the clones rather than copied.
        /// ComponentHasAtLeastTwoFeeders is not carried over and stays false.
        /// </summary>
        public ComponentParametersContainer(ComponentParametersContainer other) {
            ServerURL = other.ServerURL;
            ComponentID = other.ComponentID;
            ChannelsParams = new Dictionary<ChannelMeasurementParameter, MeasurementParameterDataSource>();
            NetworkFeedersParams = new Dictionary<NetworkFeederMeasurementParameter, MeasurementParameterDataSource>();
            CustomParams = new Dictionary<CustomMeasurementParameter, MeasurementParameterDataSource>();
            _paramsWithQuantitiesToParamsDataSourceMap = new Dictionary<MeasurementParamBaseWithQuantity, MeasurementParameterDataSource>();
            if (other._paramsWithQuantitiesToParamsDataSourceMap != null && other._paramsWithQuantitiesToParamsDataSourceMap.Count != 0) {
                List<MeasurementParameterDataSource> clones = new List<MeasurementParameterDataSource>();
                foreach (var s in other._paramsWithQuantitiesToParamsDataSourceMap.Values) {
                    var clone = (MeasurementParameterDataSource)s.Clone();
                    clones.Add(clone);
                }
                InitData(clones);
            }

            // Each percentile source is keyed by its clone's own Parameter, not by the original
            // key object.
            if (other.PercentileParams != null) {
                PercentileParams = new Dictionary<MeasurementParameterBase, MeasurementParameterDataSource>();
                foreach (var s in other.PercentileParams.Values) {
                    var clone = (MeasurementParameterDataSource)s.Clone();
                    PercentileParams[clone.Parameter] = clone;
                }
            }
        }

        public string ServerURL { get; private set; }
        public Guid ComponentID { get; private set; }
        public Dictionary<ChannelMeasurementParameter, MeasurementParameterDataSource> ChannelsParams { get; private set; }
        public Dictionary<NetworkFeederMeasurementParameter, MeasurementParameterDataSource> NetworkFeedersParams { get; private set; }
        public Dictionary<CustomMeasurementParameter, MeasurementParameterDataSource> CustomParams { get; private set; }
        public bool ComponentHasAtLeastTwoFeeders { get; set; }

        /// <summary>
        /// Files the source in the typed map that matches its parameter's runtime type, overwriting
        /// any earlier source for that parameter, then adds it to the main map. The main map uses
        /// Add, so a second source with the same parameter and quantity type pair throws, after the
        /// typed map has already been overwritten. A parameter of none of the three types goes only
        /// into the main map.
        /// </summary>
        public void AddParameter(MeasurementParameterDataSource seriesParameter) {
            if (seriesParameter.Parameter is ChannelMeasurementParameter) {
                ChannelMeasurementParameter chann = seriesParameter.Parameter as ChannelMeasurementParameter;
                ChannelsParams[chann] = seriesParameter;
            } else if (seriesParameter.Parameter is NetworkFeederMeasurementParameter) {
                NetworkFeederMeasurementParameter feed = seriesParameter.Parameter as NetworkFeederMeasurementParameter;
                NetworkFeedersParams[feed] = seriesParameter;
            } else if (seriesParameter.Parameter is CustomMeasurementParameter) {
                CustomMeasurementParameter cParam = seriesParameter.Parameter as CustomMeasurementParameter;
                CustomParams[cParam] = seriesParameter;
            }
            _paramsWithQuantitiesToParamsDataSourceMap.Add(new MeasurementParamBaseWithQuantity(seriesParameter.Parameter, seriesParameter.Quantity), seriesParameter);
        }

        /// <summary>
        /// Expands each stored pair into parameter clones, each with a concrete QuantityEnum set on
        /// the clone rather than on the stored parameter. For example, a MinMax entry yields QMIN
        /// then QMAX, and a MinMaxAvg entry yields QAVG, QMIN and QMAX, or only QAVG for an angle
        /// group code. Quantity types without a case yield nothing, and a clone that is not a
        /// MeasurementParameterBase is skipped.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> GetAllParameters() {
            List<MeasurementParameterBase> result = new List<MeasurementParameterBase>();

            MeasurementParameterBase param;
            foreach (MeasurementParamBaseWithQuantity paramQuantityPair in _paramsWithQuantitiesToParamsDataSourceMap.Keys) {
                switch (paramQuantityPair.Quantity) {
                    case QuantityType.MinMax:
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QMIN;
                            result.Add(param);
                        }
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QMAX;
                            result.Add(param);
                        }
                        break;

                    case QuantityType.Avg:
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QAVG;
                            result.Add(param);
                        }
                        break;

                    case QuantityType.MinMaxAvg:
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QAVG;
                            result.Add(param);
                        }
                        // Angle groups keep only the average; min and max are added for every
                        // other group.
                        if (!MeasurementParameterFactory.IsAngleGroupCode(param.GroupCode)) {
                            param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                            if (param != null) {
                                param.Quantity = QuantityEnum.QMIN;
                                result.Add(param);
                            }

                            param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                            if (param != null) {
                                param.Quantity = QuantityEnum.QMAX;
                                result.Add(param);
                            }
                        }
                        break;

                    case QuantityType.Sum:
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QSUM;
                            result.Add(param);
                        }
                        break;

                    case QuantityType.Sample:
                        param = paramQuantityPair.Parameter.Clone() as MeasurementParameterBase;
                        if (param != null) {
                            param.Quantity = QuantityEnum.QSAMPLE;
                            result.Add(param);
                        }
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the keys of the three typed maps in the order channels, feeders, custom, one per
        /// parameter whatever its quantity types. Each key set is copied to a list, but the
        /// concatenation runs when enumerated. Other parameter types and percentile parameters are
        /// left out.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> GetAllParamsWithoutQuantity() {
            var res = new List<MeasurementParameterBase>();
            return res.Concat(ChannelsParams.Keys.ToList()).Concat(NetworkFeedersParams.Keys.ToList()).Concat(CustomParams.Keys.ToList());
        }

        public IEnumerable<MeasurementParameterDataSource> GetParameterDataSourceList() {
            return _paramsWithQuantitiesToParamsDataSourceMap.Values.ToList();
        }

        /// <summary>
        /// Finds a source by parameter while ignoring quantity. Before each Equals test, a clone of
        /// the query takes the key parameter's Quantity, so only the other fields decide the match,
        /// and the caller's object is not changed. The first match in the main map's enumeration
        /// order wins. When no key matches, the result is null.
        /// </summary>
        public MeasurementParameterDataSource FindParameter(MeasurementParameterBase prms) {
            var parCopy = prms.Clone() as MeasurementParameterBase;
            foreach (var param in _paramsWithQuantitiesToParamsDataSourceMap.Keys.ToList()) {
                parCopy.Quantity = param.Parameter.Quantity;
                if (param.Parameter.Equals(parCopy)) {
                    return _paramsWithQuantitiesToParamsDataSourceMap[param];
                }
            }
            return null;
        }

        /// <summary>
        /// Gives every stored parameter its own clone of the resolution. All four maps are copied
        /// to lists and cleared before the keys change, then refilled, so each entry is stored
        /// again under a hash code computed after the change.
        /// </summary>
        public void SetResolution(SyncInterval resolution) {
            var measurementparams = _paramsWithQuantitiesToParamsDataSourceMap.ToList();
            var channelParams = ChannelsParams.ToList();
            var networkParams = NetworkFeedersParams.ToList();
            var customParams = CustomParams.ToList();
            _paramsWithQuantitiesToParamsDataSourceMap.Clear();
            ChannelsParams.Clear();
            NetworkFeedersParams.Clear();
            CustomParams.Clear();
            foreach (var param in measurementparams) {
                try {
                    param.Key.Parameter.SyncInterval = (SyncInterval)resolution.Clone();
                } catch (Exception) {
                    param.Key.Parameter.SyncInterval = new SyncInterval(0.000000001);
                }

                _paramsWithQuantitiesToParamsDataSourceMap.Add(param.Key, param.Value);
            }

            foreach (var param in channelParams) {
                ChannelsParams.Add(param.Key, param.Value);
            }

            foreach (var param in networkParams) {
                NetworkFeedersParams.Add(param.Key, param.Value);
            }

            foreach (var param in customParams) {
                CustomParams.Add(param.Key, param.Value);
            }
        }

        /// <summary>
        /// Only the percentile map is emptied; the main and typed maps keep their entries.
        /// </summary>
        public void RemovePercentileSeries() {
            PercentileParams.Clear();
        }

        /// <summary>
        /// Uses the same copy, clear and refill pattern as SetResolution. Only parameters whose
        /// group name equals the name of Group.WAVE are changed, and each gets the given resolution
        /// rather than a clone of it.
        /// </summary>
        public void SetResolutionForWaveformParameters(SyncInterval resolution) {
            var measurementparams = _paramsWithQuantitiesToParamsDataSourceMap.ToList();
            var channelParams = ChannelsParams.ToList();
            var networkParams = NetworkFeedersParams.ToList();
            var customParams = CustomParams.ToList();
            _paramsWithQuantitiesToParamsDataSourceMap.Clear();
            ChannelsParams.Clear();
            NetworkFeedersParams.Clear();
            CustomParams.Clear();
            foreach (var param in measurementparams) {
                if (param.Key.Parameter.GetGroupName() == Group.WAVE.ToString()) {
                    param.Key.Parameter.SyncInterval = resolution;
                }

                _paramsWithQuantitiesToParamsDataSourceMap.Add(param.Key, param.Value);
            }

            foreach (var param in channelParams) {
                ChannelsParams.Add(param.Key, param.Value);
            }

            foreach (var param in networkParams) {
                NetworkFeedersParams.Add(param.Key, param.Value);
            }

            foreach (var param in customParams) {
                CustomParams.Add(param.Key, param.Value);
            }
        }

        /// <summary>
        /// Removes the main entry for the source's parameter and quantity pair, then the typed
        /// entry for its parameter, even if that parameter remains in the main map under another
        /// quantity type. Missing keys are ignored.
        /// </summary>
        public void RemoveParameterSeriesDataSource(MeasurementParameterDataSource parameterDataSource) {
            _paramsWithQuantitiesToParamsDataSourceMap.Remove(new MeasurementParamBaseWithQuantity(parameterDataSource.Parameter, parameterDataSource.Quantity));
            if (parameterDataSource.Parameter is ChannelMeasurementParameter) {
                ChannelMeasurementParameter chann = parameterDataSource.Parameter as ChannelMeasurementParameter;
                ChannelsParams.Remove(chann);
            } else if (parameterDataSource.Parameter is NetworkFeederMeasurementParameter) {
                NetworkFeederMeasurementParameter feed = parameterDataSource.Parameter as NetworkFeederMeasurementParameter;
                NetworkFeedersParams.Remove(feed);
            } else if (parameterDataSource.Parameter is CustomMeasurementParameter) {
                CustomMeasurementParameter cParam = parameterDataSource.Parameter as CustomMeasurementParameter;
                CustomParams.Remove(cParam);
            }
        }

        /// <summary>
        /// Counts parameter and quantity pairs, not distinct parameters, and leaves out percentile
        /// sources.
        /// </summary>
        public int Count() {
            return _paramsWithQuantitiesToParamsDataSourceMap.Count;
        }

        /// <summary>
        /// Adds the sources in input order through AddParameter, so a repeated pair in the input
        /// throws there.
        /// </summary>
        void InitData(IEnumerable<MeasurementParameterDataSource> parameterDataSourceList) {
            if (parameterDataSourceList == null || parameterDataSourceList.Count() == 0) {
                return;
            }

            foreach (var ParamWithQuantities in parameterDataSourceList) {
                AddParameter(ParamWithQuantities);
            }
        }

        public object Clone() {
            return new ComponentParametersContainer(this);
        }
        
    }
}
