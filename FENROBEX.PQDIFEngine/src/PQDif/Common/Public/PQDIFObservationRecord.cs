/*
 * Holds one observation's header values and its channel instances. These are filled either through
 * the public setters and AddChannelInstance, or by SetObservationElements, which walks a decoded
 * element collection and dispatches each element on its tag. InitializeDeafultValues sets sentinel
 * values: an empty name, PQZDateTime.MinValue, null and an empty list. GetNumberOfParameters
 * treats those sentinels as absent when counting parameters. An observation with no channel
 * instances is rejected only at count time, not when it is built.
 */
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDIFEngine.Common.Data;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFObservationRecord : IInnerDataSourceDataAndInfo
    {
        public string ObservationName { get; set; }
        public PQZDateTime TimeCreate { get; set; }
        public PQZDateTime TimeStart { get; set; }
        public PQZDateTime TimeTriggered { get; set; }

        public List<uint> ChannelTriggerIdx { get; set; }

        public DisturbanceCategoryTag? DisturbanceCategoryID { get; set; }
        public TriggerMethodID? TriggerMethod { get; set; }

        /// <summary>
        /// Created in the constructor and not reassigned elsewhere in this class, so
        /// AddChannelInstance and the tagChannelInstances case both add to this same collection.
        /// </summary>
        public PQDIFChannelInstances ChannelInstancesCollection { get; private set; }

        public uint? ObservationAggregationSerial { get; set; }
        public uint? ObservationSerial { get; set; }

        public PQDIFObservationRecord()
        {
            InitializeDeafultValues();
        }

        /// <summary>
        /// Elements are applied in order, and a repeated tag overwrites the earlier value. Element
        /// data that is not the type a case casts to raises an InvalidCastException from that cast.
        /// </summary>
        internal void SetObservationElements(PQDifElementCollection ElementsCollection)
        {
            foreach (PQDifElement Elm in ElementsCollection.ElementsCollection)
            {
                PQDIFTag Tag = Elm.Tag;

                switch (Tag)
                {
                    case PQDIFTag.tagObservationName:
                        this.ObservationName = Elm.Data.ToString();
                        break;
                    case PQDIFTag.tagTimeCreate:
                        this.TimeCreate = new PQZDateTime(((DateTimeScalar)Elm.Data).DateTimeValue);
                        break;
                    case PQDIFTag.tagTimeStart:
                        this.TimeStart = new PQZDateTime(((DateTimeScalar)Elm.Data).DateTimeValue);
                        break;
                    case PQDIFTag.tagTriggerMethodID:
                        // The first four bytes of the element data are read as an unsigned integer
                        // in the platform's byte order; fewer than four bytes makes BitConverter
                        // throw outside the try block below.
                        UInt32 TriggerID = BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        try
                        {
                            this.TriggerMethod = (TriggerMethodID)TriggerID;
                        }
                        catch (Exception e)
                        {
                            // A conversion failure falls back to ID_TRIGGER_METH_NONE when the
                            // global RECOVER_FAULTS flag is on; otherwise it is rethrown as a
                            // PQDIFException that keeps the original as its inner exception.
                            if (PQDifUtils.RECOVER_FAULTS == true)
                            {
                                this.TriggerMethod = FENROBEX.PQDif.Common.ID.TriggerMethodID.ID_TRIGGER_METH_NONE;
                            }
                            else
                            {
                                throw new PQDIFException("Invalid Trigeer method type!", e);
                            }
                        }
                        break;
                    case PQDIFTag.tagTimeTriggered:
                        this.TimeTriggered = new PQZDateTime(((DateTimeScalar)Elm.Data).DateTimeValue);
                        break;
                    case PQDIFTag.tagChannelTriggerIdx:
                        // A single scalar index becomes a fresh one-element list, while a vector
                        // element supplies its UIntValue list as the whole set; either way any
                        // earlier indexes are replaced.
                        if (Elm.Data.DataType == RecordType.Scalar)
                        {
                            ChannelTriggerIdx = new List<uint>();
                            this.ChannelTriggerIdx.Add(((PQDifScalar<uint>)Elm.Data).Value);
                        }
                        else
                            this.ChannelTriggerIdx = ((UIntVector)Elm.Data).UIntValue;
                        break;
                    case PQDIFTag.tagDisturbanceCategoryID:
                        // The category GUID is built from the element's bytes, which the Guid
                        // constructor needs to be exactly 16, and is looked up in a table
                        // populated on a new DisturbanceCategoryID for each such element.
                        DisturbanceCategoryID DC = new DisturbanceCategoryID();
                        DC.PopulateDisturbanceCategoryCollection();
                        this.DisturbanceCategoryID = DC.GetDisturbanceCategoryID(new Guid(Elm.Data.ToByteArray()));
                        break;
                    case PQDIFTag.tagObservationSerial:
                        this.ObservationSerial = BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagObservationAggregationSerial:
                        this.ObservationAggregationSerial = BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagChannelInstances:
                        // The as-cast gives null for data that is not a nested element collection,
                        // and that null is passed on to SetChannelInstancesElements.
                        PQDifElementCollection Elements = Elm.Data as PQDifElementCollection;
                        this.ChannelInstancesCollection.SetChannelInstancesElements(Elements);
                        break;
                    case PQDIFTag.tagCharactMagnitude:
                        double ch1 = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagCharactDuration:
                        double ch2 = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagCharactFrequency:
                        double ch3 = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSeriesBaseQuantity:
                        double ch4 = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;


                    default:
                        // Any tag not listed above aborts parsing of the whole observation, unlike
                        // the channel definition and series instance parsers, which skip unknown
                        // tags.
                        throw new PQDIFException("Invalid Observation element tag!");
                }
            }
        }

        public void AddChannelInstance(PQDIFOneChannelInstance ChannelInst)
        {
            if (ChannelInst == null)
                return;

            this.ChannelInstancesCollection.Add(ChannelInst);
        }

        public int GetNumberOfParameters()
        {
            // Nine optional parameters each subtract one while still at their default sentinel;
            // the channel instances are the tenth and must be present. Example: only a name, a
            // start time, the default disturbance category and one channel instance gives 10 - 6 =
            // 4.
            int NumParams = 10;

            if (String.IsNullOrEmpty(this.ObservationName) == true)
                NumParams--;
            if (this.TimeCreate == PQZDateTime.MinValue)
                NumParams--;
            if (this.TimeStart == PQZDateTime.MinValue)
                NumParams--;

            if (this.TimeTriggered == PQZDateTime.MinValue)
                NumParams--;
            // The constructor gives this a non-null default category, so it counts unless a caller
            // sets it to null.
            if (this.DisturbanceCategoryID == null)
                NumParams--;
            if (this.ObservationSerial == null)
                NumParams--;

            if (this.TriggerMethod == null)
                NumParams--;

            if (this.ChannelTriggerIdx.Count < 1)
                NumParams--;

            if (this.ObservationAggregationSerial == null)
                NumParams--;

            // Throws when the observation has no channel instances, so call this only after
            // instances have been added or parsed.
            if (this.ChannelInstancesCollection.Count < 1)
                throw new PQDIFException("Empty Observation (" + this.ObservationName + ")");


            return NumParams;
        }

        /// <summary>
        /// These sentinels define what GetNumberOfParameters treats as absent; changing one without
        /// its matching check there changes the count.
        /// </summary>
        private void InitializeDeafultValues()
        {
            this.ObservationName = String.Empty;
            this.TimeCreate = PQZDateTime.MinValue;
            this.TimeStart = PQZDateTime.MinValue;
            this.TriggerMethod = null;
            this.ObservationSerial = null;
            this.ObservationAggregationSerial = null;
            this.TimeTriggered = PQZDateTime.MinValue;
            this.ChannelTriggerIdx = new List<uint>();
            this.DisturbanceCategoryID = FENROBEX.PQDif.Common.ID.DisturbanceCategoryTag.ID_DISTURB_1159_NONE;
            this.ChannelInstancesCollection = new PQDIFChannelInstances();
        }
    }
}
