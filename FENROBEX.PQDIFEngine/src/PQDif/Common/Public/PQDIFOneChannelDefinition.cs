/*
 * Holds one channel definition's name, phase, measured quantity, quantity type and list of series
 * definitions. These are filled by SetChannel from a decoded element collection, or by adding
 * series definitions directly. The nullable identifiers stay null until a matching element sets
 * them. Decoding failures for phase and measured quantity follow the global RECOVER_FAULTS flag,
 * while the quantity-type lookup always falls back to a fixed value.
 */
using System;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.Tags;


namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// Definitions for single Channel, definitions contain all available series definitions,
    /// also it contains information about channel name, quantity,phase
    /// </summary>
    public class PQDIFOneChannelDefinition
    {
        public string ChannelName { get; set; }
        public PhaseID? Phase { get; set; }
        public QuantityMeasuredID? QuantityMeasured { get; set; }
        public QuantityTypeTag? QuantityTypeID { get; set; }

        /// <summary>
        /// Created in the constructor and only appended to, so series definitions from repeated
        /// SetChannel calls or direct adds accumulate here.
        /// </summary>
        public PQDIFSeriesDefinitions SeriesDefinitions { get; private set; }

        public PQDIFOneChannelDefinition()
        {
            this.InitalizeDeafultValues();
        }

        private void InitalizeDeafultValues()
        {
            this.ChannelName = String.Empty;
            this.Phase = null;
            this.QuantityMeasured = null;
            this.QuantityTypeID = null;
            this.SeriesDefinitions = new PQDIFSeriesDefinitions();
        }

        /// <summary>
        /// Appends without a null check, so a null argument ends up as an entry in the list.
        /// </summary>
        public void AddOneSeriesDefinition(PQDIFOneSeriesDefinition OneSeriesDef)
        {
            this.SeriesDefinitions.Add(OneSeriesDef);
        }
        /// <summary>
        /// Unknown tags and the disturbance-category tag are skipped rather than rejected, and a
        /// repeated tag overwrites the earlier value.
        /// </summary>
        internal void SetChannel(PQDifElementCollection ElmCollection)
        {

            foreach (PQDifElement Element in ElmCollection.ElementsCollection)
            {
                PQDIFTag Tag = Element.Tag;

                switch (Tag)
                {
                    case PQDIFTag.tagChannelName:
                        this.ChannelName = Element.Data.ToString();
                        break;
                    case PQDIFTag.tagQuantityTypeID:
                        // The GUID from the element bytes is looked up in a freshly populated
                        // quantity-type table; any exception from the lookup yields ID_QT_VALUELOG
                        // regardless of RECOVER_FAULTS.
                        GUIDScalar quantityType = new GUIDScalar(Element.Data.ToByteArray());
                        QuantityTypeID TmpQuantityID = new QuantityTypeID();
                        TmpQuantityID.PopulateQuantityTypeCollection();

                        try
                        {
                            QuantityTypeID = TmpQuantityID.GetQuantityTypeID(quantityType.Value);
                        }
                        catch
                        {
                            QuantityTypeID = QuantityTypeTag.ID_QT_VALUELOG;
                        }
                        break;
                    case PQDIFTag.tagQuantityMeasuredID:
                        try
                        {
                            // Reads four bytes as an unsigned integer. With RECOVER_FAULTS on, a
                            // failure becomes ID_QM_NONE; otherwise it is wrapped in a
                            // PQDIFException.
                            QuantityMeasured = (QuantityMeasuredID)BitConverter.ToUInt32(Element.Data.ToByteArray(), 0);
                        }
                        catch (Exception e)
                        {
                            if (PQDifUtils.RECOVER_FAULTS == true)
                            {
                                QuantityMeasured = FENROBEX.PQDif.Common.ID.QuantityMeasuredID.ID_QM_NONE;
                            }
                            else
                            {
                                throw new PQDIFException("Invalid Quantity Measured type!", e);
                            }
                        }
                        break;

                    case PQDIFTag.tagPhaseID:
                        try
                        {
                            // Uses the same four-byte read and fault handling as the measured
                            // quantity, with ID_PHASE_NONE as the fallback.
                            this.Phase = (PhaseID)BitConverter.ToUInt32(Element.Data.ToByteArray(), 0);
                        }
                        catch (Exception e)
                        {
                            if (PQDifUtils.RECOVER_FAULTS == true)
                            {
                                Phase = FENROBEX.PQDif.Common.ID.PhaseID.ID_PHASE_NONE;
                            }
                            else
                            {
                                throw new PQDIFException("Invalid Phase type!", e);
                            }
                        }
                        break;
                    case PQDIFTag.tagSeriesDefns:
                        // Each nested element must be tagged as one series definition, or
                        // SetOnseSeriesElementCollection throws; parsed definitions are appended
                        // after any already present.
                        PQDifElementCollection SeriesDefElements = Element.Data as PQDifElementCollection;
                        this.SeriesDefinitions.SetOnseSeriesElementCollection(SeriesDefElements);
                        break;
                    case PQDIFTag.tagDisturbanceCategoryID:
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
