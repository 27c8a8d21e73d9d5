/*
 * Keeps one shared lookup from standard configuration enum values to their configuration entries,
 * built once when the type is first used and reached through Instance. Construction walks every
 * enum value and asks GetStandardParameterDetails for each entry. AddConfigurations can later add
 * or replace entries, and both lookup members read the same dictionary.
 */
namespace FENROBEX.Data.Configurations
{
    using FENROBEX.Data.Configurations.Enums;
    using System;
    using System.Collections.Generic;

    public partial class StandardConfigurationMapping
    {
        private Dictionary<StandardConfigurationEnum, StandardConfiguration> _ParametersMapping;
        private static volatile StandardConfigurationMapping _Instance = null;
        private static readonly object _Lock = new object();


        public StandardConfigurationMapping()
        {
            _ParametersMapping = new Dictionary<StandardConfigurationEnum, StandardConfiguration>();
            initParametersMapping();
        }

        /// <summary>
        /// The runtime runs this once, before the type is first used, so Instance is already built
        /// when it is read.
        /// </summary>
        static StandardConfigurationMapping()
        {
            _Instance = new StandardConfigurationMapping();
        }

        public static StandardConfigurationMapping Instance
        {
            get
            {
                return _Instance;
            }
        }

        public ConfigurationParameterBase this[StandardConfigurationEnum paramEnum]
        {
            get
            {
                // A value whose entry was never stored throws KeyNotFoundException here.
                return _ParametersMapping[paramEnum];
            }
        }

        public ConfigurationParameterBase GetParameterBase(StandardConfigurationEnum paramEnum)
        {
            return _ParametersMapping[paramEnum];
        }



        private void initParametersMapping()
        {
            string[] strings = Enum.GetNames(typeof(StandardConfigurationEnum));
            // The loop variable has the enum's underlying type, uint. The string array from
            // GetNames is never read.
            foreach (uint i in Enum.GetValues(typeof(StandardConfigurationEnum)))
            {
                // Converts the uint back to the enum so it can serve as the dictionary key.
                StandardConfigurationEnum standardConfigurationEnums = (StandardConfigurationEnum)Enum.ToObject(typeof(StandardConfigurationEnum), i);
                // An entry that throws while being built or added is skipped, so that enum value
                // has no key.
                try
                {
                    StandardConfiguration standardConfiguration = GetStandardParameterDetails(standardConfigurationEnums);
                    _ParametersMapping.Add(standardConfigurationEnums, standardConfiguration);
                }
                catch (Exception)
                {
                }
            }
        }

        public void AddConfigurations(Dictionary<StandardConfigurationEnum, StandardConfiguration> standardConfMap)
        {
            foreach (KeyValuePair<StandardConfigurationEnum, StandardConfiguration> kv in standardConfMap)
            {
                // Assigning by key replaces an existing entry, where Add would throw on a
                // duplicate.
                _ParametersMapping[kv.Key] = kv.Value;
            }
        }

    }
}
