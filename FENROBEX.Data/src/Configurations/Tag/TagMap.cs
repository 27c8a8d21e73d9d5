/*
 * Keeps a map from configuration parameters (tags) to the values each tag takes and the component
 * ids that hold each value, and converts that map to and from XML. A ReaderWriterLockSlim guards
 * the dictionary: lookups and key snapshots take the read lock, and changes take the write lock.
 * Several query methods first copy the key list and then call single-tag helpers, each of which
 * locks again for its own call. The XML constructor parses
 * Tags/Tag/Details/Value/NoValue/Component elements through a chain of private readers, and
 * GetXMLString writes the same shape back. GetChanges compares two maps tag by tag, value by value
 * and component by component to build a TagMapDiffData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Configurations.Utilities;

namespace FENROBEX.Data.Configurations.Tag
{
    public class TagMap : IDisposable
    {
        #region members

        /// <summary>
        /// Each tag key maps to its container of values, and each value maps to the set of
        /// component ids holding it. Keys are matched by ConfigurationParameterBase's own equality,
        /// so a tag from another map can find the matching entry here.
        /// </summary>
        protected Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> _map;

        /// <summary>
        /// Guards _map for the locking methods. The lock uses the default non-recursive policy, so
        /// a method must not call another locking method while it holds the lock.
        /// </summary>
        protected ReaderWriterLockSlim _mapLock;
        #endregion


        /// <summary>
        /// Starts with an empty map.
        /// </summary>
        public TagMap()
        {
            _map = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            _mapLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Reads the count without taking the lock.
        /// </summary>
        public bool IsEmpty
        {
            get { return _map.Count == 0; }
        }

        #region ctors
        /// <summary>
        /// Seeds one entry per tag. Each container is built from the tag's declared Details.Values
        /// plus a NoValue of the tag's parameter type, so Details must be non-null. A repeated tag
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public TagMap(IEnumerable<ConfigurationParameterBase> tags)
        {
            _map = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            foreach (var tag in tags)
            {
                _map.Add(tag, new ConfigurationValuesAndComponents(tag.Details.Values, new NoValue(tag.ParameterType)));
            }
            _mapLock = new ReaderWriterLockSlim();
        }

        public TagMap(string mapXML, bool setOptionalValuesAccordingTagValues = false)
        {
            // The lock is created before parsing so the object is complete even when parsing stops
            // early.
            _mapLock = new ReaderWriterLockSlim();
            _map = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            // Any parse error is swallowed inside this call. Malformed XML therefore leaves a map
            // holding only the tags read before the failure, or none.
            GetTagMapFromXMLString(mapXML, setOptionalValuesAccordingTagValues);
            
        }

        public TagMap(Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> Map)
        {
            if (Map != null)
            {
                // The copy is shallow: keys and containers are shared with the caller's
                // dictionary, so changing a container through either side is seen by both. A null
                // argument gives an empty map.
                _map = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>(Map);
            }
            else
            {
                _map = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            }
            _mapLock = new ReaderWriterLockSlim();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds a tag with the container built from its declared values and a NoValue of its type,
        /// as the enumerable constructor does. An existing tag throws ArgumentException.
        /// </summary>
        public void AddTagConfiguration(ConfigurationParameterBase tag)
        {
            _mapLock.EnterReadLock();
            try
            {
                // The existence check runs under the read lock, which is released before the write
                // lock is taken. The non-recursive lock cannot be upgraded while it is held.
                if (_map.ContainsKey(tag)) throw new ArgumentException("tag alredy exist");
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
            _mapLock.EnterWriteLock();
            try
            {
                _map.Add(tag, new ConfigurationValuesAndComponents(tag.Details.Values, new NoValue(tag.ParameterType)));
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Adds a tag with a caller-built container, which is stored by reference rather than
        /// copied. ReplaceComponentValue also calls this to create a missing tag.
        /// </summary>
        public virtual void AddTagConfiguration(ConfigurationParameterBase tag, ConfigurationValuesAndComponents valuesAndComponent)
        {

            _mapLock.EnterReadLock();
            try
            {
                if (_map.ContainsKey(tag))
                    throw new ArgumentException("tag alredy exist");
            }
            finally
            {
                _mapLock.ExitReadLock();
            }

            // A ChannelConfiguration key has its Channel set to 1 before it is stored. The
            // caller's object is changed, not a copy.
            if (tag is ChannelConfiguration)  (tag as ChannelConfiguration).Channel = 1;

            _mapLock.EnterWriteLock();
            try
            {
                _map.Add(tag, valuesAndComponent);
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removing a tag that is absent does nothing, because Dictionary.Remove then just returns
        /// false.
        /// </summary>
        public virtual void RemoveTag(ConfigurationParameterBase tag)
        {
            _mapLock.EnterWriteLock();
            try
            {
                _map.Remove(tag);
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns null for an unknown tag. Callers that dereference the result, such as
        /// GetTagComponents and the per-component queries below, expect the tag to be present.
        /// </summary>
        public ConfigurationValuesAndComponents GetValuesAndComponents(ConfigurationParameterBase tag)
        {
            ConfigurationValuesAndComponents values;
            _mapLock.EnterReadLock();
            try
            {
                _map.TryGetValue(tag, out values);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
            return values;
        }

        /// <summary>
        /// Returns a fresh list of the keys, so callers can enumerate it while other threads add or
        /// remove tags.
        /// </summary>
        public virtual IEnumerable<ConfigurationParameterBase> GetTags()
        {
            List<ConfigurationParameterBase> tags = new List<ConfigurationParameterBase>(_map.Count);
            _mapLock.EnterReadLock();
            try
            {
                tags = new List<ConfigurationParameterBase>(_map.Keys);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
            return tags;
        }

        /// <summary>
        /// Builds a container of every tag with all its values. The keys are snapshotted first, and
        /// then each tag's values are read under a separate lock. A tag removed in between gets the
        /// empty list that GetTagValues returns for unknown tags.
        /// </summary>
        public ConfigurationParametersAndValuesContainer GetTagsValues()
        {
            ConfigurationParametersAndValuesContainer container = new ConfigurationParametersAndValuesContainer();
            IEnumerable<ConfigurationParameterBase> parameters = null;

            _mapLock.EnterReadLock();
            try
            {
                parameters = new List<ConfigurationParameterBase>(_map.Keys);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }

            if (parameters == null)
            {
                return container;
            }

            // GetTagValues takes the read lock itself, so it is called outside the snapshot block.
            // Entering the read lock again while holding it would throw under the non-recursive
            // policy.
            foreach (var parameter in parameters)
            {
                IEnumerable<BaseValue> values = GetTagValues(parameter);
                container.AddConfigurationParametersAndValues(parameter, values);
            }

            return container;
        }

        /// <summary>
        /// Works like GetTagsValues but asks each container only for values that have at least one
        /// component. For a tag removed after the snapshot, GetTagValuesIfComponentExist returns
        /// null, and that null is handed to the container.
        /// </summary>
        public ConfigurationParametersAndValuesContainer GetTagsValuesOnlyForExistingComponents()
        {
            ConfigurationParametersAndValuesContainer container = new ConfigurationParametersAndValuesContainer();
            IEnumerable<ConfigurationParameterBase> parameters = null;

            _mapLock.EnterReadLock();
            try
            {
                parameters = new List<ConfigurationParameterBase>(_map.Keys);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }

            if (parameters == null)
            {
                return container;
            }

            foreach (var parameter in parameters)
            {
                IEnumerable<BaseValue> values = GetTagValuesIfComponentExist(parameter);
                container.AddConfigurationParametersAndValues(parameter, values);
            }

            return container;
        }

        /// <summary>
        /// Gives the tag's values through the container's GetTagValues. An unknown tag yields a new
        /// empty list rather than null.
        /// </summary>
        public IEnumerable<BaseValue> GetTagValues(ConfigurationParameterBase tag)
        {
            ConfigurationValuesAndComponents values;
            IEnumerable<BaseValue> tagValues = null;
            _mapLock.EnterReadLock();
            try
            {
                _map.TryGetValue(tag, out values);
                if (values != null)
                {
                    tagValues = values.GetTagValues();
                }
                else
                {
                    // The empty list lets callers such as GetTagsValues and GetChanges use the
                    // result without a null check.
                    tagValues = new List<BaseValue>();
                }    

                    
            }
            finally
            {
                _mapLock.ExitReadLock();
            }

            return tagValues;
        }

        /// <summary>
        /// Gives only the values the container reports as held by some component. Unlike
        /// GetTagValues, an unknown tag yields null.
        /// </summary>
        public IEnumerable<BaseValue> GetTagValuesIfComponentExist(ConfigurationParameterBase tag)
        {
            ConfigurationValuesAndComponents values;
            IEnumerable<BaseValue> tagValues = null;
            _mapLock.EnterReadLock();
            try
            {
                _map.TryGetValue(tag, out values);
                if (values != null)
                {
                    tagValues = values.GetTagValuesIfComponentHoldValue();
                }

            }
            finally
            {
                _mapLock.ExitReadLock();
            }

            return tagValues;
        }
        /// <summary>
        /// Collects the distinct component ids across all of a tag's values. For example, with
        /// value 1 held by {g1, g2} and value 2 by {g2}, the result is {g1, g2}. The tag must be in
        /// the map, because the container is used without a null check.
        /// </summary>
        public IEnumerable<Guid> GetTagComponents(ConfigurationParameterBase tag)
        {
            if (tag == null) throw new ArgumentNullException("tag");
            HashSet<Guid> comps = new HashSet<Guid>();
            ConfigurationValuesAndComponents values = GetValuesAndComponents(tag);
            foreach (var value in values.GetTagValues())
            {
                foreach (var component in values.GetComponents(value))
                {
                    comps.Add(component);
                }
            }
            return comps;
        }

        /// <summary>
        /// Finds the components that match every parameter in the container. For each parameter,
        /// the components holding any of its listed values are joined as a union, and the sets for
        /// different parameters are then intersected. With A giving {g1, g2} and B giving {g2, g3},
        /// the result is {g2}. An empty container gives an empty list.
        /// </summary>
        public IEnumerable<Guid> GetComponentsWithTags(ConfigurationParametersAndValuesContainer conatiner)
        {
            if (conatiner == null) throw new ArgumentNullException("tag");
            IEnumerable<Guid> result = new List<Guid>() ;
            IEnumerable<ConfigurationParameterBase> paramters = conatiner.GetConfigurationParameters();
            // The first parameter's set seeds the result list. Each later set narrows it through
            // LINQ Intersect, which is evaluated lazily when the caller enumerates and also
            // removes duplicates.
            bool isFirst = true;
            foreach (var paramter in paramters)
            {
                IEnumerable<BaseValue> values = conatiner.GetConfigurationParameterValues(paramter);
                IEnumerable<Guid> componentsWithTagValues = GetComponentsWithTagValues(paramter, values);

                if (isFirst)
                {
                    ((List<Guid>)result).AddRange(componentsWithTagValues);
                    isFirst = false;
                }
                else
                    result =result.Intersect(componentsWithTagValues);
            }
            return result;
        }

        /// <summary>
        /// Returns the union of the components holding any of the given values. Values the tag does
        /// not have are skipped, and an unknown tag gives an empty list. The Union chain is lazy
        /// and removes duplicates, so {g1} for one value and {g1, g2} for another give {g1, g2}.
        /// </summary>
        public IEnumerable<Guid> GetComponentsWithTagValues(ConfigurationParameterBase tag, IEnumerable<BaseValue> values)
        {
            if (tag == null) throw new ArgumentNullException("tag");
            IEnumerable<Guid> comps = new List<Guid>();
            ConfigurationValuesAndComponents configurationValues = GetValuesAndComponents(tag);
            if (configurationValues == null) return comps;
            
            foreach (BaseValue value in values)
            {
                ComponentsWithSameConfigurationValue compsWitVal;
                if (configurationValues.TryGetComponents(value, out compsWitVal))
                {
                    comps = comps.Union(compsWitVal.Components);
                }
            }

            return comps;
        }

        /// <summary>
        /// Answers under the read lock, so the check is consistent with concurrent writers at the
        /// moment of the call.
        /// </summary>
        public virtual bool IsTagExist(ConfigurationParameterBase tag)
        {
            _mapLock.EnterReadLock();
            try
            {
                return _map.ContainsKey(tag);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Registers a new component under every tag with a NoValue of that tag's parameter type. A
        /// fresh component therefore starts untagged everywhere but is known to every container.
        /// </summary>
        public void AddComponent(Guid componentGuid)
        {
            _mapLock.EnterWriteLock();
            try
            {
                foreach (var tagAndValue in _map)
                {
                    // A separate NoValue is built per tag because its parameter type differs from
                    // tag to tag.
                    NoValue noVal = new NoValue(tagAndValue.Key.ParameterType);
                    tagAndValue.Value.AddComponent(componentGuid, noVal);
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes the component from every tag's container under one write lock, so readers never
        /// see it removed from only some tags.
        /// </summary>
        public void RemoveComponentFromMap(Guid componentGuid)
        {
            _mapLock.EnterWriteLock();
            try
            {
                foreach (var tagAndValue in _map.Values)
                {
                    tagAndValue.RemoveComponent(componentGuid);
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// An unknown tag is ignored. Otherwise the container decides what happens to the
        /// components that held the removed value.
        /// </summary>
        public void RemoveTagValue(ConfigurationParameterBase tag, BaseValue value)
        {
            _mapLock.EnterWriteLock();
            try
            {
                ConfigurationValuesAndComponents valuesAndcomponents = null;
                if (_map.TryGetValue(tag, out valuesAndcomponents))
                {
                    valuesAndcomponents.RemoveTagValue(value);
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        

        /// <summary>
        /// Links every given component to the value under one write lock. An unknown tag is
        /// ignored, so nothing is added and no error is raised.
        /// </summary>
        public void AddTagValueComponents(ConfigurationParameterBase tag, BaseValue value, IEnumerable<Guid> components)
        {
            _mapLock.EnterWriteLock();
            try
            {
                ConfigurationValuesAndComponents valuesAndcomponents = null;
                if (_map.TryGetValue(tag, out valuesAndcomponents))
                {
                    foreach (var component in components)
                    {
                        valuesAndcomponents.AddTagValueAndComponent(value, component);
                    }
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Single-component form of AddTagValueComponents. An unknown tag is likewise ignored.
        /// </summary>
        public void AddTagValueComponent(ConfigurationParameterBase tag, BaseValue value, Guid component)
        {
            _mapLock.EnterWriteLock();
            try
            {
                ConfigurationValuesAndComponents valuesAndcomponents = null;
                if (_map.TryGetValue(tag, out valuesAndcomponents))
                {
                    valuesAndcomponents.AddTagValueAndComponent(value, component);
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Calls the container's try-remove for each component, so pairs that are not present are
        /// skipped without error. An unknown tag is ignored.
        /// </summary>
        public void RemoveTagValueComponents(ConfigurationParameterBase tag, BaseValue value,
                                             IEnumerable<Guid> components)
        {
            _mapLock.EnterWriteLock();
            try
            {
                ConfigurationValuesAndComponents valuesAndcomponents = null;
                if (_map.TryGetValue(tag, out valuesAndcomponents))
                {
                    foreach (var component in components)
                    {
                        valuesAndcomponents.TryRemoveTagValueComponent(value, component);
                    }
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// For a known tag, the container moves the component from oldValue to newValue under the
        /// write lock. For an unknown tag, it creates the tag with a container holding only
        /// newValue and that component.
        /// </summary>
        public void ReplaceComponentValue(ConfigurationParameterBase tag, Guid componentGuid, BaseValue oldValue, BaseValue newValue)
        {
            ConfigurationValuesAndComponents valuesAndcomponents;
            bool isTagFound;
            _mapLock.EnterWriteLock();
            try
            {
                isTagFound = _map.TryGetValue(tag, out valuesAndcomponents);
                if (isTagFound)
                {
                    valuesAndcomponents.ReplaceComponentValue(componentGuid, oldValue, newValue);
                }
            }
            finally
            {
                _mapLock.ExitWriteLock();
            }
            // The new tag is added after the write lock is released, because AddTagConfiguration
            // takes the read and write locks itself, and the non-recursive lock would throw if
            // entered again. If another thread adds the same tag in that gap, AddTagConfiguration
            // throws ArgumentException.
            if (!isTagFound)
            {
                valuesAndcomponents = new ConfigurationValuesAndComponents();
                valuesAndcomponents.AddTagValueAndComponent(newValue, componentGuid);
                AddTagConfiguration(tag, valuesAndcomponents);
            }
        }

        /// <summary>
        /// Looks only at the first entry's container. AddComponent registers each component under
        /// every tag, so one container stands for all of them here. An empty map gives false. No
        /// lock is taken.
        /// </summary>
        public bool IsComponentExists(Guid compID)
        {
            return _map.Count > 0 && _map.Values.First().IsComponentExists(compID);
        }

        /// <summary>
        /// Serialises the map as &lt;Tags&gt;&lt;Tag Name Type&gt;[Details] then Value or NoValue
        /// elements, each holding Component ID children. Any exception during writing is caught,
        /// and the method then returns the empty string.
        /// </summary>
        public string GetXMLString()
        {
            string res = string.Empty;
            Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> currentMap = null;
            _mapLock.EnterReadLock();
            try
            {
                // Writing works from a shallow copy taken under the read lock, so tags added or
                // removed later do not disturb the loop. The containers themselves are still
                // shared with the live map.
                currentMap = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>(_map);
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
            try
            {
                using (var mStream = new MemoryStream())
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true;
                    // XmlWriter is disposed before the stream is read, so everything it buffered
                    // has been flushed into mStream by then.
                    using (XmlWriter writer = XmlWriter.Create(mStream, settings))
                    {
                        writer.WriteStartElement(TagMapXMLNodesAndAttributes.Tags.ToString());
                        foreach (var tagAndValues in currentMap.Keys)
                        {
                            writer.WriteStartElement(TagMapXMLNodesAndAttributes.Tag.ToString());
                            writer.WriteAttributeString(TagMapXMLNodesAndAttributes.Name.ToString(),
                                                            tagAndValues.ToString());
                            writer.WriteAttributeString(TagMapXMLNodesAndAttributes.Type.ToString(),
                                                            tagAndValues.ParameterType.ToString());

                            //Write Details 
                            if (tagAndValues.Details != null)
                            {
                                WriteDetails(writer, tagAndValues);
                            }

                            //write values and components
                            var valuesAndcomponents = currentMap[tagAndValues];
                            // Every value becomes one element. NoValue is written without a Val
                            // attribute so the reader can build a NoValue of the tag's type, and
                            // any other value is written through its ToString.
                            foreach (var value in valuesAndcomponents.GetTagValues())
                            {
                                if (value is NoValue)
                                {
                                    writer.WriteStartElement(TagMapXMLNodesAndAttributes.NoValue.ToString());
                                    
                                    
                                }
                                else
                                {
                                    writer.WriteStartElement(TagMapXMLNodesAndAttributes.Value.ToString());
                                    writer.WriteAttributeString(TagMapXMLNodesAndAttributes.Val.ToString(),
                                                                value.ToString());
                                }


                                // The component ids are copied into a list before writing, so the
                                // loop walks a fixed snapshot of the set.
                                foreach (var componentId in new List<Guid>(valuesAndcomponents.GetComponents(value)))
                                {
                                    writer.WriteStartElement(TagMapXMLNodesAndAttributes.Component.ToString());
                                    writer.WriteAttributeString(TagMapXMLNodesAndAttributes.ID.ToString(),
                                                                    componentId.ToString());
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    // The stream bytes are decoded as UTF-8, which matches XmlWriter's default
                    // output encoding.
                    res = Encoding.UTF8.GetString(mStream.ToArray());
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Compares this map (the current one) with newTagMap (the upcoming one) using key and
        /// value equality. The result lists tags removed and added, tags whose IsValuesExtendable
        /// flag changed, values removed and added per common tag, and components added to or
        /// removed from values that both maps share.
        /// </summary>
        public TagMapDiffData GetChanges(TagMap newTagMap)
        {
            IEnumerable<ConfigurationParameterBase> currentTags = GetTags();
            IEnumerable<ConfigurationParameterBase> upcomingTags = newTagMap.GetTags();

            // For current {A, B} and upcoming {B, C}: common is {B}, removed is {A}, and added is
            // {C}. These are lazy LINQ sequences, re-evaluated each time they are enumerated.
            IEnumerable<ConfigurationParameterBase> commonTags = upcomingTags.Intersect(currentTags);
            IEnumerable<ConfigurationParameterBase> tagsToRemove = currentTags.Except(upcomingTags);
            IEnumerable<ConfigurationParameterBase> tagsToAdd = upcomingTags.Except(commonTags);

            List<ConfigurationParameterBase> updatedTagsWithExtendedOption = new List<ConfigurationParameterBase>();
            Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>> removedTagValues = new Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>>();
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> addedTagsValues = new Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>>();
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> removedComponentsFromExistingTagValues = new Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>>();
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> addedComponentsToExistingTagValues = new Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>>();
            
            // Maps each key to this map's own instance. A common tag enumerated from the upcoming
            // side may be a different but equal object, and the lookup recovers the current
            // instance so its Details can be compared.
            Dictionary<ConfigurationParameterBase, ConfigurationParameterBase> currentParamtersAndIds = new Dictionary<ConfigurationParameterBase, ConfigurationParameterBase>();
            if (currentTags != null)
            {
                foreach (var currentParamter in currentTags)
                {
                    currentParamtersAndIds[currentParamter] = currentParamter;
                }
            }

            foreach (var tag in commonTags)
            {
                ConfigurationParameterBase currentTag = currentParamtersAndIds[tag];
                // A change in IsValuesExtendable is reported only when both sides have Details. A
                // tag gaining or losing Details entirely is not counted here.
                if (tag.Details != null && currentTag.Details != null && tag.Details.IsValuesExtendable != currentTag.Details.IsValuesExtendable)
                {
                    updatedTagsWithExtendedOption.Add(tag);
                }

                var upcomingTagValues = newTagMap.GetTagValues(tag);
                var currentTagValues = GetTagValues(tag);

                // Same set logic as for tags: with current values {1, 2} and upcoming {2, 3},
                // common is {2}, removed is {1}, and added is {3}.
                var commonValues = upcomingTagValues.Intersect(currentTagValues);
                var removedValues = currentTagValues.Except(upcomingTagValues);
                var addedValues = upcomingTagValues.Except(commonValues);

                var newMapValuesAndComponents = newTagMap.GetValuesAndComponents(tag);
                var oldMapValuesAndComponents = GetValuesAndComponents(tag);

                SetAddedTagValues(addedTagsValues, tag, addedValues, newMapValuesAndComponents);
                SetAddedAndRemovedComponentsWithExistingTagValues(removedComponentsFromExistingTagValues, addedComponentsToExistingTagValues, tag, commonValues, newMapValuesAndComponents, oldMapValuesAndComponents);

                // A tag enters RemovedTagsValues only when at least one value disappeared. The
                // helpers above likewise add a tag only when they found something.
                if (removedValues.Count() != 0)
                {
                    removedTagValues.Add(tag, removedValues);
                }
            }

            return new TagMapDiffData
             {
                TagsWithUpdatedExtendedOption = updatedTagsWithExtendedOption,
                RemovedTags = new List<ConfigurationParameterBase>(tagsToRemove),
                AddedTagsWithValuesAndComponents = GetAddedTagsWithValuesAndComponents(newTagMap, tagsToAdd),
                RemovedTagsValues = removedTagValues,
                AddedTagsValues = addedTagsValues,
                RemovedComponentsFromExistingTagValues = removedComponentsFromExistingTagValues,
                AddedComponentsToExistingTagValues = addedComponentsToExistingTagValues
             };
        }

        /// <summary>
        /// Lists the component's tag/value pairs, one for each value of each tag whose component
        /// set contains it. If the pair count differs from the number of tags, the list is cleared
        /// and returned empty. With three tags and the component found under only two, the result
        /// is empty.
        /// </summary>
        public IEnumerable<ConfigurationParameterAndValue> GetComponentVisualTagsAndValues(Guid componentID)
        {
            List<ConfigurationParameterAndValue> tagsAndValues = new List<ConfigurationParameterAndValue>();
            var tags = GetTags();
            foreach (ConfigurationParameterBase tag in tags)
            {
                var valuesAndComponents = GetValuesAndComponents(tag);

                foreach (var value in valuesAndComponents.GetTagValues())
                {
                    ComponentsWithSameConfigurationValue comps = null;
                    if (valuesAndComponents.TryGetComponents(value, out comps))
                    {
                        if (comps.IsComponentExists(componentID))
                        {
                            ConfigurationParameterAndValue tagAndVal = new ConfigurationParameterAndValue(tag, value, PQZStatus.OK);
                            tagsAndValues.Add(tagAndVal);
                        }
                    }
                }
            }

            // The count check makes the result all-or-nothing: every tag must contribute exactly
            // one pair. A component listed under two values of one tag also changes the count and
            // empties the list.
            if (tags.Count() != tagsAndValues.Count)
            {
                tagsAndValues.Clear();
            }

            return tagsAndValues;
        }

        /// <summary>
        /// Like GetComponentVisualTagsAndValues, but a tag with no value holding the component
        /// contributes a NoValue pair of the tag's type. The result is never cleared, so every tag
        /// appears at least once.
        /// </summary>
        public IEnumerable<ConfigurationParameterAndValue> GetComponentTagsAndValues(Guid componentID)
        {
            bool found = false;
            List<ConfigurationParameterAndValue> tagsAndValues = new List<ConfigurationParameterAndValue>();
            var tags = GetTags();
            foreach (ConfigurationParameterBase tag in tags)
            {
                var valuesAndComponents = GetValuesAndComponents(tag);

                foreach (var value in valuesAndComponents.GetTagValues())
                {
                    ComponentsWithSameConfigurationValue comps = null;
                    if (valuesAndComponents.TryGetComponents(value, out comps))
                    {
                        if (comps.IsComponentExists(componentID))
                        {
                            ConfigurationParameterAndValue tagAndVal = new ConfigurationParameterAndValue(tag, value, PQZStatus.OK);
                            tagsAndValues.Add(tagAndVal);
                            found = true;
                        }
                    }
                }
                // found is reset after each tag so that one tag's match does not hide a missing
                // value on the next tag.
                if (!found)
                {
                    NoValue noVal = new NoValue(tag.ParameterType);
                    ConfigurationParameterAndValue tagAndVal = new ConfigurationParameterAndValue(tag, noVal, PQZStatus.OK);
                    tagsAndValues.Add(tagAndVal);
                }
                found = false;
            }

            return tagsAndValues;
        }

        /// <summary>
        /// Checks that the component holds every listed tag value. The first listed tag missing
        /// from this map ends the check at once with true, without looking at later pairs. The
        /// first value the component does not hold returns false, and an empty input gives true.
        /// </summary>
        public bool IsComponentHasTagValues(IEnumerable<ConfigurationParameterAndValue> tagAndValues, Guid compID)
        {
            _mapLock.EnterReadLock();
            try
            {
                foreach (ConfigurationParameterAndValue tagAndVal in tagAndValues)
                {
                    ConfigurationValuesAndComponents valsAndComps;
                    if (_map.TryGetValue(tagAndVal.ConfigurationParameter, out valsAndComps) == false)
                        return true;
                    if (!valsAndComps.IsComponentHasTagValue(tagAndVal.ConfigurationValue, compID))
                        return false;
                }
            }
            finally
            {
                _mapLock.ExitReadLock();
            }
            return true;
        }

        #endregion

        #region internal methods
        /// <summary>
        /// Returns the live dictionary itself rather than a copy. Callers read and change the same
        /// entries without going through _mapLock.
        /// </summary>
        internal Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> GetTagsDictionary()
        {
            return _map;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Reads &lt;Tags&gt; and then each &lt;Tag&gt; in turn. Each tag's attributes are read
        /// into a parameter, and its children into a container, before the pair is added to _map.
        /// No lock is taken, since this runs only from the constructor. Any exception stops parsing
        /// silently, keeping the tags already added.
        /// </summary>
        private void GetTagMapFromXMLString(string xmlString, bool setOptionalValuesAccordingTagValues = false)
        {
            try
            {
                using (var stream = GenerateStreamFromString(xmlString))
                {
                    using (XmlTextReader tr = new XmlTextReader(stream))
                    {
                        // DTD processing is refused, so a document carrying a DOCTYPE makes the
                        // reader throw, and parsing stops.
                        tr.DtdProcessing = DtdProcessing.Prohibit;
                        tr.ReadStartElement(TagMapXMLNodesAndAttributes.Tags.ToString());
                        tr.MoveToContent();
                        while (tr.IsStartElement(TagMapXMLNodesAndAttributes.Tag.ToString()))
                        {
                            ConfigurationParameterBase confParam = ReadTagConfParameterFromAttributes(tr);
                            var valCont = ReadTagValuesAndComponents(tr, confParam);
                            
                            //set optional parameters and params in tag configuration
                            if (setOptionalValuesAccordingTagValues)
                            {
                                // With setOptionalValuesAccordingTagValues on, the tag's
                                // Details.Values list is extended with the values found in the
                                // XML. Details and Values are created when missing.
                                if (confParam.Details == null)
                                    confParam.Details = new ConfigurationParameterDetails();
                                if (confParam.Details.Values == null)
                                    confParam.Details.Values = new List<BaseValue>();

                                // The HashSet keeps one copy of each value in first-seen order, so
                                // values {1, 2, 1} add 1 and 2 once each. Values already in
                                // Details.Values are not checked, so they can be added again.
                                HashSet<BaseValue> valuesUsed = new HashSet<BaseValue>();
                                foreach (BaseValue val in valCont.GetTagValues())
                                {
                                    if (!valuesUsed.Contains(val))
                                    {
                                        confParam.Details.Values.Add(val);
                                        valuesUsed.Add(val);
                                    }
                                }
                            }

                            // A tag name repeated in the XML makes Dictionary.Add throw, which
                            // ends parsing at that tag.
                            _map.Add(confParam, valCont);
                            // Consumes </Tag>, then skips whitespace so the while test sees the
                            // next <Tag> or </Tags>.
                            tr.ReadEndElement();
                            tr.MoveToContent();
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A &lt;Tag&gt; must carry exactly two attributes, or InvalidDataException is thrown. Name
        /// and Type are matched by enum name, and other attribute names are skipped, which leaves
        /// that string empty. The pair is resolved into a parameter object by
        /// ConfigurationParametersUtils.
        /// </summary>
        private ConfigurationParameterBase ReadTagConfParameterFromAttributes(XmlTextReader tr)
        {
            string tagNameString = string.Empty;
            string tagTypeString = string.Empty;

            // The reader must still be on the <Tag> element here, because attributes can be
            // counted only while it is positioned on an element.
            if (!tr.HasAttributes || tr.AttributeCount != 2)
            {
                //throw XMLFormat exception   
                throw new InvalidDataException("tag");
            }

            for (int i = 0; i < tr.AttributeCount; i++)
            {
                tr.MoveToAttribute(i);
                TagMapXMLNodesAndAttributes attribute;
                if (Enum.TryParse(tr.Name, out attribute))
                {
                    switch (attribute)
                    {
                        case TagMapXMLNodesAndAttributes.Name:
                            tagNameString = tr.Value;
                            break;
                        case TagMapXMLNodesAndAttributes.Type:
                            tagTypeString = tr.Value;
                            break;
                        default:
                            break;
                    }
                }
            }

            // The reader is left on an attribute. The following ReadStartElement first calls
            // MoveToContent, which moves back to the owning element.
            return ConfigurationParametersUtils.GetConfigurationBase(tagNameString, tagTypeString);

        }

        /// <summary>
        /// Consumes &lt;Tag&gt; and then reads its Details, Value and NoValue children in any order
        /// and any number. The first other node ends the loop and is left for the caller's
        /// ReadEndElement.
        /// </summary>
        private ConfigurationValuesAndComponents ReadTagValuesAndComponents(XmlTextReader tr, ConfigurationParameterBase confParameter)
        {
            tr.ReadStartElement(TagMapXMLNodesAndAttributes.Tag.ToString());
            tr.MoveToContent();

            string tagValueString = string.Empty;
            // The container starts with no declared values and a NoValue of the tag's type. Values
            // then come only from the XML children.
            ConfigurationValuesAndComponents valueAndComponentsContainer = new ConfigurationValuesAndComponents(null, new NoValue(confParameter.ParameterType));


            while (true)
            {
                if (tr.IsStartElement(TagMapXMLNodesAndAttributes.Details.ToString()))
                {
                    tr.ReadStartElement(TagMapXMLNodesAndAttributes.Details.ToString());
                    // Details is passed by ref so ReadParamDetails can replace the parameter's
                    // Details on the same object the caller later adds to the map.
                    ReadParamDetails(tr, ref confParameter);
                    tr.MoveToContent();
                }
                else if (tr.IsStartElement(TagMapXMLNodesAndAttributes.Value.ToString()))
                {
                    // The Val attribute is read before ReadStartElement, because once the reader
                    // moves past the start tag its attributes are no longer available.
                    var paramVal = ReadBaseValueFromAttribute(tr, confParameter.ParameterType);
                    tr.ReadStartElement(TagMapXMLNodesAndAttributes.Value.ToString());
                    tr.MoveToContent();
                    ReadComponentsToContainer(tr, valueAndComponentsContainer, paramVal);
                    tr.MoveToContent();
                }
                else if (tr.IsStartElement(TagMapXMLNodesAndAttributes.NoValue.ToString()))
                {
                    // A <NoValue> element carries no attribute, so its value is built from the
                    // tag's parameter type.
                    tr.ReadStartElement(TagMapXMLNodesAndAttributes.NoValue.ToString());
                    NoValue noValues = new NoValue(confParameter.ParameterType);
                    ReadComponentsToContainer(tr, valueAndComponentsContainer, noValues);
                    tr.MoveToContent();
                }
                else
                {
                    break;
                }
            }


            return valueAndComponentsContainer;

        }

        /// <summary>
        /// A &lt;Value&gt; must carry exactly one attribute, or InvalidDataException is thrown.
        /// Only an attribute named Val supplies the text, which is converted to a typed value for
        /// the tag's type.
        /// </summary>
        private BaseValue ReadBaseValueFromAttribute(XmlTextReader tr, FENROBEXType tagType)
        {

            string tagValueString = string.Empty;

            if (!tr.HasAttributes || tr.AttributeCount != 1)
            {
                //throw XMLFormat exception   
                throw new InvalidDataException("value");
            }


            for (int i = 0; i < tr.AttributeCount; i++)
            {
                tr.MoveToAttribute(i);
                TagMapXMLNodesAndAttributes attribute;
                if (Enum.TryParse(tr.Name, out attribute))
                {
                    switch (attribute)
                    {
                        case TagMapXMLNodesAndAttributes.Val:
                            tagValueString = tr.Value;
                            break;
                        default:
                            break;
                    }
                }
            }

            return ConfigurationParametersUtils.GetConfigurationValue(tagType, tagValueString);
        }

        /// <summary>
        /// Reads consecutive &lt;Component&gt; children into one value's component set and adds
        /// that set to the container. A value with no components is still added.
        /// </summary>
        private void ReadComponentsToContainer(XmlTextReader tr, 
            ConfigurationValuesAndComponents valueAndComponentsContainer, BaseValue value)
        {
            ComponentsWithSameConfigurationValue valueWithComponents = new ComponentsWithSameConfigurationValue(value);
            tr.MoveToContent();

            // Each <Component ID="..."/> is self-closing, so ReadStartElement consumes it whole
            // and leaves the reader on the next sibling.
            while (tr.IsStartElement(TagMapXMLNodesAndAttributes.Component.ToString()))
            {
                ReadComponentNodeAttributes(tr, valueWithComponents);
                tr.ReadStartElement(TagMapXMLNodesAndAttributes.Component.ToString());
            }
            // The closing tag is read only when components were found. GetXMLString writes a value
            // without components as a self-closing element, and ReadStartElement has already
            // consumed that element entirely, so no end tag is left.
            if (valueWithComponents.Components.Count != 0)
                tr.ReadEndElement();
            valueAndComponentsContainer.AddTagValueComponents(valueWithComponents);

        }

        /// <summary>
        /// Adds one component id, but only when the element has exactly one attribute. The id comes
        /// from the attribute named ID. Elements with any other attribute count are read past
        /// without adding anything.
        /// </summary>
        private void ReadComponentNodeAttributes(XmlTextReader tr,
            ComponentsWithSameConfigurationValue valueWithComponents)
        {
            Guid compGuid = Guid.Empty;

            
            if (tr.HasAttributes && tr.AttributeCount == 1)
            {
                for (int i = 0; i < tr.AttributeCount; i++)
                {
                    tr.MoveToAttribute(i);
                    TagMapXMLNodesAndAttributes attribute;
                    if (Enum.TryParse(tr.Name, out attribute))
                    {
                        if (attribute == TagMapXMLNodesAndAttributes.ID)
                        {
                            // The Guid constructor throws FormatException on malformed text. That
                            // exception ends parsing in GetTagMapFromXMLString's catch.
                            compGuid = new Guid(tr.Value);
                        }
                    }
                }
                valueWithComponents.AddComponent(compGuid);
                // Returns the reader from the attribute to the element so the caller's
                // ReadStartElement sees <Component>.
                tr.MoveToElement();
            }
        }

        /// <summary>
        /// Writes the string into a memory stream as UTF-8 without a byte-order mark and hands back
        /// that stream for XmlTextReader.
        /// </summary>
        private Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is flushed but not disposed, since disposing a StreamWriter also closes
            // the stream it wraps.
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
            writer.Write(s);
            writer.Flush();
            // The stream is rewound so the reader starts from the first byte instead of the end.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// For each value present in both maps, compares the components holding it. With old
        /// components {g1, g2} and new {g2, g3}, g1 is recorded as removed and g3 as added. Only
        /// values with a difference are recorded, and only tags with at least one recorded value
        /// get a dictionary entry.
        /// </summary>
        private static void SetAddedAndRemovedComponentsWithExistingTagValues(
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> removedComponentsFromExistingTagValue,
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> addedComponentsToExistingTagValues,
            ConfigurationParameterBase tag, IEnumerable<BaseValue> tagValuesToUpdate,
            ConfigurationValuesAndComponents newMapValuesAndComponents, 
            ConfigurationValuesAndComponents oldMapValuesAndComponents)
        {
            List<ComponentsWithSameConfigurationValue> removedComponents = new List<ComponentsWithSameConfigurationValue>();
            List<ComponentsWithSameConfigurationValue> addedComponents = new List<ComponentsWithSameConfigurationValue>();

            foreach (var tagValue in tagValuesToUpdate)
            {
                var newMapProtectedComponentsID = newMapValuesAndComponents.GetComponents(tagValue);
                var oldMapComponentsID = oldMapValuesAndComponents.GetComponents(tagValue);

                // Added is computed as new minus common, which gives the same set as new minus
                // old.
                var commonComponentsID = newMapProtectedComponentsID.Intersect(oldMapComponentsID);
                var removedComponentsIDs = oldMapComponentsID.Except(newMapProtectedComponentsID);
                var addedComponentsIDs = newMapProtectedComponentsID.Except(commonComponentsID);

                if (removedComponentsIDs.Count() != 0)
                {
                    ComponentsWithSameConfigurationValue removedComp =
                        new ComponentsWithSameConfigurationValue(tagValue, removedComponentsIDs);
                    removedComponents.Add(removedComp);
                }

                if (addedComponentsIDs.Count() != 0)
                {
                    ComponentsWithSameConfigurationValue addedComp =
                        new ComponentsWithSameConfigurationValue(tagValue, addedComponentsIDs);
                    addedComponents.Add(addedComp);
                }
            }

            if (removedComponents.Count != 0)
            {
                removedComponentsFromExistingTagValue.Add(tag, removedComponents);
            }

            if (addedComponents.Count != 0)
            {
                addedComponentsToExistingTagValues.Add(tag, addedComponents);
            }
        }

        /// <summary>
        /// Records each value that is new to a common tag together with all of its components from
        /// the upcoming map. A tag gets an entry only when it has at least one added value.
        /// </summary>
        private static void SetAddedTagValues(
           Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> addedTagsValues,
            ConfigurationParameterBase tag, 
            IEnumerable<BaseValue> tagValuesToAdd,
            ConfigurationValuesAndComponents newMapValuesAndComponents)
        {
            List<ComponentsWithSameConfigurationValue> addedComponentsWithTagValues = new List<ComponentsWithSameConfigurationValue>();

            foreach (var tagValueToAdd in tagValuesToAdd)
            {
                var addedTagValueComponentsID = newMapValuesAndComponents.GetComponents(tagValueToAdd);
                ComponentsWithSameConfigurationValue tagValueAndComponent =
                    new ComponentsWithSameConfigurationValue(tagValueToAdd, addedTagValueComponentsID            );

                addedComponentsWithTagValues.Add(tagValueAndComponent);
            }

            if (addedComponentsWithTagValues.Count != 0)
            {
                addedTagsValues.Add(tag, addedComponentsWithTagValues);
            }
        }

        /// <summary>
        /// Pairs each added tag with its container from the upcoming map. The container is shared
        /// by reference, not copied.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> GetAddedTagsWithValuesAndComponents(TagMap newTagMap, IEnumerable<ConfigurationParameterBase> tagsToAdd)
        {
            Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> addedTagsAndValues = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            foreach (var tagToAdd in tagsToAdd)
            {
                // GetValuesAndComponents can return null for a tag the other map no longer has,
                // and that null is stored as is.
                ConfigurationValuesAndComponents tagValuesAndComponents = newTagMap.GetValuesAndComponents(tagToAdd); 
                addedTagsAndValues.Add(tagToAdd, tagValuesAndComponents);
            }
            return addedTagsAndValues;
        }
        #endregion

        /// <summary>
        /// Reads the children of &lt;Details&gt; in one fixed order: IsTaggable, Description,
        /// Units, Range, Values, IsValuesExtendable, Writeable, CanFetchedFromDevice,
        /// IsAdminCanEdit. Each one is optional. It then replaces the parameter's Details with a
        /// new object and consumes &lt;/Details&gt;.
        /// </summary>
        private static void ReadParamDetails(XmlReader paramReader, ref ConfigurationParameterBase configurationBase)
        {
            // Each block checks the current element's name and reads it only on a match. An
            // element out of this order is not read, and the final ReadEndElement then meets it
            // instead of </Details>.
            paramReader.MoveToContent();

            //IsTaggable, default is true
            if (paramReader.Name == TagMapXMLNodesAndAttributes.IsTaggable.ToString())
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
                // FormatException for other text, which ends parsing.
                string isTaggableString = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.IsTaggable.ToString());
                try
                {
                    Convert.ToBoolean(isTaggableString);
                }
                catch
                {
                    throw;
                }
            }

            //Description
            paramReader.MoveToContent();

            string strDescr = null;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.Description.ToString())
            {
                strDescr = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.Description.ToString());
            }


            //Units
            paramReader.MoveToContent();

            string strUnit = null;
            Common.Units.UnitBase unit = null;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.Units.ToString())
            {
                strUnit = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.Units.ToString());
                paramReader.MoveToContent();
                if (!string.IsNullOrEmpty(strUnit))
                {
                    Common.Units.UnitsEnum standUnit;
                    // A unit string that names a UnitsEnum member becomes a standard unit. Any
                    // other non-empty text is kept as a custom unit under that name.
                    if (Enum.TryParse<Common.Units.UnitsEnum>(strUnit, out standUnit))
                    {
                        unit = new Common.Units.StandartUnits(standUnit);
                    }
                    else
                    {
                        unit = new Common.Units.CustomUnit(strUnit);
                    }
                }
            }

            // Range
            paramReader.MoveToContent();
            ConfigurationRange range = null;

            if (paramReader.Name == TagMapXMLNodesAndAttributes.Range.ToString())
            {
                string strRange = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.Range.ToString());
                paramReader.MoveToContent();
                if (!string.IsNullOrEmpty(strRange))
                {
                    // The range text is parsed by ConfigurationRange's string constructor.
                    // WriteDetails writes it back through the range's ToString.
                    range = new ConfigurationRange(strRange);
                }
            }

            // values
            paramReader.MoveToContent();

            string[] values = null;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.Values.ToString())
            {
                string valuesStr = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.Values.ToString());
                if (!string.IsNullOrEmpty(valuesStr))
                {
                    // The list is split on every comma, so "1,2,3" gives "1", "2" and "3". A value
                    // whose text contains a comma is split into pieces.
                    values = valuesStr.Split(',');
                }
            }

            //IsValuesExtendable
            paramReader.MoveToContent();

            bool isValuesExtendable = false;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.IsValuesExtendable.ToString())
            {
                string extend = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.IsValuesExtendable.ToString());
                if (!string.IsNullOrEmpty(extend))
                {
                    // A missing or empty element leaves the flag false. The same default applies
                    // to CanFetchedFromDevice and IsAdminCanEdit.
                    isValuesExtendable = Convert.ToBoolean(extend);
                }
            }

            //Writable
            paramReader.MoveToContent();

            if (paramReader.Name == TagMapXMLNodesAndAttributes.Writeable.ToString())
            {
                string strWriteable = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.Writeable.ToString());
                paramReader.MoveToContent();
                if (!string.IsNullOrEmpty(strWriteable))
                {
                    Convert.ToBoolean(strWriteable);
                }
            }

            //CanFetchedFromDevice
            paramReader.MoveToContent();

            bool isDeviceParameter = false;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.CanFetchedFromDevice.ToString())
            {
                string strDeviceParameter = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.CanFetchedFromDevice.ToString());
                paramReader.MoveToContent();
                if (!string.IsNullOrEmpty(strDeviceParameter))
                {
                    isDeviceParameter = Convert.ToBoolean(strDeviceParameter);
                }
            }

            //IsAdminCanEdit
            paramReader.MoveToContent();

            bool isAdminCanEdit = false;
            if (paramReader.Name == TagMapXMLNodesAndAttributes.IsAdminCanEdit.ToString())
            {
                string str = paramReader.ReadElementString(TagMapXMLNodesAndAttributes.IsAdminCanEdit.ToString());
                paramReader.MoveToContent();
                if (!string.IsNullOrEmpty(str))
                {
                    isAdminCanEdit = Convert.ToBoolean(str);
                }
            }

            // A new Details object is built, so any Details the parameter had before, including
            // values set elsewhere, are replaced.
            ConfigurationParameterDetails det = new ConfigurationParameterDetails();
            if (!string.IsNullOrEmpty(strDescr))
            {
                det.Description = strDescr;
            }

            det.Units = unit;
            det.Range = range;
            if (values != null)
            {
                // The split strings are converted to typed values for the parameter's type. When
                // no Values element was present, det.Values keeps whatever the
                // ConfigurationParameterDetails constructor gives it.
                det.Values = ConfigurationParametersUtils.BuildConfigurationValues(configurationBase.ParameterType, values);
            }

            det.IsValuesExtendable = isValuesExtendable;
            det.IsDeviceParameter = isDeviceParameter;
            det.IsAdminCanEdit = isAdminCanEdit;
            configurationBase.Details = det;

            // Consumes </Details>. The caller then continues with the next Value or NoValue
            // sibling.
            paramReader.ReadEndElement();
        }

        /// <summary>
        /// Writes &lt;Details&gt; in the order ReadParamDetails expects. Description, Units, Range
        /// and Values are written only when they hold something. The three boolean flags are always
        /// written as "True" or "False".
        /// </summary>
        private static void WriteDetails(XmlWriter writer, ConfigurationParameterBase configParam)
        {
            writer.WriteStartElement(TagMapXMLNodesAndAttributes.Details.ToString());

            // An empty description is left out. The reader treats a missing Description the same
            // way, so it round-trips as no description.
            if (!string.IsNullOrEmpty(configParam.Details.Description))
            {
                writer.WriteElementString(TagMapXMLNodesAndAttributes.Description.ToString(), configParam.Details.Description.ToString());
            }

            if (configParam.Details.Units != null)
            {
                writer.WriteElementString(TagMapXMLNodesAndAttributes.Units.ToString(), configParam.Details.Units.Name);
            }

            if (configParam.Details.Range != null)
            {
                writer.WriteElementString(TagMapXMLNodesAndAttributes.Range.ToString(), configParam.Details.Range.ToString());
            }

            // Values are joined with commas to match the Split(',') in ReadParamDetails. For
            // example, values 1, 2 and 3 become "1,2".
            if (configParam.Details.Values != null && configParam.Details.Values.Count > 0)
            {
                string valuesString = "";
                foreach (var val in configParam.Details.Values)
                {
                    valuesString += val.ToString() + ",";
                }

                // The join appends a comma after every value, so the last character is always a
                // comma and is dropped here. For example, "1,2,3," becomes "1,2,3".
                valuesString = valuesString.Remove(valuesString.Length - 1);// remove last ','

                writer.WriteElementString(TagMapXMLNodesAndAttributes.Values.ToString(), valuesString);
            }

            // CanFetchedFromDevice carries IsDeviceParameter, and the reader maps it back to that
            // property.
            writer.WriteElementString(TagMapXMLNodesAndAttributes.IsValuesExtendable.ToString(), configParam.Details.IsValuesExtendable.ToString());
            writer.WriteElementString(TagMapXMLNodesAndAttributes.CanFetchedFromDevice.ToString(), configParam.Details.IsDeviceParameter.ToString());
            writer.WriteElementString(TagMapXMLNodesAndAttributes.IsAdminCanEdit.ToString(), configParam.Details.IsAdminCanEdit.ToString());

            writer.WriteEndElement();
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes only the lock. Calls made afterwards to methods that take the lock throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if (_mapLock != null)
            {
                _mapLock.Dispose();
            }
        }

        #endregion

        #region members internal classes and enums

        /// <summary>
        /// The members' ToString names are used as the XML element and attribute names. Renaming a
        /// member changes the file format, and old documents would then no longer parse.
        /// </summary>
        enum TagMapXMLNodesAndAttributes
        {
            Tags, Tag, Name, Type, Value, NoValue, Component, ID, Val, Details, IsTaggable, Description, Units, Range, Values, IsValuesExtendable, Writeable, CanFetchedFromDevice, IsAdminCanEdit
        }
        #endregion

        /// <summary>
        /// Two maps are equal when they hold the same set of tags, by the keys' equality, and each
        /// tag's containers compare equal through their Equals. A null container matches only a
        /// null one.
        /// </summary>
        public override bool Equals(object obj)
        {
            TagMap tagMap = obj as TagMap;
            if (tagMap == null) return false;
            else
            {
                
                // Checking the counts first means that, once every local tag is found in the other
                // map, the two tag sets are the same.
                if (_map.Keys.Count != tagMap.GetTags().Count()) return false;
                foreach (var tag in _map.Keys)
                {
                    if (!tagMap.IsTagExist(tag)) return false;

                    ConfigurationValuesAndComponents valsAndComps = _map[tag];
                    ConfigurationValuesAndComponents tagMapValAndComps = tagMap.GetValuesAndComponents(tag);
                    if (valsAndComps != null)
                    {
                        if (valsAndComps.Equals(tagMapValAndComps) == false)
                            return false;
                    }
                    else if (tagMapValAndComps != null)
                        return false;

                }

                return true;
            }
        }

        public override int GetHashCode()
        {
            return _map.GetHashCode();
        }
    }
}
