// Stand-in for Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ConfigurationElementTypeAttribute
// (Enterprise Library is not served by any registry): names the configuration data class of a listener.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; private set; }
    }
}
