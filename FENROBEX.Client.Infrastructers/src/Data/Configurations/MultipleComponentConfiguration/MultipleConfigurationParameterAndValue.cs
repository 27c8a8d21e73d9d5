/*
 * Presents a parameter whose value is held per component in a MultipleValue, through the same
 * interface as a single-component value. ConfigurationValue is the common value, null when
 * components differ, and UpdateValue(BaseValue) overwrites every component. IsEditable also
 * requires IsShared, so a parameter missing from some components is read-only.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration
{
    public class MultipleConfigurationParameterAndValue : IClientConfigurationParameterAndValue
    {
        private MultipleValue _value;
        private Boolean _isEditable;
        public MultipleConfigurationParameterAndValue(Guid component, ClientConfigurationParameterAndValue value) 
        {
            // The seed component's value comes from the given object; its SignAsTag and IsEditable
            // are copied once, not linked.
            this._value = new MultipleValue();
            this.SignAsTag = value.SignAsTag;
            this.IsEditable = value.IsEditable;
            this._value.AddValue(component, value.ConfigurationValue);
            this.ConfigurationParameter = value.ConfigurationParameter;
            // Starts shared; the owning group resets this after creation where needed.
            this.IsShared = true;

        }
        public ConfigurationParameterBase ConfigurationParameter
        {
            get;
            private set;
        }
        public BaseValue ConfigurationValue
        {
            get { return this._value.Value; }
        }

        public Boolean SignAsTag
        {
            get;
            set;
        }


        public Boolean IsEditable
        {
            // Example: _isEditable true with IsShared false gives false.
            get { return this._isEditable && this.IsShared; }
            set { this._isEditable = value; }
        }

        public Boolean IsShared { get; set; }
        public void UpdateValue(BaseValue value)
        {
            this._value.SetValue(value);
        }
        public Boolean IsEmplty
        {
            get { return this._value.IsEmpty; }
        }
        public void AddValue(Guid component, BaseValue value)
        {
            this._value.AddValue(component, value);
        }

        public void UpdateValue(Guid component, BaseValue value)
        {
            this._value.UpdateValue(component, value);
        }
        public void RemoveValue(Guid component)
        {
            this._value.RemoveValue(component);
        }

        public bool DoesContainValuesForAllComponets(IEnumerable<Guid> fullListOfcomponents)
        {
            // True when every component in the list holds a value; a null list gives false.
            return fullListOfcomponents != null && fullListOfcomponents.Except<Guid>(this._value.Components).Count<Guid>() == 0;
        }

   

        /// <summary>
        /// With a common value, returns only that value; otherwise returns every component's value,
        /// which may include nulls and repeats.
        /// </summary>
        public IEnumerable<BaseValue> GetAllValues()
        {
            if (this.ConfigurationValue != null)
            {
                return new List<BaseValue>() { this.ConfigurationValue };
            }
            return this._value.GetAllValues();
        }

        public BaseValue GetValue(Guid component)
        {
            return _value.GetValue(component);
        }

        /// <summary>
        /// Kept only here and not taken from the constructor's argument, so it starts at
        /// default(PQZStatus).
        /// </summary>
        public PQZStatus Status
        {
            get;
            set; 
        }
    }
}
