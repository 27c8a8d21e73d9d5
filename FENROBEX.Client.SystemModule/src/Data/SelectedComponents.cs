/*
 * Tracks, per server, which component IDs are selected and whether each wants full detail data,
 * and works out which of them need refreshing. A dictionary keyed by component Guid holds one
 * SelectedComponent per ID. AddReplaceComponents, Add, Remove and the tuple overload of
 * HoldTheSameComponents take one shared lock. GetComponentsToUpdate copies the entries under that
 * lock before asking IDataService for the current server. Switching to a different server key
 * empties the selection. Both HoldTheSameComponents overloads compare key sets only.
 */
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.Data {
    public class SelectedComponents {

        #region member data

        /// <summary>
        /// Keyed by component ID, so each component appears at most once; duplicate IDs passed to
        /// the constructor collapse into one entry.
        /// </summary>
        private Dictionary<Guid, SelectedComponent> _selectedComponents;
        private IDataService _service;
        /// <summary>
        /// Guards _selectedComponents in every method here that takes it.
        /// </summary>
        private Object _lock = new Object();

        #endregion member data

        #region constructors

        public SelectedComponents(ServerCompositeKey server, IEnumerable<Guid> componets) {
            this.ServerKey = server;
            // The data service is resolved once from the global service locator, so one must be
            // registered before this constructor runs.
            _service = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();
            _selectedComponents = new Dictionary<Guid, SelectedComponent>();
            foreach (var c in componets) {
                _selectedComponents[c] = new SelectedComponent(c);
            }
        }

        #endregion constructors

        #region public properties

        public ServerCompositeKey ServerKey { get; set; }

        public bool CanAddComponentsOnRefresh { get; set; }

        public bool IsEmpty { get { return this._selectedComponents.Count == 0; } }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Example: holding A (details true) on server S, calling with S, [B], details false and
        /// replace false leaves A untouched and adds B with details false. The same call with
        /// replace true, or with another server key, first drops A.
        /// </summary>
        public void AddReplaceComponents(ServerCompositeKey serverKey, IEnumerable<Guid> componentIDs, bool retrieveDataIncludeDetails, bool replace, bool canAddComponentsOnRefresh) {
            lock (_lock) {
                if (replace) {
                    _selectedComponents.Clear();
                }
                // A different server key always empties the selection, even when replace is false,
                // and the new key is adopted.
                if (!serverKey.Equals(this.ServerKey)) {
                    _selectedComponents.Clear();
                    this.ServerKey = serverKey;
                }

                this.CanAddComponentsOnRefresh = canAddComponentsOnRefresh;

                foreach (var cID in componentIDs) {
                    SelectedComponent component;
                    if (!_selectedComponents.TryGetValue(cID, out component)) {
                        component = new SelectedComponent(cID);
                        _selectedComponents[cID] = component;
                    }
                    // Applied to both new and already present IDs, so a repeated ID has its detail
                    // flag overwritten by this call.
                    component.IncludeDetails = retrieveDataIncludeDetails;
                }
            }
        }

        /// <summary>
        /// The snapshot is taken under the lock so the service call and the per-component checks
        /// run without holding it. A component is returned only if the server is found, the
        /// component exists on it, and its DataBaseStatus has a value equal to the enum's default
        /// (zero) value. Any exception is logged and whatever was collected so far is returned.
        /// </summary>
        internal IEnumerable<Tuple<Guid, bool>> GetComponentsToUpdate() {
            var result = new List<Tuple<Guid, bool>>();
            try {
                List<Tuple<Guid, bool>> allItems = null;
                lock (_lock) {
                    allItems = this._selectedComponents.Values.Select(n => { return new Tuple<Guid, bool>(n.ID, n.IncludeDetails); }).ToList();
                }
                var currentServer = _service.GetServer(this.ServerKey);
                if (currentServer != null) {
                    foreach (var item in allItems) {
                        Component c;
                        if (currentServer.TryGetComponent(item.Item1, out c)) {
                            if (c.DataBaseStatus.HasValue) {
                                if (c.DataBaseStatus.Value == default(FENROBEX.Data.Common.Statuses.DataBaseStatus)) {
                                    result.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                UILoggerUtils.LogException(ex, false);
            }
            return result;
        }

        internal void Remove(Guid item) {
            lock (_lock) {
                _selectedComponents.Remove(item);
            }
        }

        internal void Add(Guid guid) {
            lock (_lock) {
                // Replaces any existing entry with a fresh SelectedComponent, so a previously set
                // IncludeDetails value for that ID is discarded.
                _selectedComponents[guid] = new SelectedComponent(guid);
            }
        }

        /// <summary>
        /// True only when both selections hold exactly the same component IDs: counts are compared
        /// first, then the intersection size must match both counts. Detail flags and server keys
        /// are not compared.
        /// </summary>
        internal bool HoldTheSameComponents(SelectedComponents oldComponentsToUpdate) {
            if (this._selectedComponents.Count != oldComponentsToUpdate._selectedComponents.Count) {
                return false;
            }

            var intersected = this._selectedComponents.Keys.Intersect(oldComponentsToUpdate._selectedComponents.Keys);
            return (intersected != null && ((intersected.Count() == this._selectedComponents.Count) && intersected.Count() == oldComponentsToUpdate._selectedComponents.Count));

        }

        /// <summary>
        /// Unknown IDs report false rather than throwing.
        /// </summary>
        internal bool IsComponentRequiresFullData(Guid item) {
            SelectedComponent component;
            if (!_selectedComponents.TryGetValue(item, out component)) {
                return false;
            }

            return component.IncludeDetails;
        }

        internal void UpdateComponentDetailsFlag(ServerCompositeKey serverKey, Guid componentID, bool foolDataFlag) {
            SelectedComponent component;
            if (_selectedComponents.TryGetValue(componentID, out component)) {
                component.IncludeDetails = foolDataFlag;
            }
        }

        /// <summary>
        /// A null sequence is ignored; IDs not present are skipped by Dictionary.Remove without
        /// error.
        /// </summary>
        internal void RemoveRange(IEnumerable<Guid> components) {
            if (components != null) {
                foreach (var c in components) {
                    _selectedComponents.Remove(c);
                }
            }
        }

        #endregion public methods


        /// <summary>
        /// Example: with A and B selected, [(A,x),(A,y)] passes the count check (2 = 2), but
        /// Intersect yields only A, so 1 ≠ 2 and the result is false. The flags in the tuples are
        /// ignored.
        /// </summary>
        internal bool HoldTheSameComponents(IEnumerable<Tuple<Guid, bool>> components) {
            bool result = true;
            lock (_lock) {
                if (_selectedComponents.Count != components.Count()) {
                    return false;
                }

                var intersected = this._selectedComponents.Keys.Intersect(components.Select(c => c.Item1));
                result = intersected != null && (intersected.Count() == this._selectedComponents.Count && intersected.Count() == components.Count());
            }
            return result;
        }
    }
}
