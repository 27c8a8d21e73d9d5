/*
 * Keeps, for one root parameter, a dictionary from each involved parameter to its ParamMapping. It
 * also keeps the set of parameters flagged final, the partial aggregations per parameter, and a
 * SyncHistoricalDataCollection sized from a final point count. The root's mapping is stored both
 * in the dictionary and in its own field. Parameters are added with AddNewParamToMapping and then
 * linked with UpdateParameterToBuildInParameterMapping. The update methods throw when the
 * parameter is not yet in the tree, so adding must come first. A tree can be copied to another
 * harmonic number, and two trees with the same root can be merged into one, sync history included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Synchronize;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class ParamMappingTree
    {
        /// <summary>
        /// Keyed by MeasurementParameterBase, so lookups rely on that type's Equals and
        /// GetHashCode; the root is one of the keys.
        /// </summary>
        private Dictionary<MeasurementParameterBase, ParamMapping> _mappingTree;
        private ParamMapping _rootParameterMapping;
        private Dictionary<MeasurementParameterBase, PartialAggregation> _partialAggregationCollection;
        /// <summary>
        /// The add and update methods keep this set in step with each mapping's IsFinalParameter.
        /// </summary>
        private HashSet<MeasurementParameterBase> _finalParameters;
        private SyncHistoricalDataCollection _syncHistoricalData;

        public ParamMappingTree(MeasurementParameterBase rootParmater, bool isRootParamFinalParam, int numOfFinalPointsInData)
        {
            _mappingTree = new Dictionary<MeasurementParameterBase, ParamMapping>();
            _finalParameters = new HashSet<MeasurementParameterBase>();
            _partialAggregationCollection = new Dictionary<MeasurementParameterBase, PartialAggregation>();
            _rootParameterMapping = new ParamMapping(rootParmater, isRootParamFinalParam);
            _mappingTree.Add(rootParmater, _rootParameterMapping);
            if (isRootParamFinalParam)
            {
                _finalParameters.Add(rootParmater);
            }
            _syncHistoricalData = new SyncHistoricalDataCollection(numOfFinalPointsInData);
        }

        /// <summary>
        /// Seeds the root mapping from component parts, appending each component's values and times
        /// in list order. Two components with 3 samples each give the root 6 values, 6 start times
        /// and 6 end times. Each component object itself, not a copy, is stored in the root's
        /// component list.
        /// </summary>
        public ParamMappingTree(MeasurementParameterBase rootParmater,
            List<ParameterDataAndTime> rootParametersComponents, bool isRootParamFinalParam, int numOfFinalPointsInData)
        {
            _mappingTree = new Dictionary<MeasurementParameterBase, ParamMapping>();
            _finalParameters = new HashSet<MeasurementParameterBase>();
            _partialAggregationCollection = new Dictionary<MeasurementParameterBase, PartialAggregation>();
            _rootParameterMapping = new ParamMapping(rootParmater, isRootParamFinalParam);
            foreach (ParameterDataAndTime parametersComponent in rootParametersComponents)
            {
                _rootParameterMapping.AddNewDataAndTime(parametersComponent.Data, parametersComponent.StartTime, parametersComponent.EndTime);
                _rootParameterMapping.ParameterComponentsDataAndTime.Add(parametersComponent);
            }
            _mappingTree.Add(rootParmater, _rootParameterMapping);
            if (isRootParamFinalParam)
            {
                _finalParameters.Add(rootParmater);
            }
            _syncHistoricalData = new SyncHistoricalDataCollection(numOfFinalPointsInData);
        }

        public Dictionary<MeasurementParameterBase, ParamMapping> MappingTree
        {
            get
            {
                return _mappingTree;
            }
        }

        /// <summary>
        /// A new list on each call, so changing it does not change the tree.
        /// </summary>
        public List<MeasurementParameterBase> ParametersList
        {
            get
            {
                return _mappingTree.Keys.ToList();
            }
        }

        public Dictionary<MeasurementParameterBase, PartialAggregation> PartialAggregationCollection
        {
            get
            {
                return _partialAggregationCollection;
            }
        }

        public ParamMapping RootMapping
        {
            get
            {
                return _rootParameterMapping;
            }
        }

        public HashSet<MeasurementParameterBase> FinalParameters
        {
            get
            {
                return _finalParameters;
            }
        }

        public SyncHistoricalDataCollection SyncHistoricalData
        {
            get
            {
                return _syncHistoricalData;
            }
        }

        /// <summary>
        /// Replaces any existing mapping for the same key with a new empty one, dropping its data
        /// and build targets.
        /// </summary>
        public ParamMapping AddNewParamToMapping(MeasurementParameterBase newParam, bool isFinalParam)
        {
            ParamMapping newParamMapping = new ParamMapping(newParam, isFinalParam);
            _mappingTree[newParam] = newParamMapping;
            if (isFinalParam)
            {
                _finalParameters.Add(newParam);
            }

            return newParamMapping;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the parameter already has a partial
        /// aggregation.
        /// </summary>
        public void AddPartialAggregation(MeasurementParameterBase parameterName)
        {
            _partialAggregationCollection.Add(parameterName, new PartialAggregation(parameterName));
        }

        public void UpdateParameterToBuildInParameterMapping(MeasurementParameterBase parameterName, MeasurementParameterBase parameterToBuild)
        {
            ParamMapping paramMapping = GetParameterMapping(parameterName);

            if(paramMapping == null)
            {
                throw new Exception("parameter mapping not exists");
            }

            paramMapping.ParametersToBuildCollection.AddParameterToBuild(parameterToBuild);
        }

        /// <summary>
        /// Appends to the mapping's live lists; the three lists need equal length so that index i
        /// keeps describing one sample.
        /// </summary>
        public void UpdateDataAndTimeInParamMapping(MeasurementParameterBase parameterName, List<FENROBEX.Data.Common.Values.BaseDataValue<double>> data
            ,  List<long> startTime,  List<long> endTime)
        {
            ParamMapping paramMapping = GetParameterMapping(parameterName);

            if (paramMapping == null)
            {
                throw new Exception("parameter mapping not exists");
            }

            paramMapping.Data.AddRange(data);
            paramMapping.StartTimeList.AddRange(startTime);
            paramMapping.EndTimeList.AddRange(endTime);
        }

        /// <summary>
        /// Sets the flag on the mapping and adds the parameter to the final set, keeping the two in
        /// step.
        /// </summary>
        public void UpdateFinalParam(MeasurementParameterBase parameterName)
        {
            ParamMapping paramMapping = GetParameterMapping(parameterName);

            if (paramMapping == null)
            {
                throw new Exception("parameter mapping not exists");
            }

            paramMapping.IsFinalParameter = true;
            _finalParameters.Add(parameterName);
        }

        /// <summary>
        /// Returns null when the parameter is not in the tree; the update methods turn that into an
        /// exception.
        /// </summary>
        public ParamMapping GetParameterMapping(MeasurementParameterBase parameterName)
        {
            ParamMapping paramMapping = null;
            _mappingTree.TryGetValue(parameterName, out paramMapping);
            return paramMapping;
        }

        /// <summary>
        /// The out set is the live set inside the mapping, so adding to it changes the tree;
        /// returns false with null when nothing is built at that sync interval.
        /// </summary>
        public bool GetParametersToBuildFromParamMapping(MeasurementParameterBase parameterName, SyncInterval sync, out HashSet<MeasurementParameterBase> parmatersToBuild)
        {
            ParamMapping paramMapping = GetParameterMapping(parameterName);
            if (paramMapping == null)
            {
                throw new Exception("parameter mapping not exists");
            }

            return paramMapping.ParametersToBuildCollection.GetParametersToBuildFromThisParmater(sync, out parmatersToBuild);
        }

        public PartialAggregation GetPartialAggregation(MeasurementParameterBase parameterName)
        {
            _partialAggregationCollection.TryGetValue(parameterName, out PartialAggregation partialAggregation);
            return partialAggregation;
        }

        /// <summary>
        /// Expects the parameter to be in the tree; the found mapping comes back through the out
        /// argument alongside its final flag.
        /// </summary>
        public bool GetMappingFinalParam(MeasurementParameterBase parameterName, out ParamMapping mapping)
        {
            _mappingTree.TryGetValue(parameterName, out mapping);
            return mapping.IsFinalParameter;
        }

        /// <summary>
        /// Builds a tree of the same shape for the harmonic number of newRootParam. Every key and
        /// every build target is cloned with that harmonic, final flags carry over, and each
        /// partial aggregation is created anew rather than copied. Values and times are not copied,
        /// so every mapping in the new tree starts empty. For example, keys at harmonic 3 cloned
        /// with a root at harmonic 5 all become harmonic 5 keys.
        /// </summary>
        public ParamMappingTree CloneTreeWithDiffrentHarmonic(MeasurementParameterBase newRootParam)
        {
            int newHarmonic = newRootParam.HarmonicNum.Value;
            ParamMappingTree newTree = new ParamMappingTree(newRootParam, _rootParameterMapping.IsFinalParameter, _syncHistoricalData.NumOfPointsInData);
            foreach (KeyValuePair<MeasurementParameterBase, ParamMapping> pair in _mappingTree)
            {
                MeasurementParameterBase newKey = pair.Key.Clone() as MeasurementParameterBase;
                newKey.HarmonicNum = newHarmonic;

                ParamMapping newParamMapping;
                // The key matching the new root reuses the root mapping built by the constructor
                // instead of adding a second entry for it.
                if (!newTree.RootMapping.Parameter.Equals(newKey))
                {
                    newParamMapping = newTree.AddNewParamToMapping(newKey, pair.Value.IsFinalParameter);
                }
                else
                {
                    newParamMapping = newTree.RootMapping;
                }
                foreach (SyncInterval sync in pair.Value.ParametersToBuildCollection.GetListOfSupportedSync())
                {
                    // The sync comes from the collection's own keys, so this lookup always finds a
                    // set.
                    pair.Value.ParametersToBuildCollection.GetParametersToBuildFromThisParmater(sync, out HashSet<MeasurementParameterBase> parmatersToBuild);
                    foreach (MeasurementParameterBase param in parmatersToBuild)
                    {
                        MeasurementParameterBase clonedParam = param.Clone() as MeasurementParameterBase;
                        clonedParam.HarmonicNum = newHarmonic;
                        newParamMapping.ParametersToBuildCollection.AddParameterToBuild(clonedParam);
                    }
                }

                if (_partialAggregationCollection.TryGetValue(pair.Key, out PartialAggregation partialAggregation))
                {
                    newTree.AddPartialAggregation(newKey);
                }
            }

            return newTree;
        }

        /// <summary>
        /// Merges another tree with the same root into this one. Keys missing here get a deep copy
        /// of the other tree's mapping, so later changes to either tree stay apart; keys present
        /// here merge through unionParamMapping. Final parameters are unioned. Partial aggregations
        /// are taken only for keys missing here, as the same objects, so both trees then share
        /// them.
        /// </summary>
        public void UnionTreesWithSameRoot(ParamMappingTree newTree, bool isAvgRMSAllowed)
        {
            foreach(KeyValuePair<MeasurementParameterBase, ParamMapping> pair in newTree.MappingTree)
            {
                if(!_mappingTree.TryGetValue(pair.Key, out ParamMapping paramMapping))
                {
                    ParamMapping newParamMapping = new ParamMapping(pair.Value);
                    _mappingTree[pair.Key] = newParamMapping;
                }
                else
                {
                    paramMapping.unionParamMapping(pair.Value);
                }
            }

            foreach(MeasurementParameterBase parameter in newTree.FinalParameters)
            {
                _finalParameters.Add(parameter);
            }

            foreach (KeyValuePair<MeasurementParameterBase, PartialAggregation> pair in newTree.PartialAggregationCollection)
            {
                if (!_partialAggregationCollection.ContainsKey(pair.Key))
                {
                    _partialAggregationCollection[pair.Key] = pair.Value;
                }
            }

            // The sync history merge runs last and gets this tree's root parameter and the other
            // tree's final parameters.
            _syncHistoricalData.Union(newTree._syncHistoricalData, this._rootParameterMapping.Parameter, newTree.FinalParameters, isAvgRMSAllowed);
        }
    }
}
