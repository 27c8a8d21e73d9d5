using System;
using System.Collections.Generic;
using System.Globalization;

using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Site.DAL;
using static FENROBEX.Site.DAL.Database.Components;
using FENROBEX.Site.DAL.Request;

using SolsaVelCollection = FENROBEX.SolsaVel.SolsaVelCollection;
using SolsaVelBase = FENROBEX.SolsaVel.SolsaVelBase;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Site
{

    /// <summary>
    /// This class represents a component manager.
    /// The component manager is intended to manage a group of components (nodes, sites, cameras, and
    /// so on) so that the site can communicate with each of them eventually.
    /// </summary>
    public class ComponentsManager
    {

        #region Exceptions

        /// <summary>
        /// This exception will be thrown when a component is attempted to be added but it already exists.
        /// </summary>
        public class ComponentExistsException : Exception
        {
            public ComponentExistsException(string PhysicalName) :
                base (string.Format("The component '{0}' already exists", PhysicalName))
            {}
        }

        /// <summary>
        /// This exception will be thrown when a local component is attempted to be updated but it does not exist.
        /// </summary>
        public class ComponentNotExistsException : Exception
        {
            public ComponentNotExistsException(string PhysicalName) :
                base (string.Format("The component '{0}' does not exist", PhysicalName))
            {}
        }

        #endregion

        #region Member variables

        /// <summary>
        /// The database access object for this site manager.
        /// </summary>
        private ISiteDAL _DAL = null;

        /// <summary>
        /// The local component list for this component manager.
        /// </summary>
        private SolsaVelCollection _LocalComponents = null;

        /// <summary>
        /// The component manager logger.
        /// </summary>
        private SolsaVelLog _Logger = null;

        /// <summary>
        /// The physical name of this component (site).
        /// </summary>
        private readonly string _PhysicalName;

        /// <summary>
        /// The list of components that contain information about all the components included.
        /// </summary>
        private Dictionary<string, FENROBEXSiteComponentData> _ComponentsData;

        /// <summary>
        /// The server version
        /// </summary>
        private Version _ServerVersion;

        #endregion

        #region Public class methods

        /// <summary>
        /// Build a new components manager.
        /// </summary>
        /// <param name="DAL">The database access object for this site manager</param>
        /// <param name="PhysicalName">The physical name of this site</param>
        /// <param name="Logger">The logger for this components manager</param>
        /// <param name="LocalComponents">Optionally, a list of local components to manage</param>
        public ComponentsManager(ISiteDAL DAL, string PhysicalName, Version ServerVersion, SolsaVelLog Logger,
            SolsaVelCollection LocalComponents)
        {
            _DAL = DAL;
            _Logger = Logger;
            _PhysicalName = PhysicalName;
            _LocalComponents = LocalComponents;
            _ComponentsData = new Dictionary<string, FENROBEXSiteComponentData>();
            _ServerVersion = ServerVersion;
        }

        /// <summary>
        /// Update a managed component map.
        /// </summary>
        /// <param name="PhysicalName">The name of the component to be updated</param>
        /// <param name="X1">Left X</param>
        /// <param name="Y1">Top Y</param>
        /// <param name="X2">Right X</param>
        /// <param name="Y2">Bottom Y</param>
        /// <returns>Nothing</returns>
        public void UpdateComponentMapData(string PhysicalName, double X1, double Y1, double X2, double Y2)
        {
            lock (_ChangeComponentListLock)
            {
                // Only the four map coordinates change; the entry stays the same object, so other
                // holders of this reference see the new values too. No change notification is
                // raised, since the list itself is unchanged.
                if (!_ComponentsData.ContainsKey(PhysicalName)) throw new ComponentNotExistsException(PhysicalName);

                FENROBEXSiteComponentData Data = _ComponentsData[PhysicalName];
                Data.X1 = X1;
                Data.Y1 = Y1;
                Data.X2 = X2;
                Data.Y2 = Y2;
                DBSaveComponent(Data);
            }
        }

        /// <summary>
        /// Add a new component to a components manager.
        /// </summary>
        /// <param name="Data">The component data to be added</param>
        /// <returns>Nothing</returns>
        /// <remarks>
        /// An exception will be thrown if the component already exists.  To update an existing component, use
        /// the "UpdateComponent" call.
        /// </remarks>
        public void AddComponent(FENROBEXSiteComponentData Data)
        {
            lock (_ChangeComponentListLock)
            {
                // Names are the dictionary keys, so a duplicate is rejected before anything is
                // saved or notified.
                if (_ComponentsData.ContainsKey(Data.PhysicalName)) throw new ComponentExistsException(Data.PhysicalName);
                _ComponentsData[Data.PhysicalName] = Data;
                DBSaveComponent(Data);

                // Listeners are invoked while the lock is held, so a handler that calls back into
                // a locking method on this manager from another thread will wait until it returns.
                NotifyLocalComponentsChanged();
            }
        }

        /// <summary>
        /// Update a component in a component manager's list.
        /// </summary>
        /// <param name="Data">The component data to be updated</param>
        /// <returns>Nothing</returns>
        /// <remarks>
        /// An exception will be thrown if the component does not exist.
        /// </remarks>
        public void UpdateComponent(FENROBEXSiteComponentData Data)
        {
            lock (_ChangeComponentListLock)
            {
                if (!_ComponentsData.ContainsKey(Data.PhysicalName)) throw new ComponentNotExistsException(Data.PhysicalName);
                FENROBEXSiteComponentData BackupData = _ComponentsData[Data.PhysicalName];
                // A component cannot change kind through an update; it must be removed and added
                // again as the other type.
                if (BackupData.ComponentType != Data.ComponentType)
                    throw new ArgumentException("The specified component type does not fit the existing " +
                        "component type");

                // The event-tracking fields come from the stored entry, so an update from a caller
                // never resets them; whatever the caller put there is overwritten.
                Data.LastEventID = BackupData.LastEventID;
                Data.LastEventIDCheck = BackupData.LastEventIDCheck;
                Data.LastEventIDUpdate = BackupData.LastEventIDUpdate;

                // The database write happens before the in-memory swap, so if saving throws, the
                // dictionary still holds the previous entry.
                DBSaveComponent(Data);
                _ComponentsData[Data.PhysicalName] = Data;

                NotifyLocalComponentsChanged();
            }
        }

        public void RemoveComponent(string PhystcalName)
        {
            lock(_ChangeComponentListLock)
            {
                // Removing an unknown name is not an error: the dictionary removal is a no-op, and
                // the delete call to the database still runs.
                _ComponentsData.Remove(PhystcalName);
                DBRemoveComponent(PhystcalName);

                // Children that pointed to the removed component lose their logical parent in
                // memory only; their stored records keep the old value until they are saved again.
                foreach (FENROBEXSiteComponentData CompDt in _ComponentsData.Values)
                {
                    if (CompDt.LogicalParent == PhystcalName) CompDt.LogicalParent = null;
                }

                NotifyLocalComponentsChanged();
            }
        }

        /// <summary>
        /// Check whether a component with the specified physical name exists.
        /// </summary>
        /// <param name="PhysicalName">The physical name of the component to test</param>
        /// <returns>
        /// true if a component with the specified physical name exists, false otherwise
        /// </returns>
        public bool ComponentExists(string PhysicalName)
        {
            // This lookup takes the lock, so it cannot run while another thread is changing
            // the dictionary.
            lock (_ChangeComponentListLock)
            {
                return _ComponentsData.ContainsKey(PhysicalName);
            }
        }

        /// <summary>
        /// Retrieve a proxy to a component with the specified physical name if it exists.
        /// </summary>
        /// <param name="PhysicalName">The physical name of the component to get</param>
        /// <param name="LocalComp">
        /// The component proxy (local, node or site) if the component with the specified physical name exists locally,
        /// null otherwise
        /// </param>
        /// <returns>
        /// true if a component with the specified physical name exists locally, false otherwise
        /// </returns>
        public bool TryGetComponentProxy(string PhysicalName, out ISolsaVelBase LocalComp)
        {
            LocalComp = null;
            SolsaVelCollection compColl = _LocalComponents;
            // Local components take precedence over stored entries with the same physical name, so
            // a name present in both always yields the local component and never a remote proxy.
            if ((compColl != null) && compColl.TryGetComponent(PhysicalName, out SolsaVelBase comp))
            {
                LocalComp = comp;
            }
            else if (GetComponentData(PhysicalName) is FENROBEXSiteComponentData componentData)
            {
                // A stored entry without a URL cannot be reached remotely, so it reports false
                // even though the name is known.
                if (string.IsNullOrEmpty(componentData.URL)) return false;
                // Only nodes and sites get remote proxies, both over basic HTTP with no security;
                // any other stored type throws instead of returning false.
                if (componentData.ComponentType == SolsaVelType.PNode) LocalComp = new FENROBEXNodeRemoteProxy
                    (PhysicalName, PhysicalName, componentData.URL, FENROBEXProxyFactory.Bindings.BasicHttp,
                    SecurityMode.NoSecurity, true);
                else if (componentData.ComponentType == SolsaVelType.Site) LocalComp = new FENROBEXSiteRemoteProxy
                    (PhysicalName, PhysicalName, componentData.URL, 
                    FENROBEXProxyFactory.Bindings.BasicHttp, 
                    SecurityMode.NoSecurity, true);

                else throw new NotSupportedException();
            }
            else
            {
                LocalComp = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get a component's descriptor.
        /// </summary>
        /// <param name="PhysicalName">The physical name of the component to get</param>
        /// <returns>
        /// The component descriptor if it exists, null otherwise
        /// </returns>
        public SolsaVelDescriptor GetComponentDescriptor(string PhysicalName)
        {
            // A descriptor is built on every call, so changes to it are not stored back.
            FENROBEXSiteComponentData state = GetComponentData(PhysicalName);
            return state == null ? null : BuildDescriptor(state);
        }

        /// <summary>
        /// Get a component's data.
        /// </summary>
        /// <param name="PhysicalName">The physical name of the component to get</param>
        /// <returns>
        /// The component data if it exists, null otherwise
        /// </returns>
        public FENROBEXSiteComponentData GetComponentData(string PhysicalName)
        {
            // The live entry is returned, not a copy; changing it changes the managed data without
            // saving it.
            lock (_ChangeComponentListLock)
            {
                if (_ComponentsData.TryGetValue(PhysicalName, out FENROBEXSiteComponentData state)) return state;
            }
            return null;
        }

        /// <summary>
        /// Get a list of the names of all components managed
        /// </summary>
        /// <returns>
        /// The names of all components managed
        /// </returns>
        public List<string> GetComponentsNames()
        {
            List<string> ComponentsNames = new List<string>();

            // Names are copied under the lock so the returned list is a snapshot that later adds
            // and removes do not affect.
            lock(_ChangeComponentListLock)
            {
                foreach (FENROBEXSiteComponentData Data in _ComponentsData.Values)
                {
                    ComponentsNames.Add(Data.PhysicalName);
                }
            }

            return ComponentsNames;
        }

        /// <summary>
        /// Get a list of the names of all sites managed by a site.
        /// </summary>
        /// <returns>
        /// The names of all sites managed by a site.
        /// </returns>
        public List<string> GetSiteComponentsNames()
        {
            List<string> COmponentsNames = new List<string>();

            lock (_ChangeComponentListLock)
            {
                foreach (FENROBEXSiteComponentData Data in _ComponentsData.Values)
                {
                    if (Data.ComponentType == SolsaVelType.Site) COmponentsNames.Add(Data.PhysicalName);
                }
            }

            return COmponentsNames;
        }

        /// <summary>
        /// Get a list of the names of all nodes managed by a site.
        /// </summary>
        /// <returns>
        /// The names of all nodes managed by a site.
        /// </returns>
        public List<string> GetNodeComponentsNames()
        {
            List<string> COmponentsNames = new List<string>();

            lock (_ChangeComponentListLock)
            {
                foreach (FENROBEXSiteComponentData Data in _ComponentsData.Values)
                {
                    if (Data.ComponentType == SolsaVelType.PNode) COmponentsNames.Add(Data.PhysicalName);
                }
            }

            return COmponentsNames;
        }

        #endregion

        #region Private class methods

        /// <summary>
        /// Build a component descriptor on demand, based on the data of a component.
        /// </summary>
        /// <param name="ComponentData">The data of the component to build the descriptor for</param>
        /// <returns>
        /// The component descriptor
        /// </returns>
        private SolsaVelDescriptor BuildDescriptor(FENROBEXSiteComponentData ComponentData)
        {
            // The descriptor describes a stored entry, not a running component, so status is
            // always "not started" and version and description are left empty.
            if (ComponentData == null) return null;

            SolsaVelDescriptor Descriptor = new SolsaVelDescriptor()
            {
                PhysicalName = ComponentData.PhysicalName,
                Description = null,
                VirtualName = null,
                ComponentType = ComponentData.ComponentType,
                Version = null,
                Status = SolsaVelStatus.ComponentNotStarted,
                LogicalParent = ComponentData.LogicalParent,
                PhysicalParent = _PhysicalName,
                FullPath = _PhysicalName + "/" + ComponentData.PhysicalName
            };
            return Descriptor;
        }

        /// <summary>
        /// Load the components for this component manger from the database
        /// </summary>
        internal void LoadComponentsFromDB()
        {
            // If the database read fails, the method returns early and the current dictionary is
            // kept unchanged, rather than being replaced by an empty one.
            ICollection<ComponentRecord> Records = DBGetComponents();
            if (Records == null) return;

            Dictionary<string, FENROBEXSiteComponentData> ComponentsData = new Dictionary<string, FENROBEXSiteComponentData>();

            foreach (ComponentRecord ComponentRec in Records)
            {
                FENROBEXSiteComponentData Data = ConvertDBRecordToComponentData(ComponentRec);
                // With duplicate names in the records, the last record read wins.
                ComponentsData[ComponentRec.PhysicalName] = Data;
            }

            // The new dictionary is filled first and then swapped in by a single assignment, so
            // readers never see a half-loaded list.
            _ComponentsData = ComponentsData;
        }

        /// <summary>
        /// Retrieve the component list from the Components table in the database
        /// </summary>
        /// <returns>
        /// The list of components in the form of a collection of ComponentRecords
        /// </returns>
        private ICollection<ComponentRecord> DBGetComponents()
        {
            ComponentRequest Request = new ComponentRequest();
            // Records marked deleted are skipped, so removed components are not reloaded.
            Request.IgnoreDeleted = true;

            try
            {
                return _DAL.Components.GetComponents(Request);
            }
            catch (GetComponentException GtCompEx)
            {
                // Only this exception type is caught and logged; any other failure from the data
                // layer propagates to the caller.
                string Message = "Components list could not be retrieved from database";
                _Logger.Report(LogType.Error, Message,
                    SolsaVelLog.TagList(LogTag.CatchAll), GtCompEx, "system");
                return null;
            }
        }

        /// <summary>
        /// Convert a component record from the database to a component data structure
        /// </summary>
        /// <param name="Record">The component record to convert</param>
        /// <returns>
        /// The component data that represents the specified component record
        /// </returns>
        private static FENROBEXSiteComponentData ConvertDBRecordToComponentData(ComponentRecord Record)
        {
            FENROBEXSiteComponentData Data = new FENROBEXSiteComponentData();
            Data.PhysicalName = Record.PhysicalName;
            Data.ComponentType = Record.ComponentType;
            // Missing keys or values that do not parse leave the field at its default, so a
            // damaged record still loads.
            Data.LogicalParent = Record.Parameters.ContainsKey("LogicalParent") ? 
                Record.Parameters["LogicalParent"] : null;
            Data.URL = Record.URL;
            double X1,Y1,X2,Y2;
            // Coordinates are parsed with the invariant culture to match how they are written, so
            // "12.5" reads back the same on any machine locale.
            if (Record.Parameters.ContainsKey("X1") && double.TryParse(Record.Parameters["X1"],NumberStyles.Float,CultureInfo.InvariantCulture,out X1)) Data.X1 = X1;
            if (Record.Parameters.ContainsKey("Y1") && double.TryParse(Record.Parameters["Y1"],NumberStyles.Float,CultureInfo.InvariantCulture,out Y1)) Data.Y1 = Y1;
            if (Record.Parameters.ContainsKey("X2") && double.TryParse(Record.Parameters["X2"],NumberStyles.Float,CultureInfo.InvariantCulture,out X2)) Data.X2 = X2;
            if (Record.Parameters.ContainsKey("Y2") && double.TryParse(Record.Parameters["Y2"],NumberStyles.Float,CultureInfo.InvariantCulture,out Y2)) Data.Y2 = Y2;

            int LastEventID;
            DateTime LastEventIDCheck,LastEventIDUpdate;

            // This parse uses the current culture, while the write side uses the default integer
            // format; plain integers without group separators round-trip either way.
            if (Record.Parameters.ContainsKey("LastEventID") && int.TryParse(Record.Parameters["LastEventID"], out LastEventID)) 
                Data.LastEventID = LastEventID;

            // Dates are written and read with the invariant culture so stored values do not depend
            // on the server locale.
            if (Record.Parameters.ContainsKey("LastEventIDCheck") &&
                DateTime.TryParse(Record.Parameters["LastEventIDCheck"],CultureInfo.InvariantCulture,DateTimeStyles.None,
                out LastEventIDCheck)) Data.LastEventIDCheck = LastEventIDCheck;

            if (Record.Parameters.ContainsKey("LastEventIDUpdate") &&
                DateTime.TryParse(Record.Parameters["LastEventIDUpdate"],CultureInfo.InvariantCulture,DateTimeStyles.None,
                out LastEventIDUpdate)) Data.LastEventIDUpdate = LastEventIDUpdate;

            return Data;
        }

        /// <summary>
        /// Save a component into the database
        /// </summary>
        /// <param name="ComponentData">The component data to be saved</param>
        private void DBSaveComponent(FENROBEXSiteComponentData ComponentData)
        {
            ComponentRecord Record = new ComponentRecord();
            Record.PhysicalName = ComponentData.PhysicalName;
            // The path is set to the bare physical name, unlike the descriptor's full path, which
            // has the site name in front of it.
            Record.Path = ComponentData.PhysicalName;
            Record.ComponentType = ComponentData.ComponentType;
            Record.URL = ComponentData.URL;
            Record.Status = ComponentRecord.ComponentStatus.OK;
            // A null logical parent is stored as a null value under this key, and reading back
            // gives null again.
            Record.Parameters.Add("LogicalParent",ComponentData.LogicalParent);

            Record.Parameters.Add("X1", ComponentData.X1.ToString(CultureInfo.InvariantCulture));
            Record.Parameters.Add("Y1", ComponentData.Y1.ToString(CultureInfo.InvariantCulture));
            Record.Parameters.Add("X2", ComponentData.X2.ToString(CultureInfo.InvariantCulture));
            Record.Parameters.Add("Y2", ComponentData.Y2.ToString(CultureInfo.InvariantCulture));

            Record.Parameters.Add("LastEventID",ComponentData.LastEventID.ToString());
            Record.Parameters.Add("LastEventIDCheck",
                ComponentData.LastEventIDCheck.ToString(CultureInfo.InvariantCulture));
            Record.Parameters.Add("LastEventIDUpdate",
                ComponentData.LastEventIDUpdate.ToString(CultureInfo.InvariantCulture));

            // The same insert call serves both adding and updating a component.
            _DAL.Components.InsertComponent(Record);
        }

        /// <summary>
        /// Removes a component from the database
        /// </summary>
        /// <param name="PhysicalName">The physical name of the component to be removed</param>
        private void DBRemoveComponent(string PhysicalName)
        {
            _DAL.Components.DeleteComponent(PhysicalName);
        }
        #endregion

        public event NotifyLocalComponentsChanged__delegate eLocalComponentsChanged;
        /// <summary>
        /// This one lock covers every change to the component list, the name snapshots and the
        /// single-entry lookups.
        /// </summary>
        private readonly object _ChangeComponentListLock = new object();

        private void NotifyLocalComponentsChanged()
        {
            eLocalComponentsChanged?.Invoke();
        }

        public delegate void NotifyLocalComponentsChanged__delegate();
    }
}
