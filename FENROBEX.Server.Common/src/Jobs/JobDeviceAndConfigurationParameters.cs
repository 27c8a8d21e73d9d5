/*
 * Holds the data for a device job: configuration and firmware names and contents, plus flags for
 * which updates are wanted and whether a downgrade is allowed. A data contract serializer carries
 * only the DataMember properties. The Serializable mark covers formatters that copy fields
 * instead.
 */
namespace FENROBEX.Server.Common.Jobs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class JobDeviceAndConfigurationParameters : JobParametersBase
    {

         #region params
        private string _ConfigurationName;
        private string _FirmwareName;
        private string _ConfigurationData;
        private byte[] _FirmwareData;
        private bool _IsFirmwareUpgradeNeeded;
        private bool _IsConfigurationUpdateNeeded;
        private bool _IsDowngradeEnabled;
        private bool _DoWaitForData;

        /// <summary>
        /// All flags start false. Names and payloads stay null until they are set, so readers must
        /// allow for a missing payload.
        /// </summary>
        public JobDeviceAndConfigurationParameters()
        {
            _IsFirmwareUpgradeNeeded = false;
            _IsConfigurationUpdateNeeded = false;
            _IsDowngradeEnabled = false;
            _DoWaitForData = false;
        }

        [DataMember]
        public string ConfigurationName
        {
            get { return _ConfigurationName; }
            set { _ConfigurationName = value; }
        }

        [DataMember]
        public string FirmwareName
        {
            get { return _FirmwareName; }
            set { _FirmwareName = value; }
        }

        [DataMember]
        public string ConfigurationData
        {
            get { return _ConfigurationData; }
            set { _ConfigurationData = value; }
        }

        /// <summary>
        /// The getter returns the stored array itself, so changes a caller makes to that array show
        /// through this object.
        /// </summary>
        [DataMember]
        public byte[] FirmwareData
        {
            get { return _FirmwareData; }
            set { _FirmwareData = value; }
        }

        [DataMember]
        public bool IsFirmwareUpgradeNeeded
        {
            get { return _IsFirmwareUpgradeNeeded; }
            set { _IsFirmwareUpgradeNeeded = value; }
        }

        [DataMember]
        public bool IsConfigurationUpdateNeeded
        {
            get { return _IsConfigurationUpdateNeeded; }
            set { _IsConfigurationUpdateNeeded = value; }
        }

        [DataMember]
        public bool IsDowngradeEnabled
        {
            get { return _IsDowngradeEnabled; }
            set { _IsDowngradeEnabled = value; }
        }
       #endregion
    }
}
