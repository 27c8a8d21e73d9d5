/*
 * Keeps the client's view of which components on one server are selected. Each is a
 * ComponentStatusModel carrying an Added, None or Deleted status and a ShowDetails flag, and each
 * server response is turned into lists of added, updated and deleted components. The list keeps
 * insertion order and the dictionary gives lookup by ID; both must hold the same entries, so every
 * add or remove touches both. VerifySelection records a new selection by marking dropped entries
 * Deleted and adding new ones as Added. UpdateModel then removes Deleted entries, reconciles the
 * rest against the response and clears the Added state. SetNewServer empties both collections.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.Data
{
    internal class SelectedComponentsModel
    {
        private List<ComponentStatusModel> _statuses;
        private Dictionary<Guid, ComponentStatusModel> _statusesMap;
        /// <summary>
        /// Guards the list and map in the methods that take it.
        /// </summary>
        private Object _lock = new Object();

        #region constructors

        internal SelectedComponentsModel()
        {
            this._statuses = new List<ComponentStatusModel>();
            this._statusesMap = new Dictionary<Guid, ComponentStatusModel>();
        }

        #endregion constructors


        #region public properties

        internal ServerCompositeKey? ServerKey { get; set; }


        #endregion public properties


        #region public methods

        /// <summary>
        /// Entries marked Deleted but not yet removed by UpdateModel are left out; each tuple pairs
        /// a component ID with its ShowDetails flag, in list order.
        /// </summary>
        internal IEnumerable<Tuple<Guid, bool>> GetCurrentSelectedStatuses() {
            var result = new List<Tuple<Guid, bool>>();
            lock (_lock) {
                foreach (var status in _statuses) {
                    if (status.Status != ComponentUpdateStaus.Deleted) {
                        result.Add(new Tuple<Guid, bool>(status.ComponentKey, status.ShowDetails));
                    }
                }
            };
            return result;
        }

        /// <summary>
        /// Anything queued as Added or Deleted for the previous server is discarded along with the
        /// entries.
        /// </summary>
        internal void SetNewServer(ServerCompositeKey serverCompositeKey) {
            this.ServerKey = serverCompositeKey;
            lock (_lock) {
                this._statuses.Clear();
                this._statusesMap.Clear();
            }
        }

        internal bool IsServerSelected { get; set; }

        /// <summary>
        /// Example: tracking A and B, a response with B and C reports A in Deleted, with A itself
        /// still tracked, and creates C. C then goes into Added, and B into Updated only if
        /// ParseResponse reports a change. If ServerKey is unset, the result and any new entries
        /// keep their default server key.
        /// </summary>
        internal ComponentsUpdateResult UpdateModel(IEnumerable<ComponentConfigurationContainer> response, bool isRefresh) {
            var result = new ComponentsUpdateResult();
            try {
                if (this.ServerKey != null) {
                    result.ServerKey = this.ServerKey.Value;
                }
                var addedComponents = new List<ComponentStatusModel>();
                var updatedComponents = new List<ComponentStatusModel>();
                var deletedComponents = new List<Guid>();


                bool theWasSelection = _statuses.Count > 0;

                //1. at first remove components marked from delete
                lock (_lock) {
                    // n is stepped back after RemoveAt so the element shifted into slot n is not
                    // skipped.
                    for (int n = 0; n < _statuses.Count; n++) {
                        if (_statuses[n].Status == ComponentUpdateStaus.Deleted) {
                            deletedComponents.Add(_statuses[n].ComponentKey);
                            this._statusesMap.Remove(this._statuses[n].ComponentKey);
                            this._statuses.RemoveAt(n);
                            n--;
                        }
                    }
                }
                //2. then update the collection include new items
                lock (_lock) {
                    var everyItemsIDs = response.Select(conf => conf.ID).ToList();

                    #region if response contains no ids

                    // With an empty response every tracked ID is reported deleted and the
                    // intersection step is skipped; the jump lands on the add loop, which then has
                    // nothing to add.
                    if (everyItemsIDs.Count == 0) {
                        foreach (var key in this._statusesMap.Keys) {
                            deletedComponents.Add(key);
                        }
                        goto edn;
                    }
                    #endregion

                    var beforeIds = _statusesMap.Keys.ToList();
                    var intersected = everyItemsIDs.Intersect(beforeIds).ToList();
                    // IDs tracked before but absent from the response are only reported in
                    // Deleted; the list and map are not changed here.
                    var toUnschedule = beforeIds.Except(intersected).ToList();
                    foreach (var id in toUnschedule) {
                        deletedComponents.Add(id);
                    }

                    edn:
                    #region Add new items to the map and to the list
                    foreach (var conf in response) {
                        ComponentStatusModel f;
                        if (!this._statusesMap.TryGetValue(conf.ID, out f)) {
                            f = new ComponentStatusModel(conf.ID);
                            if (ServerKey != null) {
                                f.ServerKey = ServerKey.Value;
                            }
                            // Status Added lets step 3 route this entry into the Added result
                            // instead of Updated.
                            f.Status = ComponentUpdateStaus.Added;
                            this._statusesMap[conf.ID] = f;
                            this._statuses.Add(f);
                        }
                    }
                    #endregion Add new items to the map and to the list


                }
                //3. set new values to current statuses
                foreach (var conf in response) {
                    ComponentStatusModel f;
                    if (this._statusesMap.TryGetValue(conf.ID, out f)) {
                        // ParseResponse runs for new and existing entries alike, so a newly added
                        // entry is reported only in Added even if parsing changed it.
                        bool modelChanged = f.ParseResponse(conf);
                        if (f.Status == ComponentUpdateStaus.Added) {
                            addedComponents.Add(f);
                            // Reset to None so the next update treats this entry as existing.
                            f.Status = ComponentUpdateStaus.None;
                        }
                        else if (modelChanged) {
                            updatedComponents.Add(f);
                        }
                    }
                }

                // True only if the model was empty both before step 1 and after step 2.
                bool thereIsNoSelection = !(this._statuses.Count > 0) && !theWasSelection;

                //4. Prepare results
                if (!isRefresh) {
                    result.Configurations = response;
                }
                else {
                    if (thereIsNoSelection) {
                        result.CleanUpAll = false;
                    }
                }

                result.Deleted = deletedComponents;
                result.Added = addedComponents;
                result.Updated = updatedComponents;

            }
            catch (Exception ex) {
                // Failures are logged and the partly filled result is still returned.
                UILoggerUtils.LogException(ex, false);
            }
            return result;
        }


        /// <summary>
        /// Verifies selected items, and build collection to be processed
        /// </summary>
        /// <param name="newSelection"></param>
        /// <param name="replace"> if true, will remove everything and use only newly provided items </param>
        /// <returns></returns>
        internal IEnumerable<Tuple<Guid, bool>> VerifySelection(IEnumerable<Guid> newSelection, bool replace) {
            // Entries missing from the new selection are only marked Deleted here; UpdateModel
            // removes them on its next run.
            if (replace) {
                var toUnschedule = (new List<Guid>(this._statusesMap.Keys)).Except(newSelection).ToList();

                foreach (var item in toUnschedule) {
                    ComponentStatusModel department;
                    if (this._statusesMap.TryGetValue(item, out department)) {
                        department.Status = ComponentUpdateStaus.Deleted;
                    }
                }
            }

            #region update existing item

            lock (_lock) {
                foreach (var guid in newSelection) {
                    if (!this._statusesMap.ContainsKey(guid)) {
                        var department = new ComponentStatusModel(guid);
                        if (this.ServerKey != null) {
                            department.ServerKey = this.ServerKey.Value;
                        }
                        department.Status = ComponentUpdateStaus.Added;
                        this._statusesMap[guid] = department;
                        this._statuses.Add(department);
                    }
                }
            }
            #endregion update existing item

            // Example: tracking A and B, VerifySelection([B, C], true) marks A Deleted, adds C as
            // Added and returns B and C with their ShowDetails flags. With replace false it
            // returns just (B,false) and (C,false) and leaves A alone.
            if (replace) {
                return GetCurrentSelectedStatuses();
            }
            else {
                var toUnshedule = new List<Tuple<Guid, bool>>();
                foreach (var item in newSelection) {
                    toUnshedule.Add(new Tuple<Guid, bool>(item, false));
                }
                return toUnshedule;
            }

        }

        /// <summary>
        /// Applies only when the key matches the current ServerKey and the component is tracked;
        /// otherwise nothing changes.
        /// </summary>
        internal void SetRequestComponentStatusDetailsFlag(ServerCompositeKey serverKey, Guid componentID, bool foolDataFlag) {
            if (ServerKey.HasValue && ServerKey.Value.Equals(serverKey)) {
                ComponentStatusModel csModel;
                if (_statusesMap.TryGetValue(componentID, out csModel)) {
                    csModel.ShowDetails = foolDataFlag;
                }
            }
        }



        #endregion public methods
        /// <summary>
        /// Uses a HashSet for membership checks; matching entries are removed from both list and
        /// map whatever their status, with the index stepped back after each removal.
        /// </summary>
        internal void RemoveComponentsOnComponentTreeUpdate(ServerCompositeKey server, IEnumerable<Guid> components) {
            var toRemove = new HashSet<Guid>(components);

            for (int n = 0; n < _statuses.Count; n++) {
                if (toRemove.Contains(_statuses[n].ComponentKey)) {
                    this._statusesMap.Remove(this._statuses[n].ComponentKey);
                    this._statuses.RemoveAt(n);
                    n--;
                }
            }
        }

        /// <summary>
        /// Components already tracked keep their existing entry; new ones get the given server key
        /// and Added status, so the next UpdateModel reports them in Added.
        /// </summary>
        internal void AddComponentsOnComponentTreeUpdate(ServerCompositeKey serverKey, List<Tuple<Guid, List<ConfigurationParameterAndValue>>> newComponents) {

            lock (_lock) {
                foreach (var newComponent in newComponents) {
                    if (!this._statusesMap.ContainsKey(newComponent.Item1)) {
                        var model = new ComponentStatusModel(newComponent.Item1);
                        model.ServerKey = serverKey;
                        model.Status = ComponentUpdateStaus.Added;
                        this._statusesMap[newComponent.Item1] = model;
                        this._statuses.Add(model);
                    }
                }
            }
        }


        #region public properties

        /// <summary>
        /// True when nothing is tracked; entries marked Deleted but not yet removed still count.
        /// </summary>
        public bool IsEmpty { get { return this._statuses.Count == 0; } }

        #endregion public properties

        #region public methods

        /// <summary>
        /// Empties both collections without changing ServerKey.
        /// </summary>
        public void Clear() {
            _statuses.Clear();
            _statusesMap.Clear();
        }

        #endregion public methods
    }
}
