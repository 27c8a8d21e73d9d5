using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Component
{
    /// <summary>
    /// The utility class, that build XML representation of the information, sended from Component to the device.
    /// </summary>
    public class ServerComponentInfoUtil
    {
        /// <summary>
        /// All possible XML nodes
        /// </summary>
        public enum Property
        {
            /// <summary>
            /// The root component info node.
            /// </summary>
            ComponentsInfo,
            /// <summary>
            /// The component unique identifier node.
            /// </summary>
            ComponentGuid,
            /// <summary>
            /// The component version node.
            /// </summary>
            ComponentVersion,
            /// <summary>
            /// The component virtual name node.
            /// </summary>
            ComponentVirtualName,
            /// <summary>
            /// The component db path node.
            /// </summary>
            ComponentDBPath,
            /// <summary>
            /// The root server node
            /// </summary>
            ServersInfo,
            /// <summary>
            /// The server unique identifier node
            /// </summary>
            ServerGuid,
            /// <summary>
            /// The server version node
            /// </summary>
            ServerVersion,
            /// <summary>
            /// The server virtual name node
            /// </summary>
            ServerVirtualName
        }

        /// <summary>
        /// Gets the XML components information string from a list of components.
        /// </summary>
        /// <param name="componentInfoList">The component information list.</param>
        /// <param name="isUTF8">if set to <c>true</c> then UTF-8, otherwise Unicode used to encode string.</param>
        /// <returns>The string - the serialized XML representation of the input components info list.</returns>
        public static string GetXMLComponentsInfoString(List<ComponentInfo> componentInfoList, bool isUTF8 = true)
        {
            string res = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                // Indentation adds whitespace nodes between elements, so readers have to skip
                // them.
                xmlWriterSettings.Indent = true;

                if (isUTF8)
                {
                    // new UTF8Encoding() emits no byte order mark, so the decoded string starts
                    // directly with the declaration.
                    xmlWriterSettings.Encoding = new UTF8Encoding();
                }
                else
                {
                    // UnicodeEncoding emits a byte order mark, so the decoded string starts with
                    // the U+FEFF character.
                    xmlWriterSettings.Encoding = new UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(memoryStream, xmlWriterSettings))
                {
                    // The declaration records the writer's encoding, although the result is
                    // returned as a .NET string.
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Property.ComponentsInfo.ToString());
                    BuildComponentXML(componentInfoList, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    // Decodes with the same encoding the writer used, so the bytes round-trip to
                    // text.
                    res = Encoding.UTF8.GetString(memoryStream.ToArray());
                }
                else
                {
                    res = Encoding.Unicode.GetString(memoryStream.ToArray());
                }
            }

            return res;
        }

        /// <summary>
        /// Builds the component XML into XmlWriter which will be used as serializer of the components info list.
        /// </summary>
        /// <param name="componentInfoList">The component information list.</param>
        /// <param name="writer">The writer, used to serialize.</param>
        private static void BuildComponentXML(List<ComponentInfo> componentInfoList, XmlWriter writer)
        {
            // A null list gives an empty root element.
            if (componentInfoList != null)
            {
                foreach (ComponentInfo info in componentInfoList)
                {
                    // Components are written as a flat sequence of elements with no wrapper per
                    // component; readers split them by position and order.
                    writer.WriteElementString(Property.ComponentGuid.ToString(), info.ComponentGuid.ToString());

                    // Для всех компонент до 32.0 не было Name, которую и было разумно бы сейчас передавать на устройство, поэтому
                    // пересылаем имя компонента в Device Params.
                    if (info.ComponentVirtualName != null)
                    {
                        // The name and version elements are always written, even if empty, so
                        // positional readers stay aligned.
                        writer.WriteElementString(Property.ComponentVirtualName.ToString(), info.ComponentVirtualName.ToString());
                    }
                    else
                    {
                        writer.WriteElementString(Property.ComponentVirtualName.ToString(), "");
                    }

                    // Для всех компонент до 32.0 не было версии компонента, которую и было разумно бы сейчас передавать на устройство, поэтому
                    // пересылаем версию компонента в Device Params.
                    if (info.ComponentVersion != null)
                    {
                        writer.WriteElementString(Property.ComponentVersion.ToString(), info.ComponentVersion.ToString());
                    }
                    else
                    {
                        writer.WriteElementString(Property.ComponentVersion.ToString(), "");
                    }

                    // The path is optional; parsers check for it by element name.
                    if (!string.IsNullOrEmpty(info.DBPath))
                    {
                        writer.WriteElementString(Property.ComponentDBPath.ToString(), info.DBPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the XML server information string from a list of servers.
        /// </summary>
        /// <param name="ServerInfoList">The Server information list.</param>
        /// <param name="isUTF8">if set to <c>true</c> then UTF-8, otherwise Unicode used to encode string.</param>
        /// <returns>The string - the serialized XML representation of the input servers info list.</returns>
        public static string GetXMLServersInfoString(List<ServerInfo> ServerInfoList, bool isUTF8 = true)
        {
            string res = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;

                if (isUTF8)
                {
                    xmlWriterSettings.Encoding = new UTF8Encoding();
                }
                else
                {
                    xmlWriterSettings.Encoding = new UnicodeEncoding();
                }

                using (XmlWriter writer = XmlWriter.Create(memoryStream, xmlWriterSettings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Property.ServersInfo.ToString());
                    BuildServerXML(ServerInfoList, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                if (isUTF8)
                {
                    res = Encoding.UTF8.GetString(memoryStream.ToArray());
                }
                else
                {
                    res = Encoding.Unicode.GetString(memoryStream.ToArray());
                }
            }

            return res;
        }

        /// <summary>
        /// Builds the Server XML into XmlWriter which will be used as serializer of the Servers info list.
        /// </summary>
        /// <param name="ServerInfoList">The Server information list.</param>
        /// <param name="writer">The writer, used to serialize.</param>
        private static void BuildServerXML(List<ServerInfo> ServerInfoList, XmlWriter writer)
        {
            if (ServerInfoList != null)
            {
                foreach (ServerInfo info in ServerInfoList)
                {
                    writer.WriteElementString(Property.ServerGuid.ToString(), info.ServerGuid.ToString());

                    // пересылаем имя Сервера в Device Params.
                    if (info.ServerVirtualName != null)
                    {
                        // Server entries always have exactly three elements, in the order guid,
                        // name, version.
                        writer.WriteElementString(Property.ServerVirtualName.ToString(), info.ServerVirtualName.ToString());
                    }
                    else
                    {
                        writer.WriteElementString(Property.ServerVirtualName.ToString(), "");
                    }

                    // пересылаем версию Сервера в Device Params.
                    if (info.ServerVersion != null)
                    {
                        writer.WriteElementString(Property.ServerVersion.ToString(), info.ServerVersion.ToString());
                    }
                    else
                    {
                        writer.WriteElementString(Property.ServerVersion.ToString(), "");
                    }
                }
            }
        }

        /// <summary>
        /// Parses the components information list XML string.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>List - the List of deserialized components.</returns>
        public static List<ComponentInfo> ParseComponentsInfoString(string xml)
        {
            List<ComponentInfo> components = new List<ComponentInfo>();

            XmlDocument doc = new XmlDocument();
            // Turns off external resource resolution while the document loads.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // Assumes the first child is the XML declaration and the root follows it; input
            // without a declaration would point this at the wrong node.
            XmlNode compInfoNode = doc.FirstChild.NextSibling;

            int i = 0;
            // Each pass consumes one component's elements in the order guid, name, version, path,
            // skipping any that are absent.
            while (i < compInfoNode.ChildNodes.Count)
            {
                Guid compGuid = Guid.Empty;
                string compVirtualName = string.Empty;
                Version compVersion = null;
                string componentDBPath = string.Empty;

                if (i < compInfoNode.ChildNodes.Count)
                {
                    if (compInfoNode.ChildNodes[i].Name == Property.ComponentGuid.ToString())
                    {
                        // An unparsable guid leaves Guid.Empty rather than throwing.
                        Guid.TryParse(compInfoNode.ChildNodes[i].InnerText, out compGuid);
                        i++;
                    }
                }

                if (i < compInfoNode.ChildNodes.Count)
                {
                    if (compInfoNode.ChildNodes[i].Name == Property.ComponentVirtualName.ToString())
                    {
                        compVirtualName = compInfoNode.ChildNodes[i].InnerText;
                        i++;
                    }
                }

                if (i < compInfoNode.ChildNodes.Count)
                {
                    if (compInfoNode.ChildNodes[i].Name == Property.ComponentVersion.ToString())
                    {
                        string versionString = compInfoNode.ChildNodes[i].InnerText;
                        if (!string.IsNullOrEmpty(versionString))
                        {
                            // An empty or invalid version leaves null.
                            Version.TryParse(versionString, out compVersion);
                        }

                        i++;
                    }
                }

                if (i < compInfoNode.ChildNodes.Count)
                {
                    if (compInfoNode.ChildNodes[i].Name == Property.ComponentDBPath.ToString())
                    {
                        componentDBPath = compInfoNode.ChildNodes[i].InnerText;
                        i++;
                    }
                }

                ComponentInfo ci = new ComponentInfo(compVirtualName, compVersion, compGuid);

                if (!string.IsNullOrEmpty(componentDBPath))
                {
                    ci.DBPath = componentDBPath;
                }

                // A child that matches none of the names does not advance i, so the loop would
                // never end; input has to follow the writer's layout.
                components.Add(ci);
            }

            return components;
        }

        /// <summary>
        /// Parses the component parameters string.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private static ComponentInfo ParseComponentParamStr(XmlReader reader)
        {
            // Reads three elements by position with no name checks, then an optional path.
            string compGuidStr = reader.ReadElementString();
            string compVirtualName = reader.ReadElementString();
            string compVersionStr = reader.ReadElementString();
            reader.MoveToContent();
            string componentDBPath = string.Empty;
            if (reader.Name == Property.ComponentDBPath.ToString())
            {
                componentDBPath = reader.ReadElementString();
            }

            // Unlike the XmlDocument parser, a malformed guid or version throws here.
            Guid compGuid = new Guid(compGuidStr);
            Version compVersion = null;
            if (!string.IsNullOrEmpty(compVersionStr))
            {
                compVersion = new Version(compVersionStr);
            }

            ComponentInfo ci = new ComponentInfo(compVirtualName, compVersion, compGuid);
            if (!string.IsNullOrEmpty(componentDBPath))
            {
                ci.DBPath = componentDBPath;
            }

            return ci;
        }

        /// <summary>
        /// Parses the XML with list of Server info.
        /// </summary>
        /// <param name="serverInfoXml">The list of Server info XML.</param>
        /// <returns>The List of Server-related information</returns>
        public static IEnumerable<ServerInfo> ParseServerInfoXML(string serverInfoXml)
        {
            List<ServerInfo> serverInfos = null;
            // Resolution is turned off below, before any read.
            using (XmlTextReader reader = new XmlTextReader(new StringReader(serverInfoXml)))
            {
                reader.XmlResolver = null;
                serverInfos = ParseServerInfoList(reader);
            }

            return serverInfos;
        }

        private static List<ServerInfo> ParseServerInfoList(XmlTextReader reader)
        {
            List<ServerInfo> serverInfos = new List<ServerInfo>();
            // Consumes the root start tag; an input whose first element is not the root will
            // throw.
            reader.ReadStartElement();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Each server entry is found by its guid element, then read from that point.
                    if (reader.Name == Property.ServerGuid.ToString())
                    {
                        ServerInfo serv = ParseServerParam(reader);
                        serverInfos.Add(serv);
                    }
                }
            }

            return serverInfos;
        }

        private static ServerInfo ParseServerParam(XmlTextReader reader)
        {
            // Reads guid, name and version in a fixed order; a missing element shifts the values
            // or throws.
            string guidStr = reader.ReadElementString();
            string serverVirtualName = reader.ReadElementString();
            string versionStr = reader.ReadElementString();

            Guid serverGuid = new Guid(guidStr);
            Version serverVersion = null;
            if (!string.IsNullOrEmpty(versionStr))
            {
                // A malformed version throws FormatException, which is not caught.
                serverVersion = new Version(versionStr);
            }

            return new ServerInfo(serverVirtualName, serverVersion, serverGuid);
        }
    }
}
