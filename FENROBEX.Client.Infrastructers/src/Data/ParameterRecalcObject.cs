/*
 * Holds the measurement parameters to recalculate and writes their codes into a configuration
 * container as one list value. The constructor rejects null, so HasParameters can count
 * ParameterList straight away, while FetchFromDeviceParameterList is only stored here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class ParameterRecalcObject
    {
        public ParameterRecalcObject(IEnumerable<MeasurementParameterBase> parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters" );
            ParameterList = parameters;
        }
        public IEnumerable<MeasurementParameterBase> FetchFromDeviceParameterList { get; set; }
        public IEnumerable<MeasurementParameterBase> ParameterList { get; set; }
        /// <summary>
        /// Count() enumerates the whole sequence each time this property is read.
        /// </summary>
        public bool HasParameters { get { return ParameterList.Count() > 0; } }
        /// <summary>
        /// fill recalc parameters
        /// </summary>
        /// <param name="configurations"></param>
        public void FillRecalcParams(ConfigurationParameterAndValueContainer configurations)
        {
            // With no parameters, no list of parameters to recalculate is added to the configurations.
            if (HasParameters)
            {
                // Each parameter adds one code string, in ParameterList order, and the whole list
                // is added under the recalculate-group configuration key.
                var strParams = new ListValuesContainer<string>();
                foreach (var aParameter in ParameterList)
                {
                    strParams.Add(aParameter.BuidCodeFromParameter());
                }
                configurations.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.FENROBEX_CONFIG_PARAMETER_GROUP_TO_RECALCULATE, strParams);
            }
        }
    }
}
