/*
 * Groups the parameters to build from one source parameter by the SyncInterval of each target.
 * Each interval has one set, so a target added twice is kept once. A set is created when its
 * interval first appears, and merging unions set by set.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class ParametersToBuildCollection
    {
        private Dictionary<SyncInterval, HashSet<MeasurementParameterBase>> _parmetersToBuild;
        public ParametersToBuildCollection()
        {
            _parmetersToBuild = new Dictionary<SyncInterval, HashSet<MeasurementParameterBase>>();
        }

        /// <summary>
        /// Copies each set into a new HashSet, so later adds do not reach the source; the parameter
        /// objects inside are shared.
        /// </summary>
        public ParametersToBuildCollection(ParametersToBuildCollection parametersToBuildCollection)
        {
            _parmetersToBuild = new Dictionary<SyncInterval, HashSet<MeasurementParameterBase>>();
            foreach(KeyValuePair<SyncInterval, HashSet<MeasurementParameterBase>> pair in parametersToBuildCollection._parmetersToBuild)
            {
                _parmetersToBuild[pair.Key] = new HashSet<MeasurementParameterBase>(pair.Value);
            }
        }

        public void AddParameterToBuild(MeasurementParameterBase newParamToBuild)
        {
            // The target's own SyncInterval picks the set, so two targets with the same interval
            // land in one set.
            if (!_parmetersToBuild.TryGetValue(newParamToBuild.SyncInterval, out HashSet<MeasurementParameterBase> hash))
            {
                hash = new HashSet<MeasurementParameterBase>();
                _parmetersToBuild.Add(newParamToBuild.SyncInterval, hash);
            }
            hash.Add(newParamToBuild);
        }

        /// <summary>
        /// Union per interval: intervals missing here get a new set, and existing sets gain the
        /// other's members.
        /// </summary>
        public void UnionCollections(ParametersToBuildCollection parametersToBuild)
        {
            foreach (KeyValuePair<SyncInterval, HashSet<MeasurementParameterBase>> pair in parametersToBuild._parmetersToBuild)
            {
                if (!_parmetersToBuild.TryGetValue(pair.Key, out HashSet<MeasurementParameterBase> unionSet))
                {
                    unionSet = new HashSet<MeasurementParameterBase>();
                    _parmetersToBuild[pair.Key] = unionSet;
                }

                foreach (MeasurementParameterBase param in pair.Value)
                {
                    unionSet.Add(param);
                }
            }
        }

        /// <summary>
        /// Hands back the stored set itself, not a copy; returns false with null when the interval
        /// has none.
        /// </summary>
        public bool GetParametersToBuildFromThisParmater(SyncInterval sync, out HashSet<MeasurementParameterBase> parmatersToBuild)
        {
            parmatersToBuild = null;
            if (!_parmetersToBuild.ContainsKey(sync))
            {
                return false;
            }

            parmatersToBuild = _parmetersToBuild[sync];
            return true;
        }

        /// <summary>
        /// A snapshot list of intervals, so callers may add to the collection while looping over
        /// it.
        /// </summary>
        public List<SyncInterval> GetListOfSupportedSync()
        {
            return _parmetersToBuild.Keys.ToList();
        }
    }
}
