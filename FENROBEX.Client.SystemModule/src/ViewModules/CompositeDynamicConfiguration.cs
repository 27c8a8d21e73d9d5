/*
 * Groups a non-empty set of configuration parameters under one ConfigurationType and presents the
 * group as a dynamic configuration that can always be removed but is never exported and is never
 * an operation. Equality and hashing use only the ConfigurationType, so two composites with
 * different parameter lists but the same type are equal. They therefore match each other in hash
 * sets, such as the column selector's selection. ToString serialises the type and the parameters
 * into one string.
 */
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class CompositeDynamicConfiguration : IDynamicConfiguration, IEqualityComparer<CompositeDynamicConfiguration>
    {
        public CompositeDynamicConfiguration(ConfigurationType t, IEnumerable<ConfigurationParameterBase> configurations)
        {
            // A null or an empty sequence both throw ArgumentNullException. Count() enumerates the
            // sequence once before it is copied, so a lazy sequence is enumerated twice.
            if (configurations == null || configurations.Count() == 0)
                throw new ArgumentNullException("configurations");
            ConfigurationType = t;
            // Copying into a new list stops later changes to the caller's collection from altering
            // this group.
            this.Configurations = new List<ConfigurationParameterBase>(configurations);
        }

        public ConfigurationType ConfigurationType { get; set; }

        public string DisplayName
        {
            get
            {
                // Only in the Dashboard application is FileProcess given the translated "File
                // transferring" label. Every other case uses the enum's description.
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Dashboard)
                {
                    if (ConfigurationType == ConfigurationType.FileProcess)
                        return TranslationManager.Instance.TranslateOrSetDefault("System_FileTransferring", "File transferring");
                    else
                        return EnumHelper.Description(ConfigurationType);
                }
                else
                    return EnumHelper.Description(ConfigurationType);

            }
        }

        public IEnumerable<ConfigurationParameterBase> Configurations { get; private set; }

        public bool SupportExport
        {
            get
            {
                return false;
            }
        }

        public int VisualCounter { get; set; }

        public bool CanBeRemoved
        {
            get
            {
                return true;
            }
        }

        public bool IsOperation
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a fresh copy on each call, so callers may modify the result without changing
        /// Configurations.
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> GetConfigurations()
        {
            return new List<ConfigurationParameterBase>(this.Configurations);
        }

        public override bool Equals(object obj)
        {
            CompositeDynamicConfiguration that = obj as CompositeDynamicConfiguration;
            if (that == null)
                return false;
            // The comparison checks only ConfigurationType, through the IEqualityComparer overload
            // below.
            return this.Equals(that, this);
        }

        public bool Equals(CompositeDynamicConfiguration x, CompositeDynamicConfiguration y)
        {
            if (x == null)
                return false;
            if (y == null)
                return false;
            return x.ConfigurationType == y.ConfigurationType;
        }

        public override int GetHashCode()
        {
            return this.ConfigurationType.GetHashCode();
        }

        public int GetHashCode(CompositeDynamicConfiguration obj)
        {
            // A null argument throws NullReferenceException instead of returning a hash.
            if (obj == null)
                throw new NullReferenceException();
            return obj.ConfigurationType.GetHashCode();
        }

        public override string ToString()
        {
            // Produces "Composite#<type>#" followed by the parameter list that PQZxmlWriter
            // writes.
            return "Composite" + "#" + this.ConfigurationType.ToString() + "#" + PQZxmlWriter.WriteConfigurationParametersList(this.Configurations, false, true);
        }
    }
}
