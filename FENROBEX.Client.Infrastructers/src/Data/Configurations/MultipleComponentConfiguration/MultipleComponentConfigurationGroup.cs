/*
 * Merges the configurations of several components in one group so they can be shown and edited
 * together. Each parameter maps to a MultipleConfigurationParameterAndValue holding one value per
 * component. IsShared marks parameters held by every component, and only shared ones report as
 * editable. Components join through the constructor or AddComponent and leave through
 * RemoveComponent, which drops parameters that no component holds any more. UpdateValue writes one
 * value to all components of a parameter, UpdateConfigurations writes for one component, and
 * GetConfigurationsOfComponent rebuilds a single component's container.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration
{
    public class MultipleComponentConfigurationGroup 
    {
        /// <summary>
        /// The first component defines the group, so every parameter it has starts shared. tagsMap
        /// is queried once per parameter, so it must be non-null whenever configurations has
        /// entries.
        /// </summary>
        public MultipleComponentConfigurationGroup(Guid componentID, ConfigurationParameterAndValueContainer configurations, HashSet<ConfigurationParameterBase> tagsMap, String groupKey)
        {
            this.Components = new HashSet<Guid>();
            this.Components.Add(componentID);
            this.Configurations = new Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue>();
            this.Group = groupKey;
            foreach (ConfigurationParameterAndValue cpav in configurations)
            {
                ClientConfigurationParameterAndValue client = new ClientConfigurationParameterAndValue(cpav,false,true);
                client.SignAsTag = tagsMap.Contains(cpav.ConfigurationParameter);
                MultipleConfigurationParameterAndValue value = new MultipleConfigurationParameterAndValue(componentID, client);
                value.IsShared = true;
                // Because the indexer assigns, a parameter that appears twice keeps the later
                // entry.
                this.Configurations[cpav.ConfigurationParameter] = value;
            }
        }
        public HashSet<Guid> Components { get; private set; }
        public Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue> Configurations { get; private set; }
        public void RemoveComponent(Guid component, IEnumerable<Guid> allComponents)
        {
            this.Components.Remove(component);
            // Iterates a copy of the values because the loop removes entries from Configurations.
            foreach (MultipleConfigurationParameterAndValue val in new List<MultipleConfigurationParameterAndValue>(this.Configurations.Values))
            {
                val.RemoveValue(component);
                // A parameter left with no component values is dropped from the group.
                if (val.IsEmplty)
                {
                    this.Configurations.Remove(val.ConfigurationParameter);
                }
                else
                {
                    // Shared only if every component in allComponents still holds a value.
                    val.IsShared = val.DoesContainValuesForAllComponets(allComponents);
                }
            }
        }

        public void AddComponent(Guid componentID, ConfigurationParameterAndValueContainer configurations)
        {
            // Delegates with an empty tag set, so parameters first introduced by this component
            // are never marked as tags.
            HashSet<ConfigurationParameterBase> tagsMap = new HashSet<ConfigurationParameterBase>();
            this.AddComponent(componentID, configurations, tagsMap);
            
        }
        public void AddComponent(Guid componentID, ConfigurationParameterAndValueContainer configurations, HashSet<ConfigurationParameterBase> tagsMap)
        {
            this.Components.Add(componentID);
            // A parameter is shared after the join only if it was shared before and the new
            // component has it. Example: with A and B shared and a new component holding A and C,
            // sharedParams is {A}. This is computed before the loop, which adds the new
            // component's parameters.
            HashSet<ConfigurationParameterBase> sharedParams = new HashSet<ConfigurationParameterBase>(this.Configurations.Values.Where(p => p.IsShared).Select<MultipleConfigurationParameterAndValue,ConfigurationParameterBase>(p => p.ConfigurationParameter).Intersect(configurations.GetAllConfigurationsParameter()));

            foreach(ConfigurationParameterAndValue cpav in configurations)
            {
                MultipleConfigurationParameterAndValue value;
                if (this.Configurations.TryGetValue(cpav.ConfigurationParameter, out value))
                {
                    // For a known parameter, the component's value is added and MultipleValue
                    // recomputes the common value.
                    value.AddValue(componentID, cpav.ConfigurationValue);
                }
                else
                {
                    ClientConfigurationParameterAndValue client = new ClientConfigurationParameterAndValue(cpav, false, true);
                    client.SignAsTag = tagsMap.Contains(cpav.ConfigurationParameter);
                    MultipleConfigurationParameterAndValue val = new MultipleConfigurationParameterAndValue(componentID, client);
                    // A parameter only the new component has cannot be shared, since earlier
                    // components lack it.
                    val.IsShared = false;
                    this.Configurations[cpav.ConfigurationParameter] = val;
                }
            }
           
            // Every parameter is reset from sharedParams, so a shared parameter the new component
            // lacks loses its shared status, and a newly added one stays unshared.
            foreach (MultipleConfigurationParameterAndValue val in this.Configurations.Values)
            {
                val.IsShared = sharedParams.Contains(val.ConfigurationParameter);
            }
        }
        public IEnumerable<IClientConfigurationParameterAndValue> GetConfigurations()
        {
            // The identity Select yields a lazy sequence typed as the interface. Modifying
            // Configurations while a caller enumerates it throws InvalidOperationException.
            return this.Configurations.Values.Select<MultipleConfigurationParameterAndValue, MultipleConfigurationParameterAndValue>(value => value);
        }
        public String Group { get; set; }
        /// <summary>
        /// Becomes true once RemoveComponent has removed the last component.
        /// </summary>
        public Boolean IsEmpty { get { return Components.Count == 0; } }

        /// <summary>
        /// Sets the value for all components of the parameter at once; an unknown parameter is
        /// ignored.
        /// </summary>
        public void UpdateValue(BaseValue value, ConfigurationParameterBase parameter)
        {
            MultipleConfigurationParameterAndValue bc;
            if (this.Configurations.TryGetValue(parameter, out bc))
            {
                bc.UpdateValue(value);
            }
        }


        /// <summary>
        /// GetValue returns the common value when one exists, otherwise the component's own value
        /// or null. Example: if only component Y holds P with value 5, P's common value is 5, so a
        /// component X lacking P still receives 5.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsOfComponent(Guid componentID)
        {
           
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            foreach (KeyValuePair<ConfigurationParameterBase,MultipleConfigurationParameterAndValue> kv in this.Configurations)
            {
                container.Add(kv.Key, kv.Value.GetValue(componentID));
            }
            return container;
        }

        /// <summary>
        /// A null container is ignored. Unlike AddComponent, this neither adds the component to
        /// Components nor recomputes IsShared. A parameter new to the group is created unshared for
        /// this component alone, without a tag mark.
        /// </summary>
        internal void UpdateConfigurations(Guid component, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            if (configurationParameterAndValueContainer != null)
            {
                foreach (ConfigurationParameterAndValue cpav in configurationParameterAndValueContainer.GetAllConfigurationsParameterAndValues())
                {
                    MultipleConfigurationParameterAndValue value;
                    if (this.Configurations.TryGetValue(cpav.ConfigurationParameter, out value))
                    {
                        // Writing one component's value can clear the common value when it differs
                        // from it; see MultipleValue.UpdateValue.
                        value.UpdateValue(component, cpav.ConfigurationValue);
                    }
                    else
                    {
                        value = new MultipleConfigurationParameterAndValue(component, new ClientConfigurationParameterAndValue(cpav.ConfigurationParameter, cpav.ConfigurationValue));
                        value.IsShared = false;
                        this.Configurations[value.ConfigurationParameter] = value;
                    }
                }
            }
        }

        internal bool TryGetConfiguration(StandardConfigurationEnum en, out BaseValue bv)
        {
            // Maps the enum to its parameter through the StandardConfigurationMapping singleton,
            // then looks that parameter up in this group.
            ConfigurationParameterBase cpb = StandardConfigurationMapping.Instance.GetParameterBase(en);
            return this.TryGetConfiguration(cpb, out bv);
        }
        internal bool TryGetConfiguration(ConfigurationParameterBase parameter, out BaseValue bv)
        {
            bv = null;
            MultipleConfigurationParameterAndValue value;
            if (this.Configurations.TryGetValue(parameter, out value))
            {
                // bv is the common value, which is null when components disagree, so a true result
                // can come with a null bv.
                bv = value.ConfigurationValue;
                return true;
            }
            return false;
        }
    }
}
