/*
 * Holds the descriptive details of one recorder as public fields, such as site, product, versions,
 * login names and channel counts. Clone makes a member-by-member copy. Equals and GetHashCode
 * compare instances by their field values, under the rules noted on each method.
 */
using FENROBEX.Server.Common.Data.Enums;
using System;
namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// Bag of recorder statics 
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Clone copies Technology, but Equals and GetHashCode do not use it.
        /// </summary>
        public int Technology;//the recorders technology 
        public NetworkTopology NetworkTopology;//the recorders configuration - Ln, Ll, Ln few etc.
        public string SiteName;//the site name of the recorder
        public string ConnectionPoint;//the connection point of the recorder 
        public string AnalyzerProductName; //the recorder product name    
        public string AnalyzerHardwareVersion;//the recorder hardware version 
        public string AnalyzerSoftwareVersion;//the recorder software version 
        public string AnalyzerDeviceSerialNumber; //the recorder serial number 
        public string UserName;//the used name that connected to the device 
        public string CompanyName;//the company name that used to connect to the device 
        /// <summary>
        /// InfoVersion, NetworkNominal and the five channel counts must match exactly in Equals,
        /// and they are part of the hash text.
        /// </summary>
        public int InfoVersion; //the device info struct version 
        public int NetworkNominal;//the recorder nominal value 
        public int DigitalInputChannels;
        public int DigitalOutputChannels;
        public int AnalogInputChannels;
        public int AnalogOutputChannels;
        public int RelayChannels;
        /// <summary>
        /// Shallow copy through MemberwiseClone. The int fields need nothing deeper, and the
        /// strings cannot be changed in place.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns false for null or for any obj that is not a DeviceInfo. Otherwise it compares
        /// field by field and returns false at the first difference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is DeviceInfo))
                return false;
            var info = obj as DeviceInfo;

            if (this.NetworkTopology != info.NetworkTopology)
                return false;

            // Each string check runs only when this instance's field is non-null. A null here
            // therefore matches any value in info, while a non-null value must equal info's value
            // exactly (ordinal and case-sensitive).
            if (this.SiteName != null && !this.SiteName.Equals(info.SiteName))
                return false;

            if (this.ConnectionPoint != null && !this.ConnectionPoint.Equals(info.ConnectionPoint))
                return false;

            if (this.AnalyzerProductName != null && !this.AnalyzerProductName.Equals(info.AnalyzerProductName))
                return false;

            if (this.AnalyzerHardwareVersion != null && !this.AnalyzerHardwareVersion.Equals(info.AnalyzerHardwareVersion))
                return false;

            if (this.AnalyzerSoftwareVersion != null && !this.AnalyzerSoftwareVersion.Equals(info.AnalyzerSoftwareVersion))
                return false;

            if (this.AnalyzerDeviceSerialNumber != null && !this.AnalyzerDeviceSerialNumber.Equals(info.AnalyzerDeviceSerialNumber))
                return false;

            if (this.UserName != null && !this.UserName.Equals(info.UserName))
                return false;

            if (this.CompanyName != null && !this.CompanyName.Equals(info.CompanyName))
                return false;

            if (this.InfoVersion != info.InfoVersion)
                return false;

            if (this.NetworkNominal != info.NetworkNominal)
                return false;

            if (this.DigitalInputChannels != info.DigitalInputChannels)
                return false;

            if (this.DigitalOutputChannels != info.DigitalOutputChannels)
                return false;

            if (this.AnalogInputChannels != info.AnalogInputChannels)
                return false;

            if (this.AnalogOutputChannels != info.AnalogOutputChannels)
                return false;

            if (this.RelayChannels != info.RelayChannels)
                return false;

            return true;
        }

        /// <summary>
        /// Joins the string and int fields with '_' and hashes the joined text. NetworkTopology and
        /// Technology are not part of it.
        /// </summary>
        public override int GetHashCode()
        {
            return (SiteName.ToString() + "_" +
                ConnectionPoint.ToString() + "_" +
                AnalyzerProductName.ToString() + "_" +
                AnalyzerHardwareVersion.ToString() + "_" +
                AnalyzerSoftwareVersion.ToString() + "_" +
                AnalyzerDeviceSerialNumber.ToString() + "_" +
                UserName.ToString() + "_" +
                CompanyName.ToString() + "_" +
                InfoVersion.ToString() + "_" +
                NetworkNominal.ToString() + "_" +
                DigitalInputChannels.ToString() + "_" +
                DigitalOutputChannels.ToString() + "_" +
                AnalogInputChannels.ToString() + "_" +
                AnalogOutputChannels.ToString() + "_" +
                RelayChannels.ToString()).GetHashCode();
        }
    }
}
