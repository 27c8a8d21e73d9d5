/*
 * Keeps one process-wide record of per-root-server tag settings (tag map, hierarchy flag and
 * secondary-server flag), keyed by server URL. On first use it rebuilds the record from an XML
 * string held by the client workspace, then listens for server events: removing a root server
 * drops its entry and re-saves, and a tag map update triggers a validation call. SetTagHierarchy
 * is the write path for callers; it updates an entry, writes the whole record back to the
 * workspace as XML, and may publish a change event. Map access goes through one lock, while saving
 * and validation run outside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.Tags;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.CommonUI.Utils;
using FENROBEX.PQZxml;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using System.Xml;

using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Data.Tags
{
    public class TagManager
    {
        /// <summary>
        /// Runs once, on first use of the type; because the private constructor pulls services from
        /// ServiceLocator and reads the workspace, both must be ready before TagManager is first
        /// touched.
        /// </summary>
        static TagManager()
        {
            Instance = new TagManager();
        }

        public static TagManager Instance
        {
            get;
            private set;
        }

        private IEventAggregator _eventAggregator;
        Dictionary<String, ServerWithTags> _serversMap;
        private IDataService _dataService;
        /// <summary>
        /// Guards every read and write of _serversMap; saving and event publishing run after it is
        /// released.
        /// </summary>
        private Object _lock = null;

        private TagManager()
        {
            _lock = new Object();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _serversMap = new Dictionary<string, ServerWithTags>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();
            // Loading happens before the subscription below, so the map already holds the saved
            // entries when the first server event arrives.
            LoadTags();
            UseTagsSynchronization = FENROBEXClientWorkspace.Instance.UseTagsSynchronization;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerChanged);
        }


        /// <summary>
        /// Handles only root servers, those without a ParentServerKey. A removal deletes the entry
        /// stored under the server's root URL and persists the result; a tag map update looks up
        /// the entry and validates it. Other event types are ignored, and any exception is logged
        /// and swallowed.
        /// </summary>
        private void OnServerChanged(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args is ServerRemovedEventArgs)
                {
                    ServerRemovedEventArgs srea = args as ServerRemovedEventArgs;
                    if (!srea.ParentServerKey.HasValue)
                    {
                        lock (_lock)
                        {
                            ServerWithTags sop;
                            if (_serversMap.TryGetValue(srea.ServerKey.RootURL, out sop))
                            {
                                _serversMap.Remove(srea.ServerKey.RootURL);
                            }
                        }
                        // Saving runs after the lock is released and also when no entry was found,
                        // which just rewrites the unchanged record.
                        SaveTagsToWorkspace();
                    }                   
                }
                else if (args is TagMapUpdatedEventArgs)
                {
                    TagMapUpdatedEventArgs taus = args as TagMapUpdatedEventArgs;
                    if (!taus.ParentServerKey.HasValue)
                    {
                        ServerWithTags s;
                        Boolean found;
                        // Only the lookup is done under the lock; validation runs outside it.
                        lock (_lock)
                        {
                            found = _serversMap.TryGetValue(args.ServerKey.RootURL, out s);
                        }
                        if (found)
                        {
                            ValidateTagsOfServer(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        /// <summary>
        /// Looks up the root server for the stored URL through the data service and reads its Tags;
        /// a lookup failure is logged and does not reach the caller.
        /// </summary>
        private void ValidateTagsOfServer(ServerWithTags st)
        {
            try
            {
                Server s = _dataService.GetRootServerByURL(st.ServerURL);
                if (s != null)
                {
                    var tm = s.Tags;
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }

        }

        /// <summary>
        /// A null or empty workspace string leaves the map empty; parse errors are logged, so the
        /// manager still starts.
        /// </summary>
        private void LoadTags()
        {
            try
            {
                if (!String.IsNullOrEmpty(FENROBEXClientWorkspace.Instance.Tags))
                {
                    ReadTagsFromXML(FENROBEXClientWorkspace.Instance.Tags);
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }
        }

        /// <summary>
        /// Scans the whole document for ServerWithTags elements. Elements without a URL are
        /// skipped, a missing or unparsable flag defaults to false, and a later element with the
        /// same URL overwrites an earlier one because the indexer is used.
        /// </summary>
        private void ReadTagsFromXML(String tags)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(tags)))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            if (reader.Name == "ServerWithTags")
                            {
                                String url = reader.GetAttribute("URL");
                                if (!String.IsNullOrEmpty(url))
                                {
                                    String isTagHierarchy = reader.GetAttribute("IsTagHierarchy");
                                    Boolean useTagHierarchy = false;
                                    Boolean.TryParse(isTagHierarchy, out useTagHierarchy);
                                    Boolean showSecondaryServers = false;
                                    String strShowSecondaryServers = reader.GetAttribute("ShowSecondaryServers");
                                    if (!String.IsNullOrEmpty(strShowSecondaryServers))
                                    {
                                        Boolean.TryParse(strShowSecondaryServers, out showSecondaryServers);
                                    }
                                    // The entry starts with an empty map, so it stays usable even
                                    // if ReadTags finds no tag data.
                                    ServerWithTags swt = new ServerWithTags(url, new SortedTagMap());
                                    swt.IsTagHierarchy = useTagHierarchy;
                                    swt.ShowSecondaryServers = showSecondaryServers;

                                    // ReadTags advances the shared reader to this element's end
                                    // tag, so the outer loop resumes with the next sibling.
                                    ReadTags(reader, swt);
                                    lock (_lock)
                                    {
                                        _serversMap[url] = swt;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }


        }

        /// <summary>
        /// Reads forward until the closing ServerWithTags tag. For a Tags or TagsOrder start
        /// element, one extra Read moves onto its text node, whose Value is the stored string. The
        /// map is rebuilt only when both strings are non-empty; otherwise the server keeps its
        /// empty map.
        /// </summary>
        private void ReadTags(XmlReader reader, ServerWithTags server)
        {
            String strTags = String.Empty;
            String strTagOrder = String.Empty;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "ServerWithTags")
                    {
                        break;
                    }
                    continue;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Tags")
                    {
                        reader.Read();
                        strTags = reader.Value;
                        continue;
                    }
                    if (reader.Name == "TagsOrder")
                    {
                        reader.Read();
                        strTagOrder = reader.Value;
                        continue;
                    }
                }
            }

            if (!String.IsNullOrEmpty(strTags) && !String.IsNullOrEmpty(strTagOrder))
            {
                // The Tags text was escaped when written by WriteElementString and comes back
                // unescaped, so an inner string such as "<a/>" is stored as "&lt;a/&gt;" and read
                // back as "<a/>".
                TagMap tmap = new TagMap(strTags, false);
                var orderedTags = PQZxmlReader.ReadConfigurationList(strTagOrder, false);
                SortedTagMap stgMap = new SortedTagMap(tmap, orderedTags);
                server.Update(stgMap);
                // Same rule as ServerWithTags.ValidateTags: an empty map cannot show a hierarchy.
                if (stgMap.IsEmpty)
                {
                    server.IsTagHierarchy = false;
                }

            }

        }

        /// <summary>
        /// Serializes every entry and stores the XML in the workspace before saving it. Errors are
        /// logged rather than thrown, so callers such as SetTagHierarchy continue even when
        /// persisting fails.
        /// </summary>
        public void SaveTagsToWorkspace()
        {
            try
            {
                string strTags = WriteTagsToXml();
                FENROBEXClientWorkspace.Instance.Tags = strTags;
                FENROBEXClientWorkspace.Instance.Save();
            }
            catch (Exception ex)
            {
                ex.LogException(false);
            }

        }



        /// <summary>
        /// Produces the layout ReadTagsFromXML expects: a TagsAndServers root with one
        /// ServerWithTags per entry, carrying URL and two flag attributes plus Tags and TagsOrder
        /// children.
        /// </summary>
        private String WriteTagsToXml()
        {
            using (StringWriter tgsW = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(tgsW))
                {
                    writer.WriteStartElement("TagsAndServers");
                    // Servers returns a snapshot, so writing does not hold the lock.
                    foreach (var item in Servers)
                    {
                        writer.WriteStartElement("ServerWithTags");
                        writer.WriteAttributeString("URL", item.ServerURL);
                        // Boolean.ToString yields "True" or "False", which Boolean.TryParse
                        // accepts when reading back.
                        writer.WriteAttributeString("IsTagHierarchy", item.IsTagHierarchy.ToString());
                        writer.WriteAttributeString("ShowSecondaryServers", item.ShowSecondaryServers.ToString());
                        if (item.Tags != null)
                        {
                            writer.WriteElementString("Tags", item.Tags.GetXMLString());
                        }
                        // The tag order is stored separately so ReadTags can rebuild the
                        // SortedTagMap in the same order.
                        String strvalues = PQZxmlWriter.WriteConfigurationParametersList(item.Tags.GetTags(), false, true);
                        writer.WriteElementString("TagsOrder", strvalues);

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                // Read only after the inner using has disposed the XmlWriter, which flushes its
                // buffered output into the StringWriter.
                return tgsW.ToString();
            }
        }

        /// <summary>
        /// Copied from the workspace at construction; when true, SetTagHierarchy publishes
        /// TagsHierarchyChangedEvent after saving.
        /// </summary>
        public Boolean UseTagsSynchronization
        {
            get;
            set;
        }



        /// <summary>
        /// Returns a new list copied under the lock, so it does not change with later map edits,
        /// though the ServerWithTags objects inside are the live entries.
        /// </summary>
        public IEnumerable<ServerWithTags> Servers
        {
            get
            {
                List<ServerWithTags> values;
                lock (_lock)
                {
                    values = new List<ServerWithTags>(_serversMap.Values);
                }
                return values;
            }
        }

        /// <summary>
        /// Creates the entry for a URL or updates the existing one; in both cases the given map is
        /// copied rather than kept. It then sets both flags, persists the whole record, and
        /// publishes the change only when synchronization is on.
        /// </summary>
        public void SetTagHierarchy(String url, SortedTagMap tags, Boolean dispalyTags, Boolean showSecondaryServers)
        {
            ServerWithTags s;
            // Uses the same _lock as the other methods that touch the map.
            lock (_lock)
            {
                if (!_serversMap.TryGetValue(url, out s))
                {
                    s = new ServerWithTags(url, tags);
                    _serversMap[url] = s;
                }
                else
                {
                    s.Update(tags);
                }
                s.IsTagHierarchy = dispalyTags;
                s.ShowSecondaryServers = showSecondaryServers;
            }
            SaveTagsToWorkspace();
            if (UseTagsSynchronization)
            {
                // The published args carry the live entry from the map, not a copy.
                _eventAggregator.GetEvent<TagsHierarchyChangedEvent>().Publish(new TagsHierarchyChangedEventArgs(s));
            }
        }


        /// <summary>
        /// Looks up the entry under the lock; when found, validation runs after the lock is
        /// released. The return value reports the lookup, and serverWithTags is null when nothing
        /// is stored for the URL.
        /// </summary>
        public Boolean TryGetServer(String rootURL, out ServerWithTags serverWithTags)
        {
            Boolean result;
            lock (_lock)
            {
                result = _serversMap.TryGetValue(rootURL, out serverWithTags);
            }
            if (serverWithTags != null)
            {
                ValidateTagsOfServer(serverWithTags);
            }
            return result;
        }

    }
}
