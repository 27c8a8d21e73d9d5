/*
 * Converts a list of dynamic configurations to and from an XML string. Each configuration becomes
 * the text of a Configuration element under a SystemConfigurations root, using its ToString form,
 * and parsing reads those texts back through TryParseConfiguration. The text form is a type tag
 * and a '#', followed by either a serialized parameter list (Simple) or a ConfigurationType name,
 * another '#' and a list (Composite). IsConfigurationCanBeRemoved marks which standard parameters
 * must stay selected.
 */
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public static class DynamicUtils
    {
        internal const string SYSTEM_CONFIGURATION_TAG = "SystemConfigurations";
        internal const string CONFIGURATION_TAG = "Configuration";
        internal const string CONFIGURATION_TYPE_SIMPLE = "Simple";
        internal const string CONFIGURATION_TYPE_COMPOSITE = "Composite";
        internal const string CONFIGURATION_DELIMITER = "#";


        public static string ConvertDynamicConfigurationsToString(IEnumerable<IDynamicConfiguration> _selectedConfiguration)
        {
            XmlDocument xDoc = new XmlDocument();

            // Elements are created with no namespace, matching the plain tag name that
            // ConvertDynamicConfigurationsFromString searches for.
            XmlElement root = xDoc.CreateElement(String.Empty, SYSTEM_CONFIGURATION_TAG, String.Empty);
            xDoc.AppendChild(root);

            foreach (var selected in _selectedConfiguration)
            {
                XmlElement e = xDoc.CreateElement(String.Empty, CONFIGURATION_TAG, String.Empty);
                root.AppendChild(e);
                // The element text is exactly the configuration's ToString output, so a round trip
                // works only if TryParseConfiguration can read that output.
                XmlText t = xDoc.CreateTextNode(selected.ToString());
                e.AppendChild(t);
            }

            using (var stringWriter = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(stringWriter))
            {
                xDoc.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        public static IEnumerable<IDynamicConfiguration> ConvertDynamicConfigurationsFromString(string dynamicConfigurationsXML)
        {
            List<IDynamicConfiguration> result = new List<IDynamicConfiguration>();

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(dynamicConfigurationsXML);

                // GetElementsByTagName finds Configuration elements at any depth, not only those
                // directly under the root.
                XmlNodeList nodes = xDoc.GetElementsByTagName(CONFIGURATION_TAG);

                if (nodes != null)
                {
                    // VisualCounter numbers only the entries that parse. For example, three
                    // elements with an unreadable middle one yield counters 0 and 1.
                    int visualCounter = 0;

                    foreach (var node in nodes)
                    {
                        var elm = node as XmlElement;

                        IDynamicConfiguration dc;
                        if (elm != null && TryParseConfiguration(elm.InnerText, out dc))
                        {
                            dc.VisualCounter = visualCounter;
                            result.Add(dc);
                            visualCounter++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including malformed XML, is logged and not rethrown. Entries parsed
                // before the exception are still returned, so bad input yields a partial or empty
                // list.
                UILoggerUtils.LogException(ex, false);
            }

            return result;
        }

        private static bool TryParseConfiguration(string value, out IDynamicConfiguration dc)
        {
            dc = null;

            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            // Splits on every '#' and keeps empty parts; the first part is the type tag.
            string[] parts = value.Split(new string[] { CONFIGURATION_DELIMITER }, StringSplitOptions.None);

            if (parts.Length < 2)
            {
                return false;
            }

            switch (parts[0])
            {
                case CONFIGURATION_TYPE_SIMPLE:
                    {
                        // Only the first parameter of the list is wrapped. First throws if the
                        // list is empty, and inside ConvertDynamicConfigurationsFromString that
                        // exception ends parsing of the remaining entries.
                        var configurations = PQZxmlReader.ReadConfigurationList(parts[1], false);
                        dc = new SimpleConfiguration(configurations.First(), IsConfigurationCanBeRemoved(configurations.First()));
                        return true;
                    }
                case CONFIGURATION_TYPE_COMPOSITE:
                    {
                        // Composite text needs three parts: the tag, a ConfigurationType name and
                        // the parameter list.
                        if (parts.Length < 3)
                        {
                            return false;
                        }

                        ConfigurationType ct;
                        if (Enum.TryParse<ConfigurationType>(parts[1], out ct))
                        {
                            var configurations = PQZxmlReader.ReadConfigurationList(parts[2], false);

                            dc = new CompositeDynamicConfiguration(ct, configurations);

                            return true;
                        }
                    }
                    // An unknown ConfigurationType name ends up here, as does any unknown type
                    // tag, and the method returns false.
                    break;
            }


            return false;
        }

        /// <summary>
        /// Returns false only for a StandardConfiguration whose enum is IP_ADDRESS or SysName;
        /// every other parameter, standard or not, counts as removable.
        /// </summary>
        public static bool IsConfigurationCanBeRemoved(ConfigurationParameterBase prmBase)
        {
            if (prmBase is StandardConfiguration)
            {
                StandardConfigurationEnum standardConfig = (prmBase as StandardConfiguration).ParameterEnum;

                switch (standardConfig)
                {
                    case StandardConfigurationEnum.IP_ADDRESS:
                    case StandardConfigurationEnum.SysName:
                        return false;
                    default:
                        break;
                }
            }

            return true;
        }
    }
}
