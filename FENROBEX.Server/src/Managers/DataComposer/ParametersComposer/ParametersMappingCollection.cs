/*
 * Stores one ParamMappingTree per Root and forwards the init-stage and update calls to the tree of
 * the given root. Most methods index the dictionary directly, so the root must already have a tree
 * or a KeyNotFoundException is thrown. IsFinalParameter instead answers false for an unknown root.
 * Trees can also be found by the root's original parameter through a linear scan over the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class ParametersMappingCollection
    {
        private Dictionary<Root, ParamMappingTree> _mapping;

        public ParametersMappingCollection()
        {
            _mapping = new Dictionary<Root, ParamMappingTree>();
        }

        public Dictionary<Root, ParamMappingTree> Mapping
        {
            get
            {
                return _mapping;
            }
        }

        /// <summary>
        /// Overwrites any tree already stored for the same root.
        /// </summary>
        public void AddNewTree(Root root, ParamMappingTree tree)
        {
            _mapping[root] = tree;
        }

        /// <summary>
        /// Builds the tree from the root's original parameter, seeding the root mapping with the
        /// given component data.
        /// </summary>
        public void AddNewTree(Root root, List<ParameterDataAndTime> rootParameterComponentsData, bool isRootParamFinalParam, int finalPointsInData)
        {
            _mapping[root] = new ParamMappingTree(root.RootOriginalParameter, rootParameterComponentsData, isRootParamFinalParam, finalPointsInData);
        }

        public void AddNewParamToMappingInitStage(Root root, MeasurementParameterBase newParameter, bool isFinalParameter)
        {
            _mapping[root].AddNewParamToMapping(newParameter, isFinalParameter);
        }

        public void AddPartialAggregationInitStage(Root rootOfParam, MeasurementParameterBase param)
        {
            _mapping[rootOfParam].AddPartialAggregation(param);
        }

        public PartialAggregation GetPartialAggregation(Root rootParameter, MeasurementParameterBase parameterToAggregate)
        {
            return _mapping[rootParameter].GetPartialAggregation(parameterToAggregate);
        }

        /// <summary>
        /// One entry per stored root, in dictionary enumeration order.
        /// </summary>
        public List<MeasurementParameterBase> GetAllRootParameters()
        {
            List<MeasurementParameterBase> roots = new List<MeasurementParameterBase>();
            foreach(Root root in _mapping.Keys)
            {
                roots.Add(root.RootOriginalParameter);
            }

            return roots;
        }

        /// <summary>
        /// Scans all roots and returns the first one, in dictionary enumeration order, whose
        /// original parameter equals the argument; returns null with false when none does.
        /// </summary>
        public bool TryGetTree(MeasurementParameterBase originalRootParameter, out ParamMappingTree mappingTree)
        {
            mappingTree = null;
            foreach (KeyValuePair<Root, ParamMappingTree> kVp in _mapping)
            {
                if ( kVp.Key.RootOriginalParameter.Equals(originalRootParameter))
                {
                    mappingTree = kVp.Value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as TryGetTree, returning the Root key instead of its tree.
        /// </summary>
        public bool TryGetRoot(MeasurementParameterBase originalRootParameter, out Root root)
        {
            root = null;
            foreach (Root kVp in _mapping.Keys)
            {
                if (kVp.RootOriginalParameter.Equals(originalRootParameter))
                {
                    root = kVp;
                    return true;
                }
            }

            return false;
        }

        public bool IsFinalParameter(MeasurementParameterBase parameter, Root rootOfParam)
        {
            ParamMappingTree tree;

            // An unknown root gives false rather than throwing, unlike the methods below.
            if (!_mapping.TryGetValue(rootOfParam, out tree))
            {
                return false;
            }

            return _mapping[rootOfParam].FinalParameters.Contains(parameter);
        }

        public void UpdateFinalParam(MeasurementParameterBase parameter, Root rootOfParam)
        {
            _mapping[rootOfParam].UpdateFinalParam(parameter);
        }

        public void UpdateParameterToBuildInParameterMapping(Root rootOfParam, MeasurementParameterBase baseParam, MeasurementParameterBase parameterToBuild)
        {
            _mapping[rootOfParam].UpdateParameterToBuildInParameterMapping(baseParam, parameterToBuild);
        }
    }
}
