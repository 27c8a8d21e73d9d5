/*
 * Adds client-side flags to the shared parameter-and-value type: a tag marker and an editability
 * switch. It also exposes the base parameter, value, status and update through
 * IClientConfigurationParameterAndValue by explicit implementation. The copy constructor takes
 * over only the source's parameter, value and status; other members of the source are not carried
 * across.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class ClientConfigurationParameterAndValue : ConfigurationParameterAndValue, IClientConfigurationParameterAndValue          
    {
        /// <summary>
        /// Defaults to true, so every constructor except the copy constructor yields an object that
        /// is editable unless its status is Inactive.
        /// </summary>
        private bool _isEditable = true;
        public ClientConfigurationParameterAndValue(ConfigurationParameterBase conf, PQZStatus status = PQZStatus.OK)
            : base(conf, status)
        { 
        }
        public ClientConfigurationParameterAndValue(StandardConfiguration conf, PQZStatus status = PQZStatus.OK) : base(conf,status) { }
        public ClientConfigurationParameterAndValue(ConfigurationParameterBase conf,BaseValue value, PQZStatus status = PQZStatus.OK)
            : base(conf,value,status)
        {
        }
        /// <summary>
        /// cpv is dereferenced in the base call before the body runs, so it must not be null.
        /// </summary>
        public ClientConfigurationParameterAndValue(ConfigurationParameterAndValue cpv, Boolean signAsTag = false, bool isEditable = true):base(cpv.ConfigurationParameter, cpv.ConfigurationValue, cpv.Status) 
        {
            this.SignAsTag = signAsTag;
            this._isEditable = isEditable;
        }
        public Boolean SignAsTag { get; set; }

        public bool IsEditable
        {
            get
            {
                 // An Inactive status overrides the stored flag: with _isEditable true and Status
                 // Inactive the result is false.
                 return Status != PQZStatus.Inactive && _isEditable;
            }
        }
        /// <summary>
        /// The explicit interface members forward to base, so callers holding the interface reach
        /// the same state as callers holding the class.
        /// </summary>
        ConfigurationParameterBase IClientConfigurationParameterAndValue.ConfigurationParameter
        {
            get { return base.ConfigurationParameter; }
        }

        BaseValue IClientConfigurationParameterAndValue.ConfigurationValue
        {
            get { return base.ConfigurationValue; }
        }

        void IClientConfigurationParameterAndValue.UpdateValue(FENROBEX.Data.Common.Values.BaseValue value)
        {
            base.UpdateValue(value);
        }

        PQZStatus IClientConfigurationParameterAndValue.Status
        {
            get
            {
                return base.Status;
            }
            set
            {
                base.Status = value;
            }
        }
    }
}
