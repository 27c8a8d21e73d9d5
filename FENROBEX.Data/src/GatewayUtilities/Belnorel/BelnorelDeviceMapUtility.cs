/*
 * Turns a BelnorelDevicesAndFeeders map into an indented XML string and rebuilds it from a string
 * or stream. The writer emits each device's name, ID and Feeders element in that order, and the
 * parser depends on that order. It starts a device at each DeviceName element, takes the next
 * element as the ID, then hands the reader to ParseFeeder for the feeder list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.GatewayUtilities.Belnorel
{
    /// <summary>
    /// Writes and reads a device map: each device as DeviceName, DeviceID and a Feeders element of
    /// FeederName/FeederID pairs, all directly under the BelnorelDeviceMap root.
    /// </summary>
    public class BelnorelDeviceMapUtility
    {
        #region Enums

        public enum Property
        {
            BelnorelDeviceMap,
            DeviceName,
            DeviceID,
            Feeders,
            FeederName,
            FeederID
        }
        #endregion

        #region Public Methods

        public static string GetXMLBelnorelDeviceMapString(BelnorelDevicesAndFeeders belnorelDevicesAndFeeders, bool isUTF8 = true)
        {
            string BelnorelDevicesAndFeedersAsXMLString = null;
            using (var ms = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                if (isUTF8)
                {
                    settings.Encoding = new UTF8Encoding(); //force UTF-8 encode
                }
                else
                {
                    settings.Encoding = new UnicodeEncoding(); //force UTF-16 encode
                }
                // Disposing the writer before ms.ToArray flushes all buffered output into the
                // stream.
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Property.BelnorelDeviceMap.ToString());
                    //write the XML string 
                    BuildXML(belnorelDevicesAndFeeders, writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // The bytes are decoded with the same encoding the writer was given.
                if (isUTF8)
                {
                    BelnorelDevicesAndFeedersAsXMLString = Encoding.UTF8.GetString(ms.ToArray());
                }
                else
                {
                    BelnorelDevicesAndFeedersAsXMLString = Encoding.Unicode.GetString(ms.ToArray());
                }
            }

            return BelnorelDevicesAndFeedersAsXMLString;
        }

        public static BelnorelDevicesAndFeeders ParseBelnorelDeviceMapString(string XMLString)
        {
            BelnorelDevicesAndFeeders belnorelDevicesAndFeeders = null;
            // External DTDs and entities are not resolved because XmlResolver is null; a null
            // XMLString makes the StringReader constructor throw.
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.XmlResolver = null;
                belnorelDevicesAndFeeders = ParseDeviceMapString(reader);
            }
            return belnorelDevicesAndFeeders;
        }

        public static BelnorelDevicesAndFeeders ParseBelnorelDeviceMapStream(Stream XMLStream)
        {
            BelnorelDevicesAndFeeders belnorelDevicesAndFeeders = null;
            using (var reader = XmlReader.Create(XMLStream))
            {
                belnorelDevicesAndFeeders = ParseDeviceMapString(reader);
            }
            return belnorelDevicesAndFeeders;
        }

        #endregion

        #region Private Methods
        #region XML Writing Methods

        private static void BuildXML(BelnorelDevicesAndFeeders belnorelDevicesAndFeeders, XmlWriter writer)
        {
            // Devices follow the dictionary's enumeration order, and a device with no feeders gets
            // a self-closing Feeders element, which ParseFeeder handles.
            foreach (KeyValuePair<BelnorelDevice, List<BelnorelFeeder>> devicesAndFeeders in belnorelDevicesAndFeeders.BelnorelDeviceToFeedersMap)
            {
                int deviceID = devicesAndFeeders.Key.DeviceID;
                string deviceName = devicesAndFeeders.Key.DeviceName;
                List<BelnorelFeeder> feederNameList = devicesAndFeeders.Value;

                writer.WriteElementString(Property.DeviceName.ToString(), deviceName);
                writer.WriteElementString(Property.DeviceID.ToString(), deviceID.ToString());

                writer.WriteStartElement(Property.Feeders.ToString());

                foreach (BelnorelFeeder feeder in feederNameList)
                {
                    writer.WriteElementString(Property.FeederName.ToString(), feeder.FeederName);
                    writer.WriteElementString(Property.FeederID.ToString(), feeder.FeederID.ToString());
                }

                writer.WriteEndElement();   

            }
        }
        #endregion
        
        #region XML Parsing functionality
        private static BelnorelDevicesAndFeeders ParseDeviceMapString(XmlReader reader)
        {
            BelnorelDevicesAndFeeders belnorelDevicesAndFeeders = new BelnorelDevicesAndFeeders();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Only DeviceName starts a device; the root is skipped, and DeviceID and
                    // feeder elements are consumed by the nested reads before this loop meets
                    // them.
                    if (reader.Name == Property.DeviceName.ToString())
                    {
                        // ReadElementString skips whitespace before the element it reads, so the
                        // second call takes DeviceID; int.Parse throws on non-numeric text.
                        string deviceName = reader.ReadElementString();
                        int deviceID = int.Parse(reader.ReadElementString());
                        BelnorelDevice device = new BelnorelDevice(deviceName, deviceID);
                        
                        List<BelnorelFeeder> feederList = ParseFeeder(reader);

                        // Dictionary.Add throws ArgumentException when a second device has the
                        // same DeviceID, since devices compare by ID.
                        belnorelDevicesAndFeeders.BelnorelDeviceToFeedersMap.Add(device, feederList);
                    }
                }
            }
            return belnorelDevicesAndFeeders;
        }

        private static List<BelnorelFeeder> ParseFeeder(XmlReader reader)
        {
            // Steps into the Feeders element; an empty Feeders element written as a self-closing
            // tag yields an empty list and leaves the reader on that element.
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                return new List<BelnorelFeeder>();
            }
            reader.ReadStartElement();
            List<BelnorelFeeder> feeders = new List<BelnorelFeeder>();
            // Each element met is read as a FeederName followed by a FeederID, and the first end
            // tag reached, the closing Feeders, ends the list. long.Parse throws on non-numeric
            // IDs.
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        //we must read in this order
                        string feederName = reader.ReadElementString();
                        long feederID = long.Parse(reader.ReadElementString());

                        BelnorelFeeder feeder = new BelnorelFeeder(feederName, feederID);
                        feeders.Add(feeder);
                        break;
                    case XmlNodeType.EndElement:
                        return feeders;
                }
            }
            // If the input ends before the Feeders end tag, null is returned and stored as that
            // device's feeder list.
            return null;
        }

        #endregion
        #endregion
    }
}
