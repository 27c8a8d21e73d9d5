using System;
using System.Xml;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.PQZxml {
    public static partial class PQZxmlReader {

        /// <summary>
        /// Reads the given element and converts its value to a PQZDateTime.
        /// </summary>
        /// <param name="dataReader">xml reader positioned on the element</param>
        /// <exception cref="InvalidXmlFormatException">When the element value is missing<code>InvalidXmlFormatException</code></exception>
        private static TelroLor.PQZDateTime ReadPQZDateTime(XmlReader dataReader, PQZXMLAttributes xmlAttribute) {
            string interval = dataReader.ReadElementString(xmlAttribute.ToString());
            // MoveToContent skips whitespace and comments after the element so the next read
            // starts on a content node; it runs before the empty check, so the reader has advanced
            // even when the method throws.
            dataReader.MoveToContent();
            // An empty element such as <X/> is treated the same as an absent one and rejected.
            if (String.IsNullOrEmpty(interval)) {
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + " element is missing");
            }

            return FENROBEX.Data.Configurations.Utilities.ConfigurationParametersUtils.ConvertStringToPQZDateTime(interval);
        }

        /// <summary>
        /// Reads the given element and converts its value to a boolean.
        /// </summary>
        /// <param name="dataReader">xml reader positioned on the element</param>
        /// <exception cref="InvalidXmlFormatException">When the element value is missing<code>InvalidXmlFormatException</code></exception>
        private static bool ReadBoolean(XmlReader dataReader, PQZXMLAttributes xmlAttribute) {
            string val = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (String.IsNullOrEmpty(val)) {
                // This message has no space before "value", unlike the date reader's message.
                throw new InvalidXmlFormatException(xmlAttribute.ToString() + "value is missing");
            }

            // Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
            // whitespace; "1" or "yes" throws FormatException rather than
            // InvalidXmlFormatException.
            return System.Convert.ToBoolean(val);
        }

        private static char RANGE_SEPARATION_CHAR = ':';

        private struct StatisticsFlags {
            public CalculationTypeEnum CalculationType;
            public GetStatisticModeEnum StatisticMode;
            public bool AutoDetectRange;
            public bool AutoRoundRange;
            public bool IncludeFlaggedData;
        }

        private enum XMLPriorityRequest {
            HIGH,
            MEDIUM,
            LOW
        }

        private enum XMLPushEventCommand {
            /// <summary>
            /// The reply codes are the request codes plus 100: 1 gives 101, 2 gives 102, 10 gives
            /// 110.
            /// </summary>
            SESSION_INITIATION = 1,
            SESSION_REQUEST = 2,
            SESSION_TERMINATION = 10,
            SESSION_INITIATION_OK = 101,
            SESSION_REQUEST_OK = 102,
            TIME_OUT = 103,
            SESSION_TERMINATION_OK = 110,
            /// <summary>
            /// Codes from 121 up are session error replies.
            /// </summary>
            UNKNOWN_SESSION_ID = 121,
            UNABLE_TO_ALLOCATE_SESSION = 122,
            NO_OBJECT_ID_DEFIND = 123
        }

        private enum XMLSegemntationType {
            NONE,
            CLASS,
            CONFIGURATION_ID
        }
    }
}
