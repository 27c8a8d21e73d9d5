/*
 * Holds one ComponentInstantData per component, keyed by CompGuid, behind a lazily created
 * process-wide instance. Both read methods find or create the entry under
 * _componentInstantDataLock and call into it only after releasing that lock, so a slow component
 * fetch does not block lookups for other components. DeleteComponent disposes the entry, which
 * stops its timers, and then removes it.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.InstantData
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public class FENROBEXInstantDataManager : FENROBEXService
    {
        /// <summary>
        /// Marked volatile so the unlocked null test in Instance sees a fully constructed object
        /// from any thread.
        /// </summary>
        private static volatile FENROBEXInstantDataManager _Instance = null;
        /// <summary>
        /// An entry keeps the SolsaVel it was created with. Later calls with the same CompGuid
        /// reuse the entry without replacing its component.
        /// </summary>
        private Dictionary<Guid, ComponentInstantData> _componentInstantData;
        private object _componentInstantDataLock;

        private static readonly object _Lock = new object();

        /// <summary>
        /// Initilizes a new instance of the <see cref="FENROBEXInstantDataManager"/> class
        /// </summary>
        private FENROBEXInstantDataManager() : base(FENROBEXServiceType.InstantDataManager.ToString())
        {
            _componentInstantData = new Dictionary<Guid, ComponentInstantData>();
            _componentInstantDataLock = new object();
        }

        /// <summary>
        /// Singleton method to the PQIDataManager
        /// </summary>
        public static FENROBEXInstantDataManager Instance
        {
            get
            {
                // Checked once without the lock for the common case, and again inside it so two
                // first callers cannot both construct an instance.
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXInstantDataManager();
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
        /// Get instance data of a single parameter
        /// </summary>
        /// <param name="component"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public MeasurementParameterAndValue GetComponentInstantData(SolsaVel component, MeasurementParameterBase parameter)
        {
            ComponentInstantData compData;
            lock (_componentInstantDataLock)
            {
                if (!_componentInstantData.TryGetValue(component.CompGuid, out compData))
                {
                    // The first request for a component creates its cache, which starts that
                    // cache's own refresh and cleanup timers.
                    compData = new ComponentInstantData(component);
                    _componentInstantData.Add(component.CompGuid, compData);
                }
            }
            // The parameter lookup runs after the dictionary lock is released.
            return compData.GetParameterInstanceData(parameter);

        }

        /// <summary>
        /// Get all instance data
        /// </summary>
        /// <param name="component"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public MeasurementParameterAndValueContainer GetComponentInstantData(SolsaVel component, IEnumerable<MeasurementParameterBase> parameters)
        {
            ComponentInstantData compData;
            lock (_componentInstantDataLock)
            {
                if (!_componentInstantData.TryGetValue(component.CompGuid, out compData))
                {
                    compData = new ComponentInstantData(component);
                    _componentInstantData.Add(component.CompGuid, compData);
                }
            }
            // The batch path registers parameters it has not seen, so the component's refresh
            // timer keeps polling them for as long as they are requested.
            return compData.GetParametersInstanceData(parameters);

        }

        /// <summary>
        /// Unknown IDs are ignored. A caller that obtained the entry before removal gets empty
        /// containers from its batch reads once it is disposed.
        /// </summary>
        public void DeleteComponent(Guid compID)
        {
            lock (_componentInstantDataLock)
            {
                ComponentInstantData compData;
                if (_componentInstantData.TryGetValue(compID, out compData))
                {
                    compData.Dispose();
                    _componentInstantData.Remove(compID);
                }
            }
        }
    }
}
