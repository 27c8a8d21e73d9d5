/*
 * Holds the compliance rows of one server, keyed by component, compliance, network and feeder, so
 * a realtime update can find, replace or drop the row it names. ComplianceViewModel keeps one of
 * these per server key and mirrors every change into its displayed list. The container holds no UI
 * state itself.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules
{
    public class CompilanceStatusContainer
    {
        /// <summary>
        /// Keys come from CreateKey and each key holds one row, so a later Add with the same key
        /// replaces the earlier row.
        /// </summary>
        Dictionary<string, ComponentComplianceViewModel> _statusesMap;
        public CompilanceStatusContainer()
        {
            _statusesMap = new Dictionary<string, ComponentComplianceViewModel>();
        }       
        /// <summary>
        /// Returns the removed row, or null when no row has that key.
        /// </summary>
        public   ComponentComplianceViewModel Remove(Guid component, string compliance,uint network,uint feeder)
        {
            string key = CreateKey(component, compliance, network,feeder);
            ComponentComplianceViewModel status;
            if (_statusesMap.TryGetValue(key, out status))
            {
                _statusesMap.Remove(key);
            }
            return status;            
        }

        /// <summary>
        /// Misses are not filtered out, so the result has one entry per input status and can
        /// contain nulls.
        /// </summary>
        public IEnumerable<ComponentComplianceViewModel> RemoveRange(IEnumerable<ComplianceRealTimeStatus> statusesToRemove)
        {
            List<ComponentComplianceViewModel> statuses = new List<ComponentComplianceViewModel>();
            foreach (ComplianceRealTimeStatus status in statusesToRemove)
            {
                var st = Remove(status.ComponentID, status.ComplianceCode, status.Network, status.Feeder);
                statuses.Add(st);
            }
            return statuses;
        }

        public void Add(ComponentComplianceViewModel vm)
        {            
            // The key is built from ComplianceName, while removals and lookups pass a compliance
            // code. ComplianceViewModel puts the code in both fields when it creates rows, so the
            // two agree there.
            string key = CreateKey(vm.ID, vm.ComplianceName, vm.Network,vm.Feeder);
            _statusesMap[key] = vm;
        }

        public void AddRange(IEnumerable<ComponentComplianceViewModel> statusesToAdd)
        {
            foreach (ComponentComplianceViewModel status in statusesToAdd)
            {
                Add(status);
            }
        }

        public   ComponentComplianceViewModel GetComplianceStatus(Guid component, string compliance,uint network, uint feeder)
        {
            ComponentComplianceViewModel status;
            string key = CreateKey(component, compliance, network,feeder);
            if (_statusesMap.TryGetValue(key, out status))
            {
                return status;
            }
            return null;
        }        

        public IEnumerable<ComponentComplianceViewModel> GetAllStatuses()
        {
            // Returns a copy, so callers can remove rows from the container while they loop over
            // the result.
            return new List<ComponentComplianceViewModel>(_statusesMap.Values);
        }

        /// <summary>
        /// The parts are joined with a separator, and the last two parts are always numbers,
        /// so different tuples give different keys.
        /// </summary>
        string CreateKey(Guid component, string compliance,uint network, uint feeder)
        {
            // For example, network 2 and feeder 5 make the key end with |2|5, after the GUID text
            // and the compliance string.
            return component.ToString() + "|" + compliance + "|" + network + "|" + feeder;
        }

        public bool IsEmpty { get { return _statusesMap.Count == 0; } }
    }
}
