/*
 * Keeps one value per component ID and a single common value derived from them, which is null when
 * they differ. AddValue and RemoveValue rebuild the common value from the whole map. UpdateValue
 * only compares the new value with the current common value, and SetValue writes one value to
 * every component. GetValue prefers the common value over the component's own.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{    
    public class MultipleValue
    {
        /// <summary>
        /// Values of these types are compared in neighbouring pairs with Equals instead of through
        /// Distinct.
        /// </summary>
        private static HashSet<FENROBEXType> _vectorTypes = new HashSet<FENROBEXType>()
        {
        FENROBEXType.VUINT4,
        FENROBEXType.VUINT2,
        FENROBEXType.VUINT4,
        FENROBEXType.VINT1,
        FENROBEXType.Vector_IntegerValue_Array_Int16,
        FENROBEXType.VINT4,
        FENROBEXType.VINT8,
        FENROBEXType.VUINT4};

        private IDictionary<Guid, BaseValue> _map;
        /// <summary>
        /// Null means the values disagree, the map is empty, or the stored value itself is null.
        /// </summary>
        private BaseValue _currentValue;
        public MultipleValue()
        {
            this._map = new Dictionary<Guid, BaseValue>();
        }
        public BaseValue Value
        {
            get { return this._currentValue; }
        }
        public void AddValue(Guid componentID, BaseValue value)
        {
            this._map[componentID] = value;
            this.RecalculateValue();
        }
        public void RemoveValue(Guid componentID)
        {
            this._map.Remove(componentID);
            this.RecalculateValue();
        }

        private void RecalculateValue()
        {
            // With zero or one entry, the common value is that entry or null.
            if (this._map.Count > 1)
            {
                BaseValue any = this._map.Values.First();
                // Only the first value's type is inspected; if the first value is null, the common
                // value becomes null.
                if (any == null)
                {
                    this._currentValue = null;
                    return;
                }
                FENROBEXType type = any.Type;
                if (this.IsVector(type))//Vector check each value one by one
                {
                    List<BaseValue> temp = this._map.Values.ToList();
                    // Neighbouring values are compared: [a, a, b] fails at index 1 and gives null.
                    // If all pairs are equal, the first value is used.
                    for (int i = 0; i < temp.Count - 1; i++)
                    {
                        if (!temp[i].Equals(temp[i + 1]))
                        {
                            this._currentValue = null;
                            return;
                        }
                    }
                    this._currentValue = this._map.Values.First();
                    return;
                }
                else
                {
                    // Distinct relies on the values' Equals and GetHashCode. Exactly one distinct
                    // value becomes the common value, so {5, 5} gives 5 while {5, 6} gives null.
                    var temp = this._map.Values.Distinct();
                    if (temp == null)
                    {
                        this._currentValue = null;
                        return;
                    }
                    var diff = new List<BaseValue>(temp);
                    if (diff.Count == 0 || diff.Count > 1)
                    {
                        this._currentValue = null;
                        return;
                    }
                    if (diff.Count == 1)
                    {
                        this._currentValue = diff[0];
                        return;
                    }

                }
            }
            else
            {
                this._currentValue = this._map.Values.FirstOrDefault();
            }
            }
        
        private bool IsVector(FENROBEXType type)
        {
            return _vectorTypes.Contains(type);
        }

        /// <summary>
        /// Overwrites every component's entry so that the map and the common value agree. The keys
        /// are copied first because the map is written during the loop.
        /// </summary>
        public void SetValue(BaseValue value)
        {
            this._currentValue = value;
            foreach (Guid g in new List<Guid>(this._map.Keys))
            {
                this._map[g] = value;
            }
        }
        public bool IsEmpty
        {
            get
            {
                return this._map.Count == 0;
            }
        }

        /// <summary>
        /// Returns the live key collection, not a copy, so it reflects later adds and removes.
        /// </summary>
        public IEnumerable<Guid> Components
        {
            get
            {
                return this._map.Keys;
            }
        }

        public IEnumerable<BaseValue> GetAllValues()
        {
            return this._map.Values;
        }

        /// <summary>
        /// Does not rebuild from the map. A non-null common value is cleared by a null or differing
        /// value: with common 5, updating to 5 keeps 5 and updating to 6 sets null. A common value
        /// that is already null stays null.
        /// </summary>
        public void UpdateValue(Guid component, BaseValue value)
        {
            this._map[component] = value;
            if (this._currentValue != null)//check for null values to prevent mass update bug
            {
                if (value == null) 
                { 
                    this._currentValue = null;
                     return;
                }
                if (!value.Equals(this._currentValue))
                {
                    this._currentValue = null;
                }
            }
            
        }

        /// <summary>
        /// Example: with common value 5, any ID gets 5, even one not in the map. Otherwise the
        /// component's own value is returned, or null.
        /// </summary>
        public BaseValue GetValue(Guid component)
        {
            if (this._currentValue != null)
            {
                return this._currentValue;
            }
            BaseValue value;
            if (this._map.TryGetValue(component, out value))
            {
                return value;
            }
            return null;
        }
    }
}
