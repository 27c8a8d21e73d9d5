using System;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Base for chart data sources; holds a map from server URL to the IDs of the components read
    /// from that server.
    /// </summary>
    public abstract class ChartDataSourceBase : ICloneable
    {
        protected String _displayName;
        protected Dictionary<string, HashSet<Guid>> _serversURLsAndComponentsIDsMap;

        public ChartDataSourceBase(ChartDisplayType type)
        {
            ChartType = type;
            ID = Guid.NewGuid();
            ISNeedSendRequestForDataOnLoading = true;
            _serversURLsAndComponentsIDsMap = new Dictionary<string, HashSet<Guid>>();
        }

        /// <summary>
        /// Copy constructor for Clone overrides: the copy gets a fresh ID, its own component ID
        /// sets so edits don't reach the source, a cloned ChartDisplaySettings, and no
        /// ParentViewDataSource.
        /// </summary>
        protected ChartDataSourceBase(ChartDataSourceBase other)
        {
            ID = Guid.NewGuid();
            _displayName = other._displayName;
            ChartType = other.ChartType;
            ISNeedSendRequestForDataOnLoading = other.ISNeedSendRequestForDataOnLoading;
            _serversURLsAndComponentsIDsMap = new Dictionary<string, HashSet<Guid>>();
            // The null check allows a source whose map was never set; an empty map gives an empty
            // copy.
            if (other._serversURLsAndComponentsIDsMap != null && other._serversURLsAndComponentsIDsMap.Count > 0)
            {
                foreach (var key in other._serversURLsAndComponentsIDsMap.Keys)
                {
                    var value = other._serversURLsAndComponentsIDsMap[key];
                    _serversURLsAndComponentsIDsMap.Add(key, new HashSet<Guid>(value));
                }
            }
            if (other.ChartDisplaySettings != null)
            {
                ChartDisplaySettings = (ChartDisplaySettings)other.ChartDisplaySettings.Clone();
            }
        }

        public String DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }

        }
        public InvestigationViewDataSource ParentViewDataSource { get; set; }
        public Guid ID { get; set; }

        public ChartDisplayType ChartType { get; private set; }
        public Boolean ISNeedSendRequestForDataOnLoading { get; set; }

        /// <summary>
        /// Display settings for this data source.
        /// </summary>
        public ChartDisplaySettings ChartDisplaySettings { get; set; }

        /// <summary>
        /// Returns all of components IDs for this data source.
        /// </summary>
        public IEnumerable<Guid> GetAllComponentsIDs()
        {
            // A component listed under several servers may appear more than once here; the HashSet
            // below removes the repeats.
            List<Guid> uniqueComponentsIDs = new List<Guid>();
            foreach(var componentsIDs in _serversURLsAndComponentsIDsMap.Values)
            {
                uniqueComponentsIDs.AddRange(componentsIDs);
            }

            return new HashSet<Guid>(uniqueComponentsIDs);
        }

        /// <summary>
        /// Try to return the server URL that holds the specified component.
        /// </summary>
        public Boolean TryGetServerURL(Guid compID, out string serverURL)
        {
            serverURL = null;
            Boolean hadMissingServer = false;

            // Returns the first server found holding the component; with duplicates across
            // servers, which one wins follows dictionary enumeration order. False and a null URL
            // when no server holds it.
            foreach(var url in _serversURLsAndComponentsIDsMap.Keys)
            {
                if(_serversURLsAndComponentsIDsMap[url].Contains(compID))
                {
                    serverURL = url;
                    hadMissingServer = true;
                    break;
                }
            }

            return hadMissingServer;
        }

        /// <summary>
        /// Returns all of servers URLs for this data source.
        /// </summary>
        public IEnumerable<string> GetServersURLs()
        {
            // Copied into a list so callers don't see later changes to the map or break its
            // enumeration.
            return _serversURLsAndComponentsIDsMap.Keys.ToList();
        }

        /// <summary>
        /// Try to return all of components IDs per specified server URL for this data source.
        /// </summary>
        public Boolean TryGetServerComponents(string serverURL, out HashSet<Guid> componentsIDs)
        {
            // The set returned is the live one held by this source, so changes to it change this
            // source.
            return _serversURLsAndComponentsIDsMap.TryGetValue(serverURL, out componentsIDs);
        }

        /// <summary>
        /// Try to return the component name for specified ID.
        /// </summary>
        public Boolean TryGetComponentName(Guid compID, out string compName)
        {
            // Throws if ParentViewDataSource or its investigation source is unset. Returns false
            // when the names map is null, when the lookup fails, or when the name found is empty.
            compName = string.Empty;
            return ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null &&
                (ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(compID, out compName)
                && !string.IsNullOrEmpty(compName));
        }

        /// <summary>
        ///  This DS will fetch data from other resolution
        /// </summary>
        public virtual void SetResolution(SyncInterval resolution) { }

        /// <summary>
        /// Empty by default; derived sources that take data override it.
        /// </summary>
        public virtual void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data, PowerFactorDisplayModeEnum powerFactorDisplay)
        {

        }

        public abstract bool IsEmpty();
        public abstract void AddDataSourceItem(IDataSourceBase dataSourceItem);
        public abstract void RemoveDataSourceItem(IDataSourceBase dataSourceItem);

        public abstract object Clone();
    }
}
