/*
 * Keeps one ComponentRealTimeData per component, keyed by CompGuid, behind a lazily created
 * process-wide instance. Reads, status updates and value updates all find the entry under
 * _componentRealTimeDataLock, create it if it is missing, and point its Component at the object
 * just passed in. The real work then runs after the lock is released. Stopping a session and
 * reactivating requests act only on existing entries, and DeleteComponent disposes an entry before
 * removing it.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Common.InstantData;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.RealTimeData
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public class FENROBEXRealTimeDataManager : FENROBEXService
    {
        /// <summary>
        /// Keyed by CompGuid. Each entry's Component is replaced on every call that passes a
        /// component, so it tracks the most recent SolsaVel object.
        /// </summary>
        private Dictionary<Guid, ComponentRealTimeData> _componentRealTimeData;
        /// <summary>
        /// Marked volatile so the double-checked test in Instance cannot see a partly built object.
        /// </summary>
        private static volatile FENROBEXRealTimeDataManager _Instance = null;
        private object _componentRealTimeDataLock;

        private static readonly object _Lock = new object();

        /// <summary>
        /// Initilizes a new instance of the <see cref="FENROBEXRealTimeDataManager"/> class
        /// </summary>
        private FENROBEXRealTimeDataManager():base(FENROBEXServiceType.InstantDataManager.ToString())
        {
            _componentRealTimeData = new Dictionary<Guid, ComponentRealTimeData>();
            _componentRealTimeDataLock = new object();
        }

        /// <summary>
        /// Singleton method to the PQRTDataManager
        /// </summary>
        public static FENROBEXRealTimeDataManager Instance
        {
            get
            {
                // The lock is taken only when no instance exists yet, and the second test stops
                // two racing first callers from each building one.
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXRealTimeDataManager();
                        }
                    }

                }
                return _Instance;
            }
        }

        /// <summary>
        /// Manager initialization
        /// </summary>
        public override void Init()
        {
            
        }

        /// <summary>
        /// represent if the manager can run without FENROBEX licence
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get { return false; }
        }

        /// <summary>
        /// Get component RealTime data
        /// </summary>
        /// <param name="component">the Component</param>
        /// <param name="sessionID">the session ID</param>
        /// <param name="parameters">certan parameters</param>
        public void GetComponentRealTimeData(SolsaVel component, Guid sessionID, IEnumerable<MeasurementParameterBase> parameters, bool isSpectrumType, 
                                                    out MeasurementParameterAndValuesContainer parameterContainer, 
                                                    out List<PQZDateTime> timestampList,
                                                    out PQZStatus status)
        {
            ComponentRealTimeData compRealTimeData;
            lock (_componentRealTimeDataLock)
            {
                // A read for a component with no entry creates one.
                if (!_componentRealTimeData.TryGetValue(component.CompGuid, out compRealTimeData))
                {
                    compRealTimeData = new ComponentRealTimeData(component);
                    _componentRealTimeData.Add(component.CompGuid, compRealTimeData);
                }
                else
                    compRealTimeData.Component = component;
            }

            // Results come back through the out parameters. The manager lock is not held during
            // this call, so status and value updates for the same component are not blocked by it
            // at this level.
            compRealTimeData.GetParametersRealTimeData(sessionID, parameters,  isSpectrumType, out parameterContainer, out timestampList, out status);
        }

        /// <summary>
        /// Stop real time session
        /// </summary>
        /// <param name="component">the Component</param>
        /// <param name="sessionID">the session ID</param>
        public void StopRealTimeSession(SolsaVel component, Guid sessionID)
        {
            ComponentRealTimeData compRealTimeData;
            lock (_componentRealTimeDataLock)
            {
                // An unknown component has no sessions, so nothing is created and the call
                // returns.
                if (!_componentRealTimeData.TryGetValue(component.CompGuid, out compRealTimeData))
                {
                    return;
                }
                else
                    compRealTimeData.Component = component;
            }
            compRealTimeData.StopRealTimeSession(sessionID, true);
        }

        /// <summary>
        /// Update status of real time request
        /// </summary>
        public void UpdateRealTimeStatus(SolsaVel component, PQZStatus status)
        {
            ComponentRealTimeData compRealTimeData;
            lock (_componentRealTimeDataLock)
            {
                if (!_componentRealTimeData.TryGetValue(component.CompGuid, out compRealTimeData))
                {
                    compRealTimeData = new ComponentRealTimeData(component);
                    _componentRealTimeData.Add(component.CompGuid, compRealTimeData);
                }
                else
                    compRealTimeData.Component = component;
            }

            // The status is handed to the entry after the lock is released.
            compRealTimeData.SetConnectionStatus(status);
        }

        /// <summary>
        /// Update the values
        /// </summary>
        public void UpdateRealTimeValues(SolsaVel component, MeasurementParameterAndValuesContainer dataContainer,List<PQZDateTime> timeList)
        {
            ComponentRealTimeData compRealTimeData;
            lock (_componentRealTimeDataLock)
            {
                if (!_componentRealTimeData.TryGetValue(component.CompGuid, out compRealTimeData))
                {
                    // Values that arrive before any read also create the entry, so
                    // GetComponentRealTimeData and UpdateRealTimeValues can be called in either
                    // order.
                    compRealTimeData = new ComponentRealTimeData(component);
                    _componentRealTimeData.Add(component.CompGuid, compRealTimeData);
                }
                else
                    compRealTimeData.Component = component;
            }

            compRealTimeData.UpdateParametersData(dataContainer,timeList);
        }

        /// <summary>
        /// Make sure that the parameters are a live
        /// this method used to update the parameter status
        /// </summary>
        /// <param name="component">component object</param>
        public void ActiveAgainTheRequests(SolsaVel component)
        {
            // Unlike the other methods, this one calls into the entry while the manager lock is
            // held, and it does not create a missing component.
            lock (_componentRealTimeDataLock)
            {
                ComponentRealTimeData compRealTimeData;
                if (_componentRealTimeData.TryGetValue(component.CompGuid, out compRealTimeData))
                {
                    compRealTimeData.ActiveAgainTheRealTimeRequests();
                    compRealTimeData.Component = component;
                }
            }
        }

        /// <summary>
        /// Disposes and removes under the lock, so no new lookup can find the entry between the two
        /// steps.
        /// </summary>
        public void DeleteComponent(Guid compID)
        {
            lock(_componentRealTimeDataLock)
            {
                ComponentRealTimeData compRealTimeData;
                if(_componentRealTimeData.TryGetValue(compID,out compRealTimeData))
                {
                    compRealTimeData.Dispose();
                    _componentRealTimeData.Remove(compID);
                }
            }
        }

        /// <summary>
        /// True once any read, status or value call has created an entry for the component, until
        /// DeleteComponent removes it.
        /// </summary>
        public bool IsComponentFetchRealTimeData(Guid compID)
        {
            // This read is taken under _componentRealTimeDataLock.
            lock (_componentRealTimeDataLock)
            {
                return _componentRealTimeData.ContainsKey(compID);
            }
        } 
    }
}
