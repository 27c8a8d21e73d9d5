/*
 * Holds pending component position edits for the overview views: geo-map positions as per-server
 * lists of component/location pairs, and line-diagram positions as nested dictionaries by server,
 * component and diagram, both behind IMapOverviewData. OverviewDataSource keeps one such object
 * per OverviewDataType in an array, creates it in setOverviewData and hands it out through
 * getOverviewData, which returns null until that call has been made. "Has changes" means only that
 * a collection is non-empty, so the removal methods prune emptied containers to let the flags fall
 * back to false. The flags are computed properties, so callers raise their PropertyChanged through
 * the Fire methods after editing data.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.OverviewModule.Enums;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.OverviewModule.ViewModels;

namespace FENROBEX.Client.OverviewModule.Data
{
    /// <summary>
    /// Pending geo-map locations grouped per server; HasChanges is true whenever any server entry
    /// exists.
    /// </summary>
    public class GeoMapOverviewData : IMapOverviewData
    {
        public GeoMapOverviewData()
        {
            GeoMapComponentLocations = new Dictionary<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>>();
        }

        public Dictionary<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>> GeoMapComponentLocations { get; set; }

        /// <summary>
        /// Upserts by component ID within the server's list, so each component appears at most once
        /// per server.
        /// </summary>
        public void UpdateComponentLocation(Guid componentID, ComponentLocation newLocation, ServerCompositeKey key)
        {
            List<Tuple<Guid, ComponentLocation>> list;
            // A server seen for the first time gets a new list already holding this entry, so no
            // empty list is ever stored.
            if (!GeoMapComponentLocations.TryGetValue(key, out list))
            {
                list = new List<Tuple<Guid, ComponentLocation>>();
                list.Add(new Tuple<Guid, ComponentLocation>(componentID, newLocation));
                GeoMapComponentLocations[key] = list;
            }
            else
            {
                bool add = true;
                for (int index = 0; index < list.Count; index++)
                {
                    // Tuples are immutable, so a match is replaced with a new tuple at the same
                    // index; the break stops after the first match. Example: [(A,p1)] updated with
                    // A,p2 becomes [(A,p2)], and then B,p3 gives [(A,p2),(B,p3)].
                    if (list[index].Item1 == componentID)
                    {
                        add = false;
                        list[index] = new Tuple<Guid, ComponentLocation>(list[index].Item1, newLocation);
                        break;
                    }
                }
                if (add) list.Add(new Tuple<Guid, ComponentLocation>(componentID, newLocation));
            }
        }

        /// <summary>
        /// Removes by component ID across all servers, ignoring which server the component belongs
        /// to.
        /// </summary>
        public void RemoveComponent(Guid componentID)
        {
            if (HasChanges())
            {
                // ToList builds a new flattened list, so removing from it leaves the stored lists
                // untouched; it serves only to find the first stored tuple with this ID.
                List<Tuple<Guid, ComponentLocation>> componentLocations = GeoMapComponentLocations.Values.SelectMany(x => x).ToList();
                var componentToRemove = componentLocations.FirstOrDefault(x => x.Item1 == componentID);
                if (componentToRemove != null)
                    componentLocations.Remove(componentToRemove);

                // The cast to a nullable KeyValuePair lets FirstOrDefault return null when nothing
                // matches instead of a default pair with a null key; Contains matches the same
                // tuple found above, and only the first server holding it is changed.
                KeyValuePair<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>>? serverData = GeoMapComponentLocations.Where(x => componentToRemove != null && x.Value.Contains(componentToRemove)).Select(x => (KeyValuePair<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>>?)x).FirstOrDefault();
                if(serverData != null)
                {
                    var serverKey = serverData.Value.Key;
                    serverData.Value.Value.Remove(componentToRemove);
                    // A server whose list becomes empty is dropped so that HasChanges turns false
                    // once the last entry is gone.
                    if (serverData.Value.Value.Count > 0)
                        GeoMapComponentLocations[serverKey] = serverData.Value.Value;
                    else
                        GeoMapComponentLocations.Remove(serverKey);
                }
            }
        }

        public bool HasChanges()
        {
            return GeoMapComponentLocations.Count > 0;
        }

        public void ClearChanges()
        {
            GeoMapComponentLocations.Clear();
        }
    }
    /// <summary>
    /// Pending line-diagram positions keyed server, then component, then line diagram.
    /// </summary>
    public class LineDiagramOverviewData : IMapOverviewData
    {
        /// <summary>
        /// Outer key is the server, middle key the component ID, inner key the line diagram ID.
        /// </summary>
        public Dictionary<ServerCompositeKey, Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>> ComponentLocationsOnLineDiagrams { get; set; }

        public LineDiagramOverviewData()
        {
            ComponentLocationsOnLineDiagrams = new Dictionary<ServerCompositeKey, Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>>();
        }

        public bool HasChanges()
        {
            return ComponentLocationsOnLineDiagrams.Count > 0;
        }

        public void ClearChanges()
        {
            // The null-conditional guards against the public setter having assigned null;
            // HasChanges has no such guard.
            ComponentLocationsOnLineDiagrams?.Clear();
        }

        /// <summary>
        /// IsChanged is set on the passed location object itself before it is stored, in both
        /// branches.
        /// </summary>
        public void UpdateComponentLocationOnLineDiagram(Guid lineDiagramID, Guid componentID, LineDiagramLocation newLocation, ServerCompositeKey key, bool isChanged)
        {
            Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>> dic;
            Dictionary<Guid, LineDiagramLocation> d;
            // A new server gets both nested levels created around this one entry, mirroring the
            // geo-map upsert.
            if (!ComponentLocationsOnLineDiagrams.TryGetValue(key, out dic))
            {
                dic = new Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>();
                d = new Dictionary<Guid, LineDiagramLocation>();
                d[lineDiagramID] = newLocation;
                newLocation.IsChanged = isChanged;
                dic[componentID] = d;
                ComponentLocationsOnLineDiagrams[key] = dic;
            }
            else
            {
                newLocation.IsChanged = isChanged;
                Dictionary<Guid, LineDiagramLocation> inDic;
                // A known server with an unknown component gets a new inner dictionary; otherwise
                // the diagram entry is added or overwritten.
                if (!ComponentLocationsOnLineDiagrams[key].TryGetValue(componentID, out inDic))
                {
                    inDic = new Dictionary<Guid, LineDiagramLocation>();
                    inDic[lineDiagramID] = newLocation;
                    ComponentLocationsOnLineDiagrams[key][componentID] = inDic;
                }
                else ComponentLocationsOnLineDiagrams[key][componentID][lineDiagramID] = newLocation;
            }
        }

        /// <summary>
        /// Flattens all servers into one component lookup, so a component ID shared by two servers
        /// resolves to whichever server was enumerated last. The key argument is not consulted.
        /// </summary>
        public void RemoveComponent(Guid lineDiagramID, ServerCompositeKey key, Guid componentID)
        {
            if (HasChanges())
            {
                // Values is a live view of the server dictionaries, later used to remove the
                // component from each server.
                var keys = ComponentLocationsOnLineDiagrams.Values;
                // The flattened map holds references to the stored inner dictionaries, not copies.
                Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>> dic = new Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>();
                foreach (var k in keys)
                {
                    foreach (var a in k.Keys)
                        dic[a] = k[a];
                }
                Dictionary<Guid, LineDiagramLocation> d;
                if (dic.TryGetValue(componentID, out d))
                    if (d != null)
                    {
                        // The inner dictionaries are the same instances held in
                        // ComponentLocationsOnLineDiagrams, so this removal changes the stored
                        // data.
                        d.Remove(lineDiagramID);
                        // Example: component C on diagrams D1 and D2; removing D1 leaves D2, while
                        // removing D2 too empties C, so C is removed from its server and that
                        // server is dropped if C was its last component.
                        if (d.Count == 0)
                        {
                            dic.Remove(componentID);
                            // Matching by reference removes C only from the server whose inner
                            // dictionary was actually emptied.
                            foreach (var s in keys)
                                if (s.ContainsKey(componentID) && s[componentID] == d)
                                    s.Remove(componentID);
                            // Empty server keys are collected first and removed afterwards,
                            // because removing from a Dictionary while enumerating it throws
                            // InvalidOperationException.
                            List<ServerCompositeKey> l = new List<ServerCompositeKey>();
                            foreach (var a in ComponentLocationsOnLineDiagrams)
                                if (a.Value.Count == 0)
                                    l.Add(a.Key);
                            foreach (var a in l)
                                ComponentLocationsOnLineDiagrams.Remove(a);
                        }
                    }
            }
        }
    }



    /// <summary>
    /// Holds one overview data slot per OverviewDataType, indexed by the enum's integer value;
    /// slots stay null until setOverviewData fills them.
    /// </summary>
    public class OverviewDataSource : NotificationObject
    {
        private IMapOverviewData[] _mapOverviewData;

        public OverviewDataSource()
        {
            // One slot per OverviewDataType value; the enum cast used in getOverviewData and
            // setOverviewData assumes these values run from 0 upward without gaps.
            _mapOverviewData = new IMapOverviewData[Enum.GetValues(typeof(OverviewDataType)).Length];
        }

        public bool GeoHasChanges
        {
            get
            {
                // Index 0 is read here as the geo-map slot and indexes 1 and 2 below as the
                // line-diagram and stream slots, which depends on the OverviewDataType order.
                return (_mapOverviewData[0] != null) && _mapOverviewData[0].HasChanges();
            }
        }

        public bool LineDiagHasChanges
        {
            get
            {
                // Each slot is checked for null separately because setOverviewData may have filled
                // only some of them.
                var res1 = false;
                var res2 = false;
                if (_mapOverviewData[1] != null) res1 = _mapOverviewData[1].HasChanges();
                if (_mapOverviewData[2] != null) res2 = _mapOverviewData[2].HasChanges();
                // The non-short-circuit | combines two values that were both computed above.
                return res2 | res1;
            }
        }

        public bool StreamHasChanges
        {
            get
            {
                return (_mapOverviewData[2] != null) && _mapOverviewData[2].HasChanges();
            }
        }

        public bool HasChanges
        {
            get
            {
                return GeoHasChanges || LineDiagHasChanges || StreamHasChanges;
            }
        }

        /// <summary>
        /// Returns null when setOverviewData has not yet been called for that type.
        /// </summary>
        public IMapOverviewData getOverviewData(OverviewDataType type)
        {
            // An enum value outside the array length throws IndexOutOfRangeException.
            return _mapOverviewData[(int)type];
        }

        /// <summary>
        /// Replaces any existing slot, discarding its pending changes.
        /// </summary>
        public void setOverviewData(OverviewDataType type)
        {
            // Any value not listed leaves its slot unchanged.
            switch (type)
            {
                case OverviewDataType.geoMap: { _mapOverviewData[(int)type] = new GeoMapOverviewData(); return; }
                case OverviewDataType.LineDiagram: { _mapOverviewData[(int)type] = new LineDiagramOverviewData(); return; }
                case OverviewDataType.stream: { _mapOverviewData[(int)type] = new StreamOverviewData(); return; }
            }
        }

        public void ClearChanges()
        {
            // Slots never filled stay null and are skipped.
            foreach (var c in _mapOverviewData)
            {
                if (c != null) c.ClearChanges();
            }
        }

        /// <summary>
        /// Only the per-type flags are raised here; HasChanges, which combines them, gets no
        /// notification from these methods.
        /// </summary>
        public void FireChanges()
        {
            FireGeoChanges();
            FireLineDiagChanges();
            FireStreamChanges();
        }

        public void FireGeoChanges()
        {
            RaisePropertyChanged(nameof(GeoHasChanges));
        }

        public void FireLineDiagChanges()
        {
            RaisePropertyChanged(nameof(LineDiagHasChanges));
        }

        public void FireStreamChanges()
        {
            RaisePropertyChanged(nameof(LineDiagHasChanges));
        }
    }
}
