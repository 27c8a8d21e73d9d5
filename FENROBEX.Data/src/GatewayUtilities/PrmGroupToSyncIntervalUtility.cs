using System;
using System.Globalization;
using System.IO;
using System.Xml;
using FENROBEX.Belnorel.Gateway;

namespace FENROBEX.Data.GatewayUtilities
{
    /// <summary>
    /// this class parses the XML string of the group to sync interval map
    /// </summary>
    public class PrmGroupToSyncIntervalUtility
    {
        #region Enums

        /// <summary>
        /// Enum member names double as XML element names through ToString(), so renaming a member
        /// changes the expected file format.
        /// </summary>
        public enum Property
        {
            ConfigFileName,
            Parameters,
            Item,
            Group,
            IntervalSync,
            MaxIntervalBetweenISNInSec
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This function parses an XML string into MsrPrmSyncIntervalDefinition
        /// </summary>
        public static MsrPrmSyncIntervalDefinition ParseMsrPrmSyncMapString(string XMLString)
        {
            MsrPrmSyncIntervalDefinition msrPrmSyncIntervalDefinition = null;
            // XmlResolver is set to null so the string parser does not fetch external entities or
            // DTDs.
            using (var reader = new XmlTextReader(new StringReader(XMLString)))
            {
                reader.XmlResolver = null;
                msrPrmSyncIntervalDefinition = ParseMsrPrmSyncMap(reader);
            }
            return msrPrmSyncIntervalDefinition;
        }

        public static MsrPrmSyncIntervalDefinition ParseMsrPrmSyncMapStream(Stream XMLStream)
        {
            MsrPrmSyncIntervalDefinition msrPrmSyncIntervalDefinition = null;
            using (var reader = XmlReader.Create(XMLStream))
            {
                msrPrmSyncIntervalDefinition = ParseMsrPrmSyncMap(reader);
            }
            return msrPrmSyncIntervalDefinition;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Expects the root, then ConfigFileName, then an optional MaxIntervalBetweenISNInSec, then
        /// any number of Item elements anywhere below.
        /// </summary>
        private static MsrPrmSyncIntervalDefinition ParseMsrPrmSyncMap(XmlReader reader)
        {
            reader.MoveToContent();
            //get the PrmGroupToSyncIntervalMap
            reader.ReadStartElement();
            string configFileName = reader.ReadElementString(Property.ConfigFileName.ToString());

            // Default used when the optional interval element is absent, in seconds.
            double maxIntervalBetweenISN = 10;

            // try to read maxIntervalBetweenISNInSec if it exists in the xml file
            // usually it does but for backward compatibility we can read files that are without this property
            // they will work with the default value of 10 seconds.
            reader.MoveToContent();
            if (reader.Name.Equals(Property.MaxIntervalBetweenISNInSec.ToString()))
            {
                // Parsed with the invariant culture, so the file uses '.' as the decimal
                // separator.
                maxIntervalBetweenISN = double.Parse(reader.ReadElementString(Property.MaxIntervalBetweenISNInSec.ToString()), CultureInfo.InvariantCulture);
            }

            MsrPrmSyncIntervalDefinition msrPrmSyncIntervalDefinition = new MsrPrmSyncIntervalDefinition(configFileName, maxIntervalBetweenISN);


            Data.Measurements.Enums.Group msrPrmGroup;
            Data.Measurements.SyncInterval syncInterval;

            // Only Item elements are taken; other elements are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == Property.Item.ToString())
                    {
                        //get the group and sync interval
                        ParseGroupAndSyncInterval(reader, out msrPrmGroup, out syncInterval);
                        // Dictionary.Add throws if the same group appears in two items.
                        msrPrmSyncIntervalDefinition.MsrPrmGroupToSyncIntervalMap.Add(msrPrmGroup, syncInterval);
                    }
                }
            }

            return msrPrmSyncIntervalDefinition;
        }

        /// <summary>
        /// Expects an Item with exactly two children in order: group name, then sync interval.
        /// </summary>
        private static void ParseGroupAndSyncInterval(XmlReader reader, out Data.Measurements.Enums.Group msrPrmGroupType, out Data.Measurements.SyncInterval syncIntervalOfGroup)
        {
            reader.ReadStartElement();
            string groupTypeString = reader.ReadElementString();
            string syncIntervalString = reader.ReadElementString();
            // The result is ignored, so an unknown group name yields the enum's default value
            // instead of an error.
            Enum.TryParse(groupTypeString, out msrPrmGroupType);
            Data.Measurements.Enums.IntervalSynchronized intervalSynchronized;
            if (Enum.TryParse(syncIntervalString, out intervalSynchronized) == true)
            {
                syncIntervalOfGroup = new Data.Measurements.SyncInterval(intervalSynchronized);
            }
            else //its of time of Fixedxx, need to remove the "Fix" string characters and to parse to double
            {
                // Any text not matching an IntervalSynchronized name has its first three
                // characters dropped, e.g. "Fix2.5" gives 2.5; shorter or non-numeric text throws.
                double syncIntervalDouble = double.Parse(syncIntervalString.Substring(3), CultureInfo.InvariantCulture);
                syncIntervalOfGroup = new Data.Measurements.SyncInterval(syncIntervalDouble);
            }
        }
        #endregion

    }
}
