/*
 * Holds a monitor record: installation, removal and effective times, calibration and transducer
 * flags, nominal frequency, topology and the channel settings list. SetChannelSettingsArray reads
 * all of the record's elements by tag, not only the settings array, and fills these properties.
 * MinValue, null and NaN mark fields that were not loaded. GetNumberOfParameters relies on those
 * markers and requires at least one channel setting to be present.
 */
using System;
using System.Linq;
using FENROBEX.PQDIFEngine.Common.Data;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.Tags;
using TelroLor;
using FENROBEX.PQDIFEngine.Common.Enum;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFMonitorRecord : IInnerDataSourceDataAndInfo
    {
        public PQZDateTime TimeInstalled { get; set; }
        public PQZDateTime TimeRemoved { get; set; }
        public PQZDateTime Effective { get; set; }
        public Nullable<bool> UseCalibration { get; set; }
        public Nullable<bool> UseTransducer { get; set; }
        public double NominalFrequency { get; set; }
        public PQDIFChannelSettingsArray ChannelSettingsCollection { get; private set; }
        public PQDIFTopologyEnum Topology { get; private set;  }
        public Guid PQDIFMonitorRecordID { get; private set; }
        /// <summary>
        /// The defaults must be set here because GetNumberOfParameters reads them as markers for
        /// absent fields.
        /// </summary>
        public PQDIFMonitorRecord()
        {
            InitializeDefaultValues();
        }

        /// <summary>
        /// A null setting is ignored instead of being added to the list.
        /// </summary>
        public void AddChannelSetting(PQDIFOneChannelSetting ChannelSetting)
        {
            if (ChannelSetting != null)
            {
                ChannelSettingsCollection.Add(ChannelSetting);
            }
        }

        private void InitializeDefaultValues()
        {
            TimeInstalled = PQZDateTime.MinValue;
            TimeRemoved = PQZDateTime.MinValue;
            Effective = PQZDateTime.MinValue;
            UseCalibration = null;
            UseTransducer = null;
            ChannelSettingsCollection = new PQDIFChannelSettingsArray();
            NominalFrequency = double.NaN;
            Topology = PQDIFTopologyEnum.None;
            PQDIFMonitorRecordID = Guid.NewGuid();
        }

        /// <summary>
        /// Elements are applied in file order, and the channel settings are appended to the list
        /// built in the constructor.
        /// </summary>
        internal void SetChannelSettingsArray(PQDifElementCollection ChannelSettingsElements)
        {
            PQDifElementCollection eleCollection;
            foreach (PQDifElement ele in ChannelSettingsElements.ElementsCollection)
            {
                switch (ele.Tag)
                {
                    case PQDIFTag.tagTimeInstalled:
                        // The data is cast directly to DateTimeScalar, so an element of another
                        // type throws InvalidCastException.
                        var time = ((DateTimeScalar)ele.Data).DateTimeValue;
                        // A time earlier than the earliest value PQZDateTime allows is clamped to
                        // its MinValue, which GetNumberOfParameters then counts as absent.
                        if (time < PQZDateTime.MinValue.DateTime)
                        {
                            TimeInstalled = PQZDateTime.MinValue;
                        }
                        else
                        {
                            TimeInstalled = new PQZDateTime(time);
                        }
                        break;
                    case PQDIFTag.tagTimeRemoved:
                        var timeRem = ((DateTimeScalar)ele.Data).DateTimeValue;
                        if (timeRem < PQZDateTime.MinValue.DateTime)
                        {
                            TimeRemoved = PQZDateTime.MinValue;
                        }
                        else
                        {
                            TimeRemoved = new PQZDateTime(timeRem);
                        }
                        break;
                    case PQDIFTag.tagUseCalibration:
                        // Only the first byte is read, and any nonzero value gives true.
                        UseCalibration = BitConverter.ToBoolean(ele.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagUseTransducer:
                        UseTransducer = BitConverter.ToBoolean(ele.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagEffective:
                        var effect = ((DateTimeScalar)ele.Data).DateTimeValue;
                        if (effect < PQZDateTime.MinValue.DateTime)
                        {
                            Effective = PQZDateTime.MinValue;
                        }
                        else
                        {
                            Effective = new PQZDateTime(effect);
                        }
                        break;
                    case PQDIFTag.tagChannelSettingsArray:
                        eleCollection = ele.Data as PQDifElementCollection;
                        ChannelSettingsCollection.SetChannelSettingsElements(eleCollection);
                        break;
                    case PQDIFTag.tagNominalFrequency:
                        NominalFrequency = BitConverter.ToDouble(ele.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSettingPhysicalConnection:
                        // The raw number is cast to the topology enum without checking that it is
                        // a defined member.
                        Topology = (PQDIFTopologyEnum)BitConverter.ToUInt32(ele.Data.ToByteArray(), 0);
                        break;
                    default:
                        // Any tag not handled above stops the load.
                        throw new PQDIFException("Unrecognize Channel element!");
                }
            }
        }

        /// <summary>
        /// The count starts at 7, and each of the six optional fields still at its marker subtracts
        /// one, while the settings list always counts. For example, if only the nominal frequency
        /// and the settings are present, the result is 2. Topology is never counted.
        /// </summary>
        public int GetNumberOfParameters()
        {
            int numberOfParameters = 7;
            if (UseCalibration == null)
            {
                numberOfParameters--;
            }
            if (UseTransducer == null)
            {
                numberOfParameters--;
            }
            if (double.IsNaN(NominalFrequency))
            {
                numberOfParameters--;
            }
            if (TimeInstalled == PQZDateTime.MinValue)
            {
                numberOfParameters--;
            }
            if (TimeRemoved == PQZDateTime.MinValue)
            {
                numberOfParameters--;
            }
            if (Effective == PQZDateTime.MinValue)
            {
                numberOfParameters--;
            }
            if (ChannelSettingsCollection.Count < 1)
            {
                // A monitor with an empty settings list has no valid parameter count, so this
                // check runs even after the fields above are counted.
                throw new PQDIFException("Monitor has no settings!");
            }
            return numberOfParameters;
        }
    }
}
