/*
 * Looks up, lists and filters the manager's components and remote servers, which are held in
 * dictionaries keyed by Guid: local components (physical and virtual), components that need an
 * upgrade, remote components and remote servers. Each read takes the matching reader-writer lock
 * only while it looks up entries or copies them into a new list, so callers work on the copies
 * outside the lock. Methods that take a session ID pass their copied set through
 * GetComponentsOfUser, which asks the security manager for the session's permission on each
 * component. Other methods build folder paths from component or server root folders, count
 * components by brand, delete every local component while raising one event per component, and
 * report databases on a host that match no known component as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using System.IO;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Service;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Data.Common;
using FENROBEX.Security;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Component;
using System.Security.AccessControl;
using System.Data.SQLite;
using System.IO.Compression;

namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class SolsaVelsManager : FENROBEXService
    {
        #region Pusblic methods

        /// <summary>
        /// Deletes each local component in turn and raises one event per component, so a failure on
        /// one component does not stop the rest from being deleted.
        /// </summary>
        public void DeleteAllLocalComponents(Guid sessionID)
        {
            try
            {
                // The values are copied into a list first, so the loop does not enumerate the live
                // dictionary while each DeleteLocalComponent call runs.
                List<FENROBEXLocalComponent> localComponents = new List<FENROBEXLocalComponent>();
                localComponents.AddRange(this._localComponents.Values);
                // Every event below records this user name; when the session resolves to no name,
                // the name of the generated-by enum value is recorded instead.
                string userWhoCreatedTheEvent = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                if (string.IsNullOrEmpty(userWhoCreatedTheEvent))
                    userWhoCreatedTheEvent = GeneratedByEnum.FENROBEX.ToString();

                foreach (FENROBEXLocalComponent localComp in localComponents)
                {
                    // The Guid is read before the delete so that the error event in the catch can
                    // still name the component if the deletion throws.
                    Guid compGuid = localComp.CompGuid;
                    try
                    {
                        DeleteLocalComponent(localComp, true, sessionID);

                        if (string.IsNullOrEmpty(userWhoCreatedTheEvent))
                            userWhoCreatedTheEvent = GeneratedByEnum.FENROBEX.ToString();

                        // The success event uses the server Guid as its source and carries the
                        // component Guid as its only parameter string, together with the acting
                        // user.
                        SystemEvent deleteComponentEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FENROBEX_STATUS_DELETE_COMPONENT_INFO, TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { compGuid.ToString() },
                                                                           30, string.Empty, userWhoCreatedTheEvent, string.Empty, string.Empty, EventStatusEnum.Exception);

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(deleteComponentEvent);
                    }
                    catch
                    {
                        // On failure the event uses the component Guid itself as its source,
                        // passes no parameter list and records no user, and the loop continues
                        // with the next component.
                        SystemEvent deleteComponentError = new SystemEvent(compGuid, EventClass.FENROBEX_STATUS_DELETE_COMPONENT_ERROR, TelroLor.PQZDateTime.UtcNowTelroLor, 120,
                                                                           string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Exception);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(deleteComponentError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-component handling reach this catch, such as the
                // user-name lookup through the security manager, and they are thrown on to the
                // caller.
                throw ex;
            }
        }

        /// <summary>
        /// Searches the local components first. If there is no local match and
        /// isIncludeUpgradeComponents is set, it then searches the upgrade set. Last, it searches
        /// the remote components, but only when isIncludeRemoteComp is set. The local and remote
        /// locks are taken one after the other, never together. On a false result Component stays
        /// null.
        /// </summary>
        public bool TryGetComponent(Guid copmGuid, bool isIncludeUpgradeComponents, bool isIncludeRemoteComp, out SolsaVel Component)
        {
            FENROBEXLocalComponent localComp;
            Component = null;

            try
            {
                this._localComponentsLock.EnterReadLock();
                // TryGetValue sets localComp to null when the Guid is missing, and both the
                // upgrade check below and the check after the lock rely on that.
                this._localComponents.TryGetValue(copmGuid, out localComp);

                //Check if it's upgraded component
                if (localComp == null && isIncludeUpgradeComponents && this._needToUpgradeComponents.TryGetValue(copmGuid, out localComp))
                {
                    Component = localComp;
                    return true;
                }
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            // Reached with a non-null value only for a plain local hit; an upgrade-set hit has
            // already returned inside the try.
            if (localComp != null)
            {
                Component = localComp;
                return true;
            }

            // With isIncludeRemoteComp false, a Guid that is only known remotely gives false here.
            if (isIncludeRemoteComp)
            {
                FENROBEXRemoteComponent remoteComp = null;

                try
                {
                    this._remoteComponentsLock.EnterReadLock();
                    this._remoteComponents.TryGetValue(copmGuid, out remoteComp);
                }
                finally
                {
                    this._remoteComponentsLock.ExitReadLock();
                }

                if (remoteComp != null)
                {
                    Component = remoteComp;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the local components, without the upgrade set and without remote components.
        /// Returns true even when the match cannot be cast to FENROBEXLocalComponent, in which case
        /// localComponent is left null.
        /// </summary>
        public bool TryGetLocalComponent(Guid copmGuid, out FENROBEXLocalComponent localComponent)
        {
            localComponent = null;
            SolsaVel comp;
            bool existInLocalComponents = TryGetComponent(copmGuid, false, false, out comp);
            if (existInLocalComponents)
                localComponent = comp as FENROBEXLocalComponent;

            return existInLocalComponents;
        }

        /// <summary>
        /// Searches only the local components. It returns true for any local hit, including a
        /// virtual component, and in that case physicalComponent stays null. Callers must check the
        /// out value, not just the result. The upgrade set and the remote components are not
        /// searched.
        /// </summary>
        public bool TryGetPhysicalComponent(Guid copmGuid, out FENROBEXPhysicalComponent physicalComponent)
        {
            physicalComponent = null;
            FENROBEXLocalComponent localComp;
            try
            {
                this._localComponentsLock.EnterReadLock();
                this._localComponents.TryGetValue(copmGuid, out localComp);

                if (localComp != null)
                {
                    physicalComponent = localComp as FENROBEXPhysicalComponent;
                    return true;
                }
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// TryGetValue leaves remoteComponent null when the Guid is absent. The method reports true
        /// only for a non-null entry.
        /// </summary>
        public bool TryGetRemoteComponent(Guid copmGuid, out FENROBEXRemoteComponent remoteComponent)
        {
            try
            {
                this._remoteComponentsLock.EnterReadLock();
                this._remoteComponents.TryGetValue(copmGuid, out remoteComponent);
            }
            finally
            {
                this._remoteComponentsLock.ExitReadLock();
            }

            if (remoteComponent != null)
                return true;

            return false;
        }

        /// <summary>
        /// Searches the local components and then the remote ones, but not the upgrade set. Returns
        /// null when nothing matches.
        /// </summary>
        public SolsaVel GetComponent(Guid copmGuid)
        {
            SolsaVel component;

            TryGetComponent(copmGuid, false, true, out component);
            return component;
        }

        /// <summary>
        /// Returns null both when the Guid is not local and when the local component found is not
        /// physical, for example a virtual one.
        /// </summary>
        public FENROBEXPhysicalComponent GetPhysicalComponent(Guid copmGuid)
        {
            FENROBEXLocalComponent localComp;

            TryGetLocalComponent(copmGuid, out localComp);
            return localComp as FENROBEXPhysicalComponent;
        }

        /// <summary>
        /// return all physical and virtual components.
        /// </summary>
        /// <param name="includeDirectToDeviceComponents">true included all physical components, false inclued only indexing physical components</param>
        public List<FENROBEXLocalComponent> GetVirtualAndPhysicalComponents(bool includeDirectToDeviceComponents = false)
        {
            List<FENROBEXLocalComponent> _localComp = new List<FENROBEXLocalComponent>();

            try
            {
                this._localComponentsLock.EnterReadLock();

                // Example: local components V (virtual), P1 (physical, directed to the device) and
                // P2 (physical, not directed). By default the result is V and P2. With the flag
                // set it is all three.
                if (includeDirectToDeviceComponents == false)
                {
                    foreach (var item in _localComponents.Values)
                    {
                        var compPhy = item as FENROBEXPhysicalComponent;
                        // The condition keeps every component that is not physical, and keeps a
                        // physical one only when it is not directed to the device.
                        if ((compPhy != null && compPhy.IsComponentDirectedToDevice == false) || compPhy == null)
                        {
                            _localComp.Add(item);
                        }
                    }
                }
                else
                    _localComp.AddRange(_localComponents.Values);
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            return _localComp;
        }

        /// <summary>
        /// Searches only the remote components and returns null when the Guid is absent. It is the
        /// same lookup as TryGetRemoteComponent but without the bool result.
        /// </summary>
        public FENROBEXRemoteComponent GetRemoteComponent(Guid copmGuid)
        {
            FENROBEXRemoteComponent component;

            try
            {
                this._remoteComponentsLock.EnterReadLock();
                this._remoteComponents.TryGetValue(copmGuid, out component);
            }
            finally
            {
                this._remoteComponentsLock.ExitReadLock();
            }

            if (component != null)
                return component;

            return null;
        }

        public List<SolsaVel> GetComponentsWithExistingConfigurationAndValue(ObjectType componentType, ConfigurationParameterAndValueContainer filterConfigurations, Guid sessionID)
        {
            // The permission filtering already happens inside GetComponents for every type except
            // SelectedComponents, so unlike the sibling method the result is not passed through
            // GetComponentsOfUser again.
            List<SolsaVel> allComponents = GetComponents(componentType, filterConfigurations, sessionID);
            // A component is kept only if, for every parameter in the filter container, its last
            // configuration has status OK and its string form equals the filter value's string
            // form. That includes ComponentGuidsFilter when the container holds one.
            List<SolsaVel> componentsFiltered = new List<SolsaVel>();
            bool skipComponent = true;
            foreach (SolsaVel comp in allComponents)
            {
                skipComponent = false;
                // With an empty filter container this loop never runs, so skipComponent stays
                // false and every component from GetComponents is kept.
                foreach (var confPeram in filterConfigurations)
                {
                    var confValue = comp.GetLastConfiguration(confPeram.ConfigurationParameter);
                    var filterConf = filterConfigurations.GetConfigurationValue(confPeram.ConfigurationParameter);
                    // A missing or failed configuration rejects the component before any value
                    // comparison. Example: with the filter Location, a component whose Location
                    // status is not OK is skipped even if its value would have matched.
                    if (confValue.Status != PQZStatus.OK)
                    {
                        skipComponent = true;
                        break;
                    }

                    // The comparison uses the ToString output of both sides, so the match depends
                    // on each value type's string formatting rather than on typed equality.
                    if (confValue.ToString() != filterConf.ToString())
                    {
                        skipComponent = true;
                        break;
                    }
                }

                if (skipComponent == false)
                    componentsFiltered.Add(comp);
            }

            return componentsFiltered;
        }

        /// <summary>
        /// Like the method above, but it checks only that each filter parameter has an OK last
        /// configuration on the component; the filter values themselves are ignored. The result
        /// then goes through GetComponentsOfUser. For SelectedComponents this is the only
        /// permission check; for the other types it is a second pass over a list that is already
        /// filtered.
        /// </summary>
        public List<SolsaVel> GetComponentsWithExistingConfiguration(ObjectType componentType, ConfigurationParameterAndValueContainer filterByConfigurations, Guid sessionID)
        {
            List<SolsaVel> allComponents = GetComponents(componentType, filterByConfigurations, sessionID);
            List<SolsaVel> componentsFiltered = new List<SolsaVel>();
            bool skipComponent = true;
            foreach (SolsaVel comp in allComponents)
            {
                skipComponent = false;
                // Only the parameter keys of the filter container are used here, and an empty
                // container keeps every component.
                foreach (var item in filterByConfigurations.GetAllConfigurationsParameter())
                {
                    if (comp.GetLastConfiguration(item).Status != PQZStatus.OK)
                    {
                        skipComponent = true;
                        break;
                    }
                }

                if (skipComponent == false)
                    componentsFiltered.Add(comp);
            }

            return GetComponentsOfUser(sessionID, componentsFiltered);
        }

        /// <summary>
        /// Chooses the source set by componentType. Every branch except SelectedComponents is already
        /// limited to components the session can read. Unsupported types throw
        /// NotSupportedException.
        /// </summary>
        public List<SolsaVel> GetComponents(ObjectType componentType, ConfigurationParameterAndValueContainer filterConfigurations, Guid sessionID)
        {
            // This empty list is the one the SelectedComponents branch fills. Every other branch
            // replaces it.
            List<SolsaVel> comps = new List<SolsaVel>();
            switch (componentType)
            {
                case ObjectType.physicalComponents:
                    comps = GetPhysicalComponentsAsSolsaVel(sessionID);
                    break;
                case ObjectType.VirtualComponents:
                    comps = GetVirtualComponentsAsSolsaVel(sessionID);
                    break;
                case ObjectType.PhysicalAndVirtualComponents:
                    comps = GetPhysicalAndVirtualComponentsAsSolsaVel(sessionID);
                    break;
                case ObjectType.RemoteComponents:
                    comps = GetRemoteComponentsAsFENROBEXComponen(sessionID);
                    break;
                case ObjectType.AllComponents:
                    comps = GetAllComponentsByCurrentSession(sessionID);
                    break;
                // Each string in ComponentGuidsFilter is parsed and looked up in the local,
                // upgrade and remote sets. Strings that do not parse and Guids that are not found
                // are skipped without error. A Guid that appears twice in the filter is added
                // twice. If the container has no such filter, the result is empty.
                case ObjectType.SelectedComponents:
                    {
                        ListValuesContainer<string> componenntsGuids;
                        if (filterConfigurations.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ComponentGuidsFilter, out componenntsGuids))
                        {
                            foreach (string comp in componenntsGuids)
                            {
                                Guid compGuid;
                                SolsaVel component;
                                if (Guid.TryParse(comp, out compGuid) && TryGetComponent(compGuid, true, true, out component))
                                    comps.Add(component);
                            }
                        }
                    }
                    break;
                // Keeps the session's readable components whose last Location configuration has
                // status OK and whose first two entries are both real numbers. Example: [12.5,
                // 40.1] is kept, while [12.5, NaN] is dropped.
                case ObjectType.AllComponentsWithCoordinates:
                    comps = new List<SolsaVel>();
                    foreach (var item in GetAllComponentsByCurrentSession(sessionID))
                    {
                        // Any exception while a component's location is read is swallowed and that
                        // component is left out. This covers a value that is not a list of
                        // doubles, which makes the as-cast give null, and a list with fewer than
                        // two entries.
                        try
                        {
                            var location = item.GetLastConfiguration(StandardConfigurationEnum.Location);
                            if (location.Status == PQZStatus.OK)
                            {
                                var locationvalue = location.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                                if (!double.IsNaN(locationvalue.Value[0]) && !double.IsNaN(locationvalue.Value[1]))
                                {
                                    comps.Add(item);
                                }
                            }
                        }
                        catch { }
                    }
                    break;
                default:
                    // Any ObjectType not listed above ends here, and GetComponents returns no list
                    // for it.
                    throw new NotSupportedException();
            }

            return comps;
        }

        /// <summary>
        /// Combines GetAllComponents with the permission filter; used by the AllComponents and
        /// AllComponentsWithCoordinates branches.
        /// </summary>
        private List<SolsaVel> GetAllComponentsByCurrentSession(Guid sessionID)
        {
            List<SolsaVel> allComps = GetAllComponents();
            return GetComponentsOfUser(sessionID, allComps);
        }

        /// <summary>
        /// Copies the local components and then the remote ones, each under its own lock with the
        /// first lock released before the second is taken. Because of that the two halves are not
        /// read at one instant. The upgrade set is not included and no permission check is applied.
        /// </summary>
        public List<SolsaVel> GetAllComponents()
        {
            List<SolsaVel> allComps = new List<SolsaVel>();

            try
            {
                this._localComponentsLock.EnterReadLock();
                allComps.AddRange(this._localComponents.Values);
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            try
            {
                this._remoteComponentsLock.EnterReadLock();
                allComps.AddRange(this._remoteComponents.Values);
            }
            finally
            {
                this._remoteComponentsLock.ExitReadLock();
            }

            return allComps;
        }

        /// <summary>
        /// Returns only the physical local components. Device-directed ones are included only when
        /// includeDirectToDeviceComponents is true. With the flag true the condition keeps every
        /// physical component; with it false, only those whose IsComponentDirectedToDevice is
        /// false.
        /// </summary>
        public List<FENROBEXPhysicalComponent> GetPhysicalComponents(bool includeDirectToDeviceComponents = false)
        {
            List<FENROBEXPhysicalComponent> physicalComponents = new List<FENROBEXPhysicalComponent>();
            try
            {
                this._localComponentsLock.EnterReadLock();


                foreach (var item in this._localComponents.Values)
                {
                    var physicalComponent = item as FENROBEXPhysicalComponent;
                    if (physicalComponent != null)
                    {
                        if (includeDirectToDeviceComponents || (includeDirectToDeviceComponents == false && physicalComponent.IsComponentDirectedToDevice == false))
                            physicalComponents.Add(physicalComponent);
                    }
                }
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            return physicalComponents;
        }

        /// <summary>
        /// Takes all local components, including device-directed physical ones, unlike the default
        /// call of GetVirtualAndPhysicalComponents, and then keeps those the session can read.
        /// </summary>
        public List<SolsaVel> GetPhysicalAndVirtualComponentsAsSolsaVel(Guid sessionID)
        {
            List<SolsaVel> localComp = new List<SolsaVel>();
            try
            {
                this._localComponentsLock.EnterReadLock();

                localComp.AddRange(_localComponents.Values);
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            return GetComponentsOfUser(sessionID, localComp);
        }

        public List<SolsaVel> GetPhysicalComponentsAsSolsaVel(Guid sessionID)
        {
            // Takes only the physical local components, including those directed to the device.
            List<SolsaVel> physicalComponents = GetPhysicalComponents(true).Cast<SolsaVel>().ToList();
            return GetComponentsOfUser(sessionID, physicalComponents);
        }

        public List<SolsaVel> GetVirtualComponentsAsSolsaVel(Guid sessionID)
        {
            // Keeps the local components whose runtime type is FENROBEXVirtualComponent or derives
            // from it, then applies the session's permissions.
            List<SolsaVel> virtualComponents = new List<SolsaVel>();
            try
            {
                this._localComponentsLock.EnterReadLock();

                virtualComponents.AddRange(this._localComponents.Values.Where(p => p is FENROBEXVirtualComponent).Cast<SolsaVel>());
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }

            return GetComponentsOfUser(sessionID, virtualComponents);
        }

        /// <summary>
        /// Keeps only the components for which the session has Write or Read (as the security manager
        /// gives them). A component whose permission level cannot be resolved is dropped.
        /// </summary>
        private List<SolsaVel> GetComponentsOfUser(Guid sessionID, List<SolsaVel> components)
        {
            // The output keeps the input order. Components are only dropped, never added or
            // reordered.
            List<SolsaVel> comps = new List<SolsaVel>();
            foreach (var component in components)
            {
                PermissionLevel componentPermissionLevel;
                if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID, component.CompGuid, out componentPermissionLevel))
                    if (componentPermissionLevel == PermissionLevel.Write || componentPermissionLevel == PermissionLevel.Read)
                        comps.Add(component);
            }

            return comps;
        }

        /// <summary>
        /// Copies every remote component with no permission filtering; the session-aware variant is
        /// GetRemoteComponentsAsFENROBEXComponen.
        /// </summary>
        public List<FENROBEXRemoteComponent> GetRemoteComponents()
        {
            List<FENROBEXRemoteComponent> comps = new List<FENROBEXRemoteComponent>();

            try
            {
                this._remoteComponentsLock.EnterReadLock();
                comps.AddRange(this._remoteComponents.Values);
            }
            finally
            {
                this._remoteComponentsLock.ExitReadLock();
            }

            return comps;
        }

        /// <summary>
        /// The remote components are copied under the remote lock and then filtered by the
        /// session's permissions after the lock is released.
        /// </summary>
        public List<SolsaVel> GetRemoteComponentsAsFENROBEXComponen(Guid sessionID)
        {
            List<SolsaVel> comps = new List<SolsaVel>();

            try
            {
                this._remoteComponentsLock.EnterReadLock();

                comps.AddRange(this._remoteComponents.Values);
            }
            finally
            {
                this._remoteComponentsLock.ExitReadLock();
            }

            return GetComponentsOfUser(sessionID, comps);
        }

        /// <summary>
        /// Returns the underlying collection itself rather than a copy, so a caller that enumerates
        /// it sees any later changes made to it.
        /// </summary>
        public IEnumerable<Guid> GetNoDataBaseComponents()
        {
            return _componentsNoDataBase;
        }

        public List<Tuple<Guid, string>> GetNeedUpgradeComponents()
        {
            List<Tuple<Guid, string>> needUpgradeComponentsInfo = new List<Tuple<Guid, string>>();
            // The upgrade set is copied to a list before the loop, so the names are read from a
            // snapshot of the entries.
            List<KeyValuePair<Guid, FENROBEXLocalComponent>> needUpgradeComponents = this._needToUpgradeComponents.ToList();

            foreach (KeyValuePair<Guid, FENROBEXLocalComponent> component in needUpgradeComponents)
            {
                // Each entry becomes a pair of its key Guid and its ComponentFriendlyName
                // configuration.
                string componentName = component.Value.GetLastConfiguration<string>(StandardConfigurationEnum.ComponentFriendlyName);
                Tuple<Guid, string> tup = new Tuple<Guid, string>(component.Key, componentName);
                needUpgradeComponentsInfo.Add(tup);
            }

            return needUpgradeComponentsInfo;
        }

        /// <summary>
        /// Scans the local and remote components together and returns the Guid and friendly name of
        /// each one marked as blacklisted. An exception for one component leaves that component out
        /// instead of failing the whole list.
        /// </summary>
        public List<Tuple<Guid, string>> GetBlackedListComponents()
        {
            List<Tuple<Guid, string>> blackCompsInfo = new List<Tuple<Guid, string>>();
            List<SolsaVel> allComps = GetAllComponents();

            foreach (SolsaVel component in allComps)
            {
                try
                {
                    if (component.IsInBlackList == true)
                    {
                        string componentName = component.GetLastConfiguration<string>(StandardConfigurationEnum.ComponentFriendlyName);
                        Tuple<Guid, string> tup = new Tuple<Guid, string>(component.CompGuid, componentName);
                        blackCompsInfo.Add(tup);
                    }
                }
                catch (Exception)
                {
                }
            }

            return blackCompsInfo;
        }

        /// <summary>
        /// Compares serial numbers case-insensitively by upper-casing both sides. Every physical
        /// component is searched, including device-directed ones, and the first match in dictionary
        /// order wins. Components without a readable Seral configuration are skipped.
        /// </summary>
        public bool TryGetComponentFromSerialNumber(string serialNumber, out FENROBEXPhysicalComponent compBySeral)
        {
            compBySeral = null;
            foreach (var physicalComp in GetPhysicalComponents(true))
            {
                if (physicalComp.TryGetLastConfiguration<string>(StandardConfigurationEnum.Seral, out string serial))
                {
                    if (serialNumber.ToUpper() == serial.ToUpper())
                    {
                        compBySeral = physicalComp;
                        return true;
                    }
                }
            }

            return false;
        }

        #region  Servers

        /// <summary>
        /// For each directly connected server, adds the server and then whatever its own
        /// GetAllRemoteServers returns. The order is one server, then its results, then the next
        /// server. The read lock stays held during those nested calls.
        /// </summary>
        public List<FENROBEXRemoteServer> GetAllRemoteServers()
        {
            List<FENROBEXRemoteServer> allRemoteServers = new List<FENROBEXRemoteServer>();
            try
            {
                this._remoteServerOfDirectlyConnectedLock.EnterReadLock();

                foreach (FENROBEXRemoteServer remoteServer in this._remoteServersDirectlyConnected.Values)
                {
                    allRemoteServers.Add(remoteServer);
                    allRemoteServers.AddRange(remoteServer.GetAllRemoteServers());
                }
            }
            finally
            {
                this._remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }

            return allRemoteServers;
        }

        public List<FENROBEXRemoteServer> GetDirectlyConnectedRemoteServers()
        {
            List<FENROBEXRemoteServer> allRemoteServers = new List<FENROBEXRemoteServer>();
            try
            {
                this._remoteServerOfDirectlyConnectedLock.EnterReadLock();

                allRemoteServers.AddRange(this._remoteServersDirectlyConnected.Values);
            }
            finally
            {
                this._remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }

            return allRemoteServers;
        }

        /// <summary>
        /// Collects the keys of the directly connected servers and then the keys of the servers
        /// known through them, each read under its own lock. No duplicates are removed.
        /// </summary>
        public List<Guid> GetAllRemoteServersIDs()
        {
            List<Guid> remoteServersGuid = new List<Guid>();
            try
            {
                this._remoteServerOfDirectlyConnectedLock.EnterReadLock();
                remoteServersGuid.AddRange(this._remoteServersDirectlyConnected.Keys);
            }
            finally
            {
                this._remoteServerOfDirectlyConnectedLock.ExitReadLock();
            }

            try
            {
                this._remoteServersOfRemoteServersLock.EnterReadLock();
                remoteServersGuid.AddRange(this._remoteServersOfRemoteServers.Keys);
            }
            finally
            {
                this._remoteServersOfRemoteServersLock.ExitReadLock();
            }

            return remoteServersGuid;
        }

        #endregion Servers

        #region Foldres

        /// <summary>
        /// The per-component folder getters only combine the component's RootFolder with a
        /// folder-name constant; unlike the server-level getters further down, they do not create
        /// the directory.
        /// </summary>
        public string GetIncomingFolderPath(FENROBEXPhysicalComponent physicalcomp)
        {
            return Path.Combine(physicalcomp.RootFolder, INCOMING_FOLDER);
        }

        public string GetIncoming2FolderPath(FENROBEXPhysicalComponent physicalcomp)
        {
            return Path.Combine(physicalcomp.RootFolder, INCOMING2_FOLDER);
        }

        /// <summary>
        /// A non-empty BackupPath configuration is returned as it is. Otherwise the backup folder
        /// is built under the component's RootFolder. A failed lookup and an empty value both lead
        /// to the default path.
        /// </summary>
        public string GetBackupFolderPath(FENROBEXPhysicalComponent physicalcomp)
        {
            string backupPath = string.Empty;
            physicalcomp.TryGetLastConfiguration<string>(StandardConfigurationEnum.BackupPath, out backupPath);
            if (string.IsNullOrEmpty(backupPath))
            {
                return Path.Combine(physicalcomp.RootFolder, BACKUP_FOLDER);
            }
            else
                return backupPath;
        }

        public string GetBadFileFolderPath(FENROBEXPhysicalComponent physicalcomp)
        {
            return Path.Combine(physicalcomp.RootFolder, BAD_FILES_FOLDER);
        }

        public string GetTempFolderPath(FENROBEXPhysicalComponent physicalcomp)
        {
            return Path.Combine(physicalcomp.RootFolder, TEMP_FOLDER);
        }

        public string GetTempFolderPath(FENROBEXVirtualComponent comp)
        {
            return Path.Combine(comp.RootFolder, TEMP_FOLDER);
        }

        public string GetDBFolderPath(FENROBEXPhysicalComponent physicalComp)
        {
            return Path.Combine(physicalComp.RootFolder, DB_FOLDER);
        }

        /// <summary>
        /// Builds the reports path under the current server's root folder without creating the
        /// directory, unlike the three getters that follow.
        /// </summary>
        public string GetReportFolderPath()
        {
            return Path.Combine(this.GetServerRootFolder(FENROBEXGlobalConfigurations.Instance.ServerGuid), REPORTS_FOLDER);
        }

        /// <summary>
        /// Creates the folder when it is missing before returning it. Directory.CreateDirectory
        /// also creates any missing parent folders.
        /// </summary>
        public string GetTempFolderPath()
        {
            var dir = Path.Combine(this.GetServerRootFolder(FENROBEXGlobalConfigurations.Instance.ServerGuid), TEMP_FOLDER);
            if (Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public string GetLineDiagramsFolderPath()
        {
            var dir = Path.Combine(this.GetServerRootFolder(FENROBEXGlobalConfigurations.Instance.ServerGuid), LINE_DIAGRAMS_FOLDER);
            if (Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public string GetElectricDiagramsFolderPath()
        {
            var dir = Path.Combine(this.GetServerRootFolder(FENROBEXGlobalConfigurations.Instance.ServerGuid), ELECTRIC_DIAGRAMS_FOLDER);
            if (Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        #endregion Foldres 

        #endregion Pusblic methods

        #region Private methods

        /// <summary>
        /// Counts only local components that are not under investigation and that either have data
        /// fetching enabled or are push components, and splits them by IsInnerBrand. Example: one
        /// component under investigation (ignored), one inner-brand component with fetching
        /// enabled, one other-brand push component, and one inner-brand component with neither,
        /// which gives 1 and 1.
        /// </summary>
        public void GetNumberOfComponentsType(out int innerrBrandComponentsCount, out int otherBrandComponentsCount)
        {
            innerrBrandComponentsCount = 0;
            otherBrandComponentsCount = 0;
            try
            {
                this._localComponentsLock.EnterReadLock();


                foreach (FENROBEXLocalComponent component in this._localComponents.Values)
                {
                    if (!(bool)component.IsInvestigation)
                        if ((bool)component.IsComponentEnableFetchData || component.IsPushComponent())
                        {
                            if (component.IsInnerBrand == true)
                                innerrBrandComponentsCount++;
                            else
                                otherBrandComponentsCount++;
                        }
                }
            }
            finally
            {
                this._localComponentsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Finds component databases that exist in storage but match no component known to this
        /// server, and returns their friendly names and activation dates as XML. The storage is the
        /// database host for MSSqlServer and MySQL, and the SQLite files for SQLite.
        /// </summary>
        public string GetNotInServerComponentsInfo(ConfigurationParameterAndValueContainer configurations)
        {
            List<ComponentInfo> compsInfo = null;
            // Each database found is queried for just these two parameters, the friendly name and
            // the activation date.
            ConfigurationParameterBase compNameConPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.ComponentFriendlyName];
            ConfigurationParameterBase compCreateDateConPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.ComponentActivateDate];
            List<ConfigurationParameterBase> requiredConfigurationParams = new List<ConfigurationParameterBase>()
                                                                            { compNameConPar,compCreateDateConPar};
            try
            {
                // If DataBaseOwner does not parse, dbType keeps the enum's default value and the
                // branches below are chosen from that value.
                Enum.TryParse<DataBaseType>(configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseOwner), out DataBaseType dbType);
                if (dbType != DataBaseType.SQLite)
                {
                    string hostName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseHost);
                    string userName = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseUserName);
                    string userPass = configurations.GetConfigurationValue<string>(StandardConfigurationEnum.DataBasePassword);
                    // Only MSSqlServer and MySQL are queried here. For any other non-SQLite type
                    // compsInfo stays null and is passed on to the XML builder as it is.
                    if (dbType == DataBaseType.MSSqlServer || dbType == DataBaseType.MySQL)
                    {
                        string connectedHostName;
                        bool isWindowsSecurity = false;
                        // The three optional flags default to false when they are not configured.
                        configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBaseIsWindowsSecurity, out isWindowsSecurity);

                        bool removeNetServices;
                        configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBaseRemoveNetServices, out removeNetServices);

                        bool verifyDBCertificate;
                        configurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DataBaseVerifyServerCertificate, out verifyDBCertificate);

                        // The manager also returns the host name it actually connected to, and
                        // that name is used for the follow-up info query.
                        List<string> databases = FENROBEXDataBaseManager.Instance.GetAllComponentsNamesInHost(dbType, hostName, userName, userPass,
                                                                                                         isWindowsSecurity, removeNetServices, verifyDBCertificate, out connectedHostName);

                        List<string> existingNotInHostNames = new List<string>();
                        foreach (var database in databases)
                        {
                            Guid guidFromDB;
                            // The first five characters of each database name are dropped and the
                            // rest is parsed as a Guid. Names whose remainder is not a Guid are
                            // ignored.
                            if (Guid.TryParse(database.Substring(5), out guidFromDB))
                            {
                                // A database is reported only when its Guid is in none of the
                                // three sets: local components, remote components and components
                                // without a database.
                                if (this._localComponents.ContainsKey(guidFromDB) == false &&
                                    this._remoteComponents.ContainsKey(guidFromDB) == false &&
                                    this._componentsNoDataBase.Contains(guidFromDB) == false)
                                {
                                    existingNotInHostNames.Add(database);
                                }
                            }
                        }
                        compsInfo = FENROBEXDataBaseManager.Instance.GetComponentInfo(dbType, existingNotInHostNames, connectedHostName, requiredConfigurationParams);
                    }
                }
                else
                {
                    // With a configured SQLite root folder, that directory is scanned. Otherwise
                    // the file names from GetExistingComponentsSQLite are passed on, reduced to
                    // their name without the directory.
                    if (configurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.SQLiteRootFolder, out string sqlRoot))
                    {
                        compsInfo = GetExistingComponentsSQLiteFromDirectory(sqlRoot, requiredConfigurationParams);
                    }
                    else
                    {
                        List<string> namesNotInHost = new List<string>();
                        foreach (var fileName in GetExistingComponentsSQLite())
                        {
                            string name = new FileInfo(fileName).Name;
                            namesNotInHost.Add(name);
                        }

                        compsInfo = FENROBEXDataBaseManager.Instance.GetComponentInfo(DataBaseType.SQLite, namesNotInHost, null, requiredConfigurationParams);
                    }
                }
            }
            catch (Exception ex)
            {
                // An ErrorException is thrown on unchanged. Any other exception is wrapped as
                // DBHostNameNotValid and keeps the original message.
                if (ex is ErrorException)
                    throw ex;
                else
                    throw new ErrorException(PQZStatus.DBHostNameNotValid, ex.Message);
            }

            return ServerComponentInfoUtil.GetXMLComponentsInfoString(compsInfo, true);
        }

        #endregion Private methods
    }
}
