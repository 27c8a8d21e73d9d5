/*
 * Wraps a typed value with an editable string form. Setting StringFloatPointValue stores the text,
 * calls the virtual SetNativeValue hook, then raises ValueChanged. The base hooks do nothing, so
 * any conversion between text and Value comes from subclasses.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class FENROBEXFloatPointValueWrapper<T> : FENROBEXValue<T>
    {
        private string _stringValue;
        public FENROBEXFloatPointValueWrapper(FENROBEXValue<T> value)
            : base(value.Value, value.Type)
        {
            _stringValue = value.ToString();
        }
        public FENROBEXFloatPointValueWrapper(BaseValue value, FENROBEXType type):base(default(T),type)
        {
            // A null value leaves Value at the default(T) passed to base and the text empty.
            // NoValue gives the same result but sets Value explicitly.
            if (value == null)
            {
                _stringValue = string.Empty;
                return;
            }
            if (value is NoValue)
            { 
                _stringValue = string.Empty;
                this.Value = default(T);
                return;

            }
            // SetValue runs before the text is captured, so an override sees the value first.
            this.SetValue(value);
            _stringValue = value.ToString();
            
        }
        protected virtual void SetValue(BaseValue value)
        {

        }
        public string StringFloatPointValue
        { 
            get
            { 
                return _stringValue;
            }
            set
            {
                _stringValue = value;
                this.SetNativeValue(value);
                this.NotifyChange();
            }
        }
        protected virtual void SetNativeValue(string value)
        {
        }
        public void NotifyChange()
        {
            if (this.ValueChanged != null)
            {
                // Subscribers receive this wrapper as sender and null event args.
                this.ValueChanged(this, null);
            }
        }
        public event EventHandler ValueChanged;
    }
}
