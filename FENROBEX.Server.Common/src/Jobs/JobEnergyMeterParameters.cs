/*
 * Holds the data for an energy meter job: two path strings, a GMT offset and a record duration,
 * sent as four DataMember properties.
 */
namespace FENROBEX.Server.Common.Jobs
{
    using System;
    using System.Runtime.Serialization;

    [Serializable, DataContract]
    public class JobEnergyMeterParameters : JobParametersBase
    {
        #region params

        /// <summary>
        /// There is no constructor, so the paths start null and both numbers start at zero until a
        /// caller sets them.
        /// </summary>
        private string _TemplatePath;
        private string _TOUPath;
        private long _GMTOffset;
        private long _EnergyRecordDuration;


        [DataMember]
        public string TemplatePath
        {
            get { return _TemplatePath; }
            set { _TemplatePath = value; }
        }

        [DataMember]
        public string TOUPath
        {
            get { return _TOUPath; }
            set { _TOUPath = value; }
        }

        [DataMember]
        public long GMTOffset
        {
            get { return _GMTOffset; }
            set { _GMTOffset = value; }
        }

        [DataMember]
        public long EnergyRecordDuration
        {
            get { return _EnergyRecordDuration; }
            set { _EnergyRecordDuration = value; }
        }
        #endregion
    }
}
