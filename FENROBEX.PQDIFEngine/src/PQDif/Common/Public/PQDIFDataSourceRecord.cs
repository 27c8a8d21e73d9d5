/*
 * Holds a data source record: its text fields, its optional type, vendor and equipment IDs, an
 * effective time and its channel definitions. The constructor can also group a monitor record and
 * observation records into one list of inner records. SetDataCollection parses the record's
 * elements by tag and fills the properties, handing the channel definitions to the definitions
 * list. GetNumberOfParameters counts how many fields are considered present, using null and
 * MinValue as the "absent" markers.
 */
using System;
using System.Collections.Generic;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDIFEngine.Common.Data;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFDataSourceRecord
    {


        public string CustomSourceInfo { get; set; }
        public string SerialNumberDS { get; set; }
        public string VersionDS { get; set; }
        public string NameDS { get; set; }
        public string OwnerDS { get; set; }
        public string LocationDS { get; set; }
        public string TimeZoneDS { get; set; }
        public Nullable<DataSourceTypeID> DataSourceTypeID { get; set; }
        public Nullable<VendorTag> VendorID { get; set; }
        public Nullable<EquipmentTag> EquipmentID { get; set; }
        public DateTime Effective { get; set; }
        public PQDIFChannelDefinitions ChannelDefinitions { get; set; }
        public Guid PQDIFDataSourceRecordID { get; private set; }
        public List<PQDIFEngine.Common.Data.IInnerDataSourceDataAndInfo> InnerDataSourceDataAndInfo { get; set; }

        /// <summary>
        /// The monitor record and the observation records share one list, with the monitor first
        /// when it is given. Null or empty arguments add nothing.
        /// </summary>
        public PQDIFDataSourceRecord(PQDIFMonitorRecord MonitorRecord = null, List<PQDIFObservationRecord> observationRecords = null)
        {
            InitializeDefaultValues();
            InnerDataSourceDataAndInfo = new List<PQDIFEngine.Common.Data.IInnerDataSourceDataAndInfo>();
            if (MonitorRecord != null)
            {
                InnerDataSourceDataAndInfo.Add(MonitorRecord);
            }
            if (observationRecords != null && observationRecords.Count != 0)
            {
                InnerDataSourceDataAndInfo.AddRange(observationRecords);
            }
        }
        private void InitializeDefaultValues()
        {
            DataSourceTypeID = null;
            VendorID = null;
            EquipmentID = null;
            CustomSourceInfo = string.Empty;
            SerialNumberDS = string.Empty;
            VersionDS = string.Empty;
            NameDS = string.Empty;
            OwnerDS = string.Empty;
            LocationDS = string.Empty;
            TimeZoneDS = string.Empty;
            Effective = DateTime.MinValue;
            ChannelDefinitions = new PQDIFChannelDefinitions();

            // A new ID is made for each object and is never read from the file.
            PQDIFDataSourceRecordID = Guid.NewGuid();
        }

        /// <summary>
        /// The count starts at 12, and each optional field still at its absent marker subtracts
        /// one. The text fields and the channel definitions are always counted, even when empty.
        /// For example, with no type, vendor, equipment or effective time, the result is 8.
        /// </summary>
        internal int GetNumberOfParameters()
        {
            int numberOfParameters = 12;

            if (DataSourceTypeID == null)
            {
                numberOfParameters--;
            }
            if (EquipmentID == null)
            {
                numberOfParameters--;
            }
            if (VendorID == null)
            {
                numberOfParameters--;
            }
            if (Effective == DateTime.MinValue)
            {
                numberOfParameters--;
            }
            return numberOfParameters;
        }

        internal void SetDataCollection(PQDifElementCollection DataSourceCollection)
        {

            // Elements are applied in file order, and a repeated scalar tag overwrites the earlier
            // value.
            foreach (PQDifElement ele in DataSourceCollection.ElementsCollection)
            {
                string strValue = ele.Data.ToString();
                switch (ele.Tag)
                {
                    case PQDIFTag.tagCustomSourceInfo:
                        CustomSourceInfo = strValue;
                        break;
                    case PQDIFTag.tagSerialNumberDS:
                        SerialNumberDS = strValue;
                        break;
                    case PQDIFTag.tagVersionDS:
                        VersionDS = strValue;
                        break;
                    case PQDIFTag.tagNameDS:
                        NameDS = strValue;
                        break;
                    case PQDIFTag.tagOwnerDS:
                        OwnerDS = strValue;
                        break;
                    case PQDIFTag.tagLocationDS:
                        LocationDS = strValue;
                        break;
                    case PQDIFTag.tagTimeZoneDS:
                        TimeZoneDS = strValue;
                        break;
                    case PQDIFTag.tagEffective:
                        DateTimeScalar dt = new DateTimeScalar(ele.Data.ToByteArray());
                        Effective = dt.DateTimeValue;
                        break;
                    case PQDIFTag.tagDataSourceTypeID:
                        // The element's bytes form the Guid, which the Guid constructor requires
                        // to be exactly 16 bytes, and the Guid is mapped to a data source type.
                        DataSourceTypeID = PQDifUtils.GuidToDataSourceTypeID(new Guid(ele.Data.ToByteArray()));
                        break;
                    case PQDIFTag.tagVendorID:
                        // A new vendor lookup is built and filled for each vendor element before
                        // the Guid is resolved.
                        VendorID vnd = new VendorID();
                        vnd.PopulateVendorIDCollections();
                        VendorID = vnd.GetVendorTag(new Guid(ele.Data.ToByteArray()));
                        break;
                    case PQDIFTag.tagEquipmentID:
                            EquipmentID eqp = new EquipmentID();
                            eqp.PopulateEquipmentCollection();
                            EquipmentID = eqp.GetEquipmentTag(new Guid(ele.Data.ToByteArray()));
                        break;
                    case PQDIFTag.tagChannelDefns:
                            PQDifElementCollection chanDef = ele.Data as PQDifElementCollection;
                            // Definitions are appended to the existing list, so a second
                            // definitions element adds to the first instead of replacing it.
                            ChannelDefinitions.SetDataCollection(chanDef);
                        break;
                    default:
                        // Any tag not handled above stops the load, and the fields already set
                        // keep their values.
                        throw new PQDIFException("Unrecognize Data Source element!");
                }
            }
        }
    }
}
