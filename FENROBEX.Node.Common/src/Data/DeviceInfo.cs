using System;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// A data record type for holding general inforamtion realting to a PQDIF file.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Device Technology Type
        /// </summary>
        public int Technology;
        /// <summary>
        /// Meter Networking type - Asynchronous or synchronous
        /// </summary>
        public NetworkTopology NetworkTopology;
        /// <summary>
        /// Name of the site.
        /// </summary>
        public string SiteName;
        /// <summary>
        /// Site Connection Point
        /// </summary>
        public string ConnectionPoint;
        /// <summary>
        /// Name of the produc tthat generated this data.
        /// </summary>
        public string AnalyzerProductName;
        /// <summary>
        /// Hardware version of the producuct that created the data.
        /// </summary>
        public string AnalyzerHardwareVersion;
        /// <summary>
        /// Software version of the product that created the data.
        /// </summary>
        public string AnalyzerSoftwareVersion;
        /// <summary>
        /// Serial number of the device that created the data.
        /// </summary>
        public string AnalyzerDeviceSerialNumber;
        /// <summary>
        /// Name of the user that created / collected the data.
        /// </summary>
        public string UserName;
        /// <summary>
        /// The Company that produced the PQDIF file.
        /// </summary>
        public string CompanyName;
        /// <summary>
        /// The version of this information block.
        /// </summary>
        public int InfoVersion;
        /// <summary>
        /// The nominal at the measurement point, this is the nominal voltgae that applies to the site, remote and comparison
        /// nominals.  
        /// </summary>
        public int NetworkNominal;
        /// <summary>
        /// The number of Digital Status Channels.
        /// </summary>
        public int DigitalInputChannels;
        /// <summary>
        /// The number of Digital Output Channels.
        /// </summary>
        public int DigitalOutputChannels;
        /// <summary>
        /// The number of anlogue input 
        /// </summary>
        public int AnalogInputChannels;
        /// <summary>
        /// The number of anlogue output channels
        /// </summary>
        public int AnalogOutputChannels;

        /// <summary>
        /// The number of relay output channels hard coded to 0 in the v8 xml
        /// </summary>
        public int RelayChannels;
        #region - Clone -
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy, which is enough because every field is a value type or an immutable
            // string.
            DeviceInfo D = (DeviceInfo)this.MemberwiseClone();
            
            return D;
        }

        #endregion - Clone -
        #region - Equals -
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Also rejects null, since "is" is false for null.
            if (!(obj is DeviceInfo))
            {
                return false;
            }

            DeviceInfo rhs = obj as DeviceInfo;

            if (NetworkTopology != rhs.NetworkTopology)
            {
                return false;
            }

            // A null field on this side is not compared at all, so null on this side matches any
            // value on rhs and the comparison is not symmetric. Technology is not compared.
            if (SiteName != null && SiteName.Equals(rhs.SiteName) == false)
            {
                return false;
            }

            if (ConnectionPoint != null && ConnectionPoint.Equals(rhs.ConnectionPoint) == false)
            {
                return false;
            }

            if (AnalyzerProductName != null && AnalyzerProductName.Equals(rhs.AnalyzerProductName) == false)
            {
                return false;
            }
            if (AnalyzerHardwareVersion != null && AnalyzerHardwareVersion.Equals(rhs.AnalyzerHardwareVersion) == false)
            {
                return false;
            }

            if (AnalyzerSoftwareVersion != null && AnalyzerSoftwareVersion.Equals(rhs.AnalyzerSoftwareVersion) == false)
            {
                return false;
            }

            if (AnalyzerDeviceSerialNumber != null && AnalyzerDeviceSerialNumber.Equals(rhs.AnalyzerDeviceSerialNumber) == false)
            {
                return false;
            }

            if (UserName != null && UserName.Equals(rhs.UserName) == false)
            {
                return false;
            }
            if (CompanyName != null && CompanyName.Equals(rhs.CompanyName) == false)
            {
                return false;
            }

            if (InfoVersion != rhs.InfoVersion)
            {
                return false;
            }

            if (NetworkNominal != rhs.NetworkNominal)
            {
                return false;
            }

            if (DigitalInputChannels != rhs.DigitalInputChannels)
            {
                return false;
            }

            if (DigitalOutputChannels != rhs.DigitalOutputChannels)
            {
                return false;
            }

            if (AnalogInputChannels != rhs.AnalogInputChannels)
            {
                return false;
            }

            if (AnalogOutputChannels != rhs.AnalogOutputChannels)
            {
                return false;
            }

            if (RelayChannels != rhs.RelayChannels)
            {
                return false;
            }

            return true;
        }
        #endregion - Equals -
    }
}
