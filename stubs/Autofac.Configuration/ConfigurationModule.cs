// Stand-in for Autofac.Configuration (no registry here serves it): registers the components a configuration lists,
// in Autofac.Configuration's layout:
//   "components": [ { "type": "Namespace.Type, Assembly", "services": [ { "type": "..." } ],
//                     "instanceScope": "single-instance" | "per-dependency", "parameters": { "name": "value" } } ]
// Constructor parameters are given by name; their text is converted to the parameter's type.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Autofac.Core;
using Microsoft.Extensions.Configuration;

namespace Autofac.Configuration
{
    public class ConfigurationModule : Module
    {
        public ConfigurationModule(IConfiguration configuration)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public IConfiguration Configuration { get; }

        protected override void Load(ContainerBuilder builder)
        {
            foreach (IConfigurationSection component in Configuration.GetSection("components").GetChildren())
            {
                Type type = LoadType(component["type"]);
                var registration = builder.RegisterType(type);
                foreach (IConfigurationSection service in component.GetSection("services").GetChildren())
                {
                    registration = registration.As(LoadType(service["type"]));
                }
                foreach (IConfigurationSection parameter in component.GetSection("parameters").GetChildren())
                {
                    string name = parameter.Key;
                    string value = parameter.Value;
                    registration = registration.WithParameter(new ResolvedParameter(
                        (p, c) => p.Name == name,
                        (p, c) => TypeDescriptor.GetConverter(p.ParameterType).ConvertFromInvariantString(value)));
                }
                if (string.Equals(component["instanceScope"], "single-instance", StringComparison.OrdinalIgnoreCase))
                {
                    registration.SingleInstance();
                }
                else
                {
                    registration.InstancePerDependency();
                }
            }
        }

        private static Type LoadType(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
                throw new InvalidOperationException("A component or service of the configuration has no type.");
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                // An assembly-qualified name whose assembly is beside the configuration's user but not yet loaded.
                string[] parts = typeName.Split(new[] { ',' }, 2);
                type = parts.Length == 2 ? Assembly.Load(parts[1].Trim()).GetType(parts[0].Trim()) : null;
            }
            return type ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("Type " + typeName + " of the configuration was not found.");
        }
    }
}
