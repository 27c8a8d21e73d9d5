/*
 * Tracks which components hold which configuration value. ComponentsWithSameConfigurationValue
 * ties one BaseValue to a set of component Guids. ConfigurationValuesAndComponents keys those sets
 * by value in a dictionary, giving a reverse index that callers update through add, remove and
 * replace calls. Because values are dictionary keys, lookups depend on the Equals and GetHashCode
 * of BaseValue. ConfigurationValueAndTimes<T> separately pairs a value with a start and end time
 * and sorts by start time.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using System;

namespace FENROBEX.Data.Configurations.ConfigurationValues
{
    /// <summary>
    /// Configuration value and the components guids that are linked to.
    /// </summary>
    public class ComponentsWithSameConfigurationValue     
    {
        /// <summary>
        /// The value shared by every Guid in Components; it is fixed once constructed.
        /// </summary>
        public BaseValue ConfigurationValue { get; private set; }

        #region components

        /// <summary>
        /// the components that are uses like this configuration.
        /// </summary>
        public HashSet<Guid> Components { get; private set; }

        #endregion

        #region constructors 

        /// <summary>
        /// The Guids are copied into a new HashSet, so duplicates collapse and later changes to the
        /// caller's collection do not reach this object.
        /// </summary>
        public ComponentsWithSameConfigurationValue(BaseValue value, IEnumerable<Guid> components)
            : base()
        {
            ConfigurationValue = value;
            this.Components = new HashSet<Guid>(components);
        }
        /// <summary>
        /// Starts with no components; AddComponent fills it.
        /// </summary>
        public ComponentsWithSameConfigurationValue(BaseValue value)
            : base()
        {
            ConfigurationValue = value;
            this.Components = new HashSet<Guid>();
        }

        #endregion

        #region add remove and IsConfigurationExists

        //**************** add remove and IsConfigurationExists ************************



        public void AddComponent(Guid comp)
        {
            // Adding a Guid that is already present leaves the set unchanged.
            Components.Add(comp);
        }

        /// Return true if exist and be removed
        /// Else return false
        public bool RemoveComponent(Guid comp)
        {
            return Components.Remove(comp);
        }

        public bool IsComponentExists(Guid comp)
        {
            return Components.Contains(comp);
        }

        /// <summary>
        /// Equal when the values are equal and both sets hold the same Guids, whatever their order.
        /// </summary>
        public override bool Equals(object obj)
        {
            ComponentsWithSameConfigurationValue valuesAndComponentsOther = obj as ComponentsWithSameConfigurationValue;
            if (valuesAndComponentsOther == null)
            {
                return false;
            }
            
            if (!ConfigurationValue.Equals(valuesAndComponentsOther.ConfigurationValue))
            {
                return false;
            }
            if (!Components.SetEquals(valuesAndComponentsOther.Components))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return ConfigurationValue.GetHashCode() ^ Components.GetHashCode();
        }

        public bool HasComponents
        {
            get
            {
                // True once at least one Guid is present; ConfigurationValuesAndComponents uses
                // this to skip values nobody holds.
                return (Components.Count>0);
            }
        }

        #endregion

    }

    /// <summary>
    /// A value valid from StartTime to EndTime; comparison and sorting look at StartTime only.
    /// </summary>
    public class ConfigurationValueAndTimes<T> : IComparable
    {
        public T Value { get; set; }
        public Int64 StartTime { get; set; }
        public Int64 EndTime { get; set; }

        /// <summary>
        /// With no end time given, EndTime is Int64.MaxValue, meaning the value stays in force
        /// indefinitely.
        /// </summary>
        public ConfigurationValueAndTimes(T value, Int64 startTime)
        {
            Value = value;
            StartTime = startTime;
            EndTime = Int64.MaxValue;
        }

        public ConfigurationValueAndTimes(T value, Int64 startTime, Int64 endTime)
        {
            Value = value;
            StartTime = startTime;
            EndTime = endTime;
        }

        public override bool Equals(object obj)
        {
            bool toRet = false;

            ConfigurationValueAndTimes<T> valueAndTime = obj as ConfigurationValueAndTimes<T>;
            if (valueAndTime == null)
            {
                return false;
            }

            // All three of start, end and value must match; any one difference makes the objects
            // unequal.
            if(StartTime == valueAndTime.StartTime)
            {
                if (Value.Equals(valueAndTime.Value) && EndTime == valueAndTime.EndTime)
                {
                    toRet = true;
                }
            }

            return toRet;
        }

        /// <summary>
        /// Value is left out of the hash, which still agrees with Equals because equal objects must
        /// share both times.
        /// </summary>
        public override int GetHashCode()
        {
            // _startTime as Int64 with _endTime as Int64
            return StartTime.GetHashCode() ^ EndTime.GetHashCode();
        }

        /// <summary>
        /// Orders by StartTime alone, e.g. starts of 10 and 20 give -1, and equal starts give 0
        /// even when values differ. A null argument or one of another type leaves other null, and
        /// reading other.StartTime then throws NullReferenceException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            ConfigurationValueAndTimes<T> other = obj as ConfigurationValueAndTimes<T>;
            
            if (StartTime < other.StartTime)
            {
                return -1;
            }
            else if (StartTime > other.StartTime)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public override string ToString()
        {
            // Prints only the start time, e.g. "StartTime = 42".
            return "StartTime = " + StartTime.ToString();
        }

    }

    /// <summary>
    /// Reverse index from each configuration value to the set of components currently holding it.
    /// </summary>
    public class ConfigurationValuesAndComponents
    {


        /// <summary>
        /// Each key maps to the entry whose ConfigurationValue is that same key.
        /// </summary>
        private Dictionary<BaseValue, ComponentsWithSameConfigurationValue> _valueAndComponents;

        #region constructors

        public ConfigurationValuesAndComponents()
        {

            _valueAndComponents = new Dictionary<BaseValue, ComponentsWithSameConfigurationValue>();
        }

        /// <summary>
        /// Pre-seeds noValue and each optional value with an empty component set. Values whose text
        /// matches noValue's, and repeats, are skipped. For example, optional values A, A and one
        /// printing like noValue give the keys noValue and A.
        /// </summary>
        public ConfigurationValuesAndComponents(List<BaseValue> optionalValues, NoValue noValue)
        {
            _valueAndComponents = new Dictionary<BaseValue, ComponentsWithSameConfigurationValue>();

            _valueAndComponents.Add(noValue, new ComponentsWithSameConfigurationValue(noValue));
            // A null list leaves only the noValue entry.
            if (optionalValues != null)
            {
                foreach (BaseValue value in optionalValues)
                {
                    //if value is not noVlaue and is not contained in the dictionary
                    if (value.ToString() != noValue.ToString() && !_valueAndComponents.ContainsKey(value))
                    {
                        _valueAndComponents.Add(value, new ComponentsWithSameConfigurationValue(value));
                    }
                }
            }

        }
        #endregion constructors

        #region AddRemoveIsConfigurationExists
        //***************** add remove and IsConfigurationExists ************************

        public void AddTagValueAndComponent(BaseValue value, Guid component)
        {
            // Creates the value's entry on first use, so callers need not register values first.
            if (_valueAndComponents.ContainsKey(value))
            {
                _valueAndComponents[value].AddComponent(component);
            }
            else
            {
                ComponentsWithSameConfigurationValue componentsWithSameValue = new ComponentsWithSameConfigurationValue(value);
                componentsWithSameValue.AddComponent(component);

                _valueAndComponents.Add(value, componentsWithSameValue);
            }
        }

        public void AddTagValueComponents(ComponentsWithSameConfigurationValue valueAndComponents)
        {
            // Overwrites any existing entry for that value, discarding the components it held.
            _valueAndComponents[valueAndComponents.ConfigurationValue] = valueAndComponents;
            
        }

        public void RemoveTagValue(BaseValue value)
        {
            // Drops the value together with all its component links; an unknown value is ignored.
            _valueAndComponents.Remove(value);
        }

        public bool TryRemoveTagValueComponent(BaseValue value, Guid component)
        {
            // False when the value is unknown or the component was not under it.
            return _valueAndComponents.ContainsKey(value) ? _valueAndComponents[value].RemoveComponent(component) : false;
        }

        public bool DoesValueHasComponents(BaseValue value)
        {
            return _valueAndComponents.ContainsKey(value) && _valueAndComponents[value].HasComponents;
        }

        public IEnumerable<Guid> GetComponents(BaseValue value)
        {
            List<Guid> componentsInValue = null;

            if (_valueAndComponents.ContainsKey(value))
            {
                // Returns a copy, so callers cannot change the stored set through the result.
                componentsInValue = new List<Guid>(_valueAndComponents[value].Components);
                return componentsInValue;
            }
            else
            {
                componentsInValue = new List<Guid>();
                return componentsInValue;
            }
        }

        public bool IsComponentHasTagValue(BaseValue value, Guid compID)
        {
            bool toRet = false;
            ComponentsWithSameConfigurationValue comonentsWithSameValue;
            // The value must be known and must list the component; either miss gives false.
            if (_valueAndComponents.TryGetValue(value, out comonentsWithSameValue) && comonentsWithSameValue.Components.Contains(compID))
                {
                    toRet = true;
                }
            return toRet;

        }

        public bool TryGetComponents(BaseValue value, out ComponentsWithSameConfigurationValue componentsAndValue)
        {
            return _valueAndComponents.TryGetValue(value, out componentsAndValue); 
        }
        
        public void AddComponent(Guid componentGuid, NoValue noVal)
        {
            // The noValue key must already exist, as the seeding constructor ensures; otherwise
            // the indexer throws KeyNotFoundException.
            _valueAndComponents[noVal].AddComponent(componentGuid);
        }
     
        public void RemoveComponent(Guid componentGuid)
        {
            // Removes the component under every value, so no value keeps a link to it afterwards.
            foreach (var valueAndComponent in _valueAndComponents.Values)
            {
                valueAndComponent.RemoveComponent(componentGuid);
            }

        }

        public IEnumerable<BaseValue> GetTagValues()
        {
            // Returns the live key collection rather than a copy, so it reflects later additions
            // and removals.
            return _valueAndComponents.Keys;
        }

        public IEnumerable<BaseValue> GetTagValuesIfComponentHoldValue()
        {
            List<BaseValue> valuesInCOntainer = new List<BaseValue>();
            foreach (BaseValue currentValue in _valueAndComponents.Keys)
            {
                // Keeps only values with at least one component, e.g. keys noValue (empty) and A
                // (one Guid) yield just A.
                if (DoesValueHasComponents(currentValue))
                    valuesInCOntainer.Add(currentValue);
            }
            return valuesInCOntainer;
        }

        public bool IsValueExists(BaseValue value)
        {
            return _valueAndComponents.ContainsKey(value);
        }

        /// <summary>
        /// Moves a component to newValue. It first tries oldValue; if that fails, the first other
        /// value holding the component loses it. With a null oldValue no removal happens at all.
        /// Example: the component sits under B, oldValue is A, newValue is C. Removal from A fails,
        /// the scan removes it from B, and it is added under C.
        /// </summary>
        public void ReplaceComponentValue(Guid componentGuid, BaseValue oldValue, BaseValue newValue)
        {
            /////////////// remove the component from old value /////////////
            if (oldValue != null && !TryRemoveTagValueComponent(oldValue, componentGuid))
            {
                // old value did not hold the component, remove it from any value
                foreach (BaseValue currentValue in GetTagValues())
                {
                    // Stops at the first value that held the component, so any further copies of
                    // the component under other values remain.
                    if (TryRemoveTagValueComponent(currentValue, componentGuid))
                        break;
                }
            }
            // Runs even when nothing was removed, so an unknown component is simply added under
            // newValue.
            AddTagValueAndComponent(newValue, componentGuid);

        }

        public bool IsComponentExists(Guid compID)
        {
            // Scans every value's set, costing one lookup per value.
            foreach (ComponentsWithSameConfigurationValue values in _valueAndComponents.Values)
            {
                if (values.Components.Contains(compID))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            ConfigurationValuesAndComponents valueAndComponentsOther = obj as ConfigurationValuesAndComponents;
            if (valueAndComponentsOther == null)
            {
                return false;
            }
            // Different key counts settle inequality at once, before any per-value comparison.
            if (this._valueAndComponents.Keys.Count != valueAndComponentsOther.GetTagValues().Count())
            {
                return false;
            }
            foreach (BaseValue val in _valueAndComponents.Keys)
            {
                ComponentsWithSameConfigurationValue componentsWithSameValueOther;
                // Every key here must also be a key there; together with equal counts, this makes
                // the key sets identical.
                if (!valueAndComponentsOther.TryGetComponents(val, out componentsWithSameValueOther))
                {
                    return false;
                }
                ComponentsWithSameConfigurationValue componentsThisValue = _valueAndComponents[val];
                // A null entry matches only a null entry in the other container.
                if (componentsThisValue != null)
                {
                    if (!componentsThisValue.Equals(componentsWithSameValueOther))
                    {
                        return false;
                    }
                }
                else
                {
                    if (componentsWithSameValueOther != null)
                    {
                        return false;
                    }
                }
            }
            return true;
            
        }
        public override int GetHashCode()
        {
            return this._valueAndComponents.GetHashCode();
        }

        #endregion
    }

}
