/*
 * Fills one series definition from a parsed PQDIF element collection by switching on each
 * element's tag. Numeric IDs are taken from the element's bytes as a UInt32 and cast to an enum,
 * while GUID-based IDs are resolved through lookup tables built on the spot. Optional fields start
 * as null or NaN, and GetNumberOfParameters counts whichever of them the parse has filled.
 */
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.Data.Measurements;
using System;


namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// Contains all information about one series we can found in PQDIF File.
    /// Information such as Quantity Units,
    /// </summary>
    public class PQDIFOneSeriesDefinition
    {
        /// <summary>
        /// Null on these nullable IDs means the matching tag was never read, which is what
        /// GetNumberOfParameters tests for.
        /// </summary>
        public QuantityUnitsID? QuantityUnits { get; set; }
        public SeriesMethodID? SeriesMethod { get; set; }
        public QuantityCharacteristicsTag? QuantityCharacteristicID { get; set; }
        public SeriesValueTypeID? ValueTypeID { get; set; }
        //Series Nominal Quantiy , rms values for voltage and current
        public double SeriesNominalQuantity { get; set; }


        // Each One Series Definition have SyncData
        public SyncInterval SyncData { get; set; }

        /// <summary>
        /// A new definition has every counted field absent, so GetNumberOfParameters returns 5 - 5
        /// = 0 until SetOneSeriesElements fills something in.
        /// </summary>
        public PQDIFOneSeriesDefinition()
        {
            InitializeDeafultValues();
        }

        /// <summary>
        /// Starts at 5 and subtracts one for each optional field still null or NaN; SyncData is not
        /// counted.
        /// </summary>
        public int  GetNumberOfParameters()
        {
            // Example: a series with only units and a nominal quantity set loses three
            // (characteristic, value type, method) and returns 2.
            int NumParms = 5;

            if (this.QuantityCharacteristicID == null)
                NumParms--;
            if (this.ValueTypeID == null)
                NumParms--;

            // A nominal quantity read from the file as NaN is counted as absent too.
            if (Double.IsNaN(this.SeriesNominalQuantity))
                NumParms--;

            if (this.QuantityUnits == null)
                NumParms--;

            if (this.SeriesMethod == null)
                NumParms--;
            return NumParms;
        }


        private void InitializeDeafultValues()
        {
            this.QuantityUnits = null;
            this.QuantityCharacteristicID = null;
            this.ValueTypeID = null;
            this.SeriesMethod = null;
            // NaN rather than 0 marks "not set", so a real nominal of zero still counts as a
            // parameter.
            this.SeriesNominalQuantity = Double.NaN;
            this.SyncData = null;

        }

        /// <summary>
        /// Elements are handled in collection order, so a repeated tag overwrites the earlier
        /// value, and fields set before an exception stay set.
        /// </summary>
        internal void SetOneSeriesElements(PQDifElementCollection OneSeriesElementCollection)
        {
            foreach (PQDifElement Elm in OneSeriesElementCollection.ElementsCollection)
            {
                PQDIFTag Tag = Elm.Tag;

                switch (Tag)
                {
                    case PQDIFTag.tagQuantityUnitsID:
                        try
                        {
                            // Casting to the enum does not check the number, so any UInt32 is
                            // kept; a byte array shorter than four bytes makes ToUInt32 throw and
                            // reach the catch.
                            this.QuantityUnits = (QuantityUnitsID)BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        }
                        catch (Exception e)
                        {
                            // RECOVER_FAULTS chooses between storing ID_QU_NONE and rethrowing as
                            // a PQDIFException that wraps the original error.
                            if (PQDifUtils.RECOVER_FAULTS == true)
                            {
                                this.QuantityUnits = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NONE;
                            }
                            else
                            {
                                throw new PQDIFException("Invalid Quantity Units ID type!", e);
                            }
                        }
                        break;

                    case PQDIFTag.tagStorageMethodID:
                        try
                        {
                            this.SeriesMethod = (SeriesMethodID)BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        }
                        catch (Exception e)
                        {
                            // With RECOVER_FAULTS set, the fallback method is assigned and
                            // no exception is thrown.
                            if (PQDifUtils.RECOVER_FAULTS == true)
                            {
                                SeriesMethod = FENROBEX.PQDif.Common.ID.SeriesMethodID.ID_SERIES_METHOD_VALUES;
                            }
                            else
                            {
                                throw new PQDIFException("Invalid Series Method type!", e);
                            }
                        }
                        break;
                    case PQDIFTag.tagQuantityCharacteristicID:
                        // The lookup table is rebuilt each time this tag is met; the Guid
                        // constructor needs exactly 16 bytes and throws otherwise, and nothing
                        // here catches that, whatever RECOVER_FAULTS is set to.
                        QuantityCharacteristicID QCh = new QuantityCharacteristicID();
                        QCh.PopulateQuantityCharacteristicCollection();
                        this.QuantityCharacteristicID = QCh.GetQuantityCharacteristicTag(new Guid(Elm.Data.ToByteArray()));
                        break;
                    case PQDIFTag.tagValueTypeID:
                        // Same pattern as the characteristic lookup: a fresh table, then a GUID
                        // built from the raw 16 bytes.
                        SeriesValueType seriesValueType = new SeriesValueType();
                        seriesValueType.PopulateSeriesValueTypeCollection();
                        this.ValueTypeID = seriesValueType.GetSeriesValueTypeID(new Guid(Elm.Data.ToByteArray()));
                        break;
                    // This and the other empty cases accept tags whose values are discarded, so
                    // they do not fall through to the default throw.
                    case PQDIFTag.tagValueTypeName:
                        break;
                    case PQDIFTag.tagSeriesNominalQuantity:
                    // Both the nominal and base quantity tags write the same property, so
                    // whichever comes later in the collection wins.
                    case PQDIFTag.tagSeriesBaseQuantity:
                        // A nominal value can arrive as a 4-byte float or an 8-byte double; every
                        // size other than 4 is read as a double.
                        if (Elm.DataSize == 4)
                            this.SeriesNominalQuantity = BitConverter.ToSingle(Elm.Data.ToByteArray(), 0);
                        else
                            this.SeriesNominalQuantity = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagQuantityResolutionID:
                        break;
                    case PQDIFTag.tagQuantitySignificantDigitsID:
                        break;
                    case PQDIFTag.tagProbInterval:
                        // The interval is stored as a double and converted to the matching
                        // SyncInterval through GetSyncEnum.
                        double tmpPro = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        // SyncData stays null unless this tag is present.
                        SyncData = SyncInterval.GetSyncEnum(tmpPro);

                        break;
                    case PQDIFTag.tagHintGreekPrefixID:
                        break;
                    case PQDIFTag.tagHintPreferredUnitsID:
                        break;
                    case PQDIFTag.tagHintDefaultDisplayID:
                        break;
                    default:
                        // Any tag not listed above ends the parse of this series definition with
                        // an exception.
                        throw new PQDIFException("Unrecognize Data Source element!");
                }
            }
        }
    }
}
