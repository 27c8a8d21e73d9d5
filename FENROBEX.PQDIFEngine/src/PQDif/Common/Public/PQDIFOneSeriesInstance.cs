/*
 * Holds one series instance. It carries its values converted to BaseValue objects, their physical
 * data type, and the base quantity, scale, offset and shared-series indexes read by
 * SetSeriesInstance from a decoded element collection. Defaults of NaN, null, NONE and an empty
 * list mark fields that no element has set. NumberOfValidParameters counts the fields that have
 * moved off those defaults. Unknown tags are skipped.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.Tags;
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{

    /// <summary>
    /// Contains actual data for eatch series instance, it also contains scale and offset
    /// </summary>
    public class PQDIFOneSeriesInstance
    {
        public List<BaseValue> SeriesValues { get; set; }

        public PhysicalDataType SeriesValuesType { get; set; }
        public double SeriesBaseQuantity { get; set; } // is SeriesNominalQuantity in definitions
        public double SeriesScale { get; set; }
        public double SeriesOffset { get; set; }

        /// <summary>
        /// Null unless a share-channel or share-series element was read; each null index lowers the
        /// parameter count.
        /// </summary>
        public uint? SeriesShareChannelIdx { get; set; }
        public uint? SeriesShareSeriesIdx { get; set; }

        public PQDIFOneSeriesInstance()
        {
            InitializeDefaultValues();
        }

        internal void SetSeriesInstance(PQDifElementCollection OneInstCollection)
        {
            foreach (PQDifElement Element in OneInstCollection.ElementsCollection)
            {
                PQDIFTag Tag = Element.Tag;

                switch (Tag)
                {
                    case PQDIFTag.tagSeriesValues:
                        // The physical data type is recorded first, then the element's Vector data
                        // is converted to BaseValue objects, replacing any earlier values.
                        this.SeriesValuesType = Element.PhysicalDataType;
                        Vector seriesValues = Element.Data as Vector;
                        // convert from vector to base values
                        this.SeriesValues = seriesValues.ToBaseValues();

                        break;
                    case PQDIFTag.tagSeriesBaseQuantity:
                        // Doubles are read from the first eight bytes of the element data and the
                        // two indexes from the first four, in the platform's byte order.
                        this.SeriesBaseQuantity = BitConverter.ToDouble(Element.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSeriesScale:
                        this.SeriesScale = BitConverter.ToDouble(Element.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSeriesOffset:
                        this.SeriesOffset = BitConverter.ToDouble(Element.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSeriesShareChannelIdx:
                        this.SeriesShareChannelIdx = BitConverter.ToUInt32(Element.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagSeriesShareSeriesIdx:
                        this.SeriesShareSeriesIdx = BitConverter.ToUInt32(Element.Data.ToByteArray(), 0);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Starts at six and subtracts one for each field still at its default. Example: an
        /// instance with values and a scale only gives 6 - 4 = 2. A NaN read from the file also
        /// counts as absent.
        /// </summary>
        internal  int NumberOfValidParameters()
        {
            int NumParam = 6;

            if (this.SeriesValues.Count < 1)
                NumParam--;
            if (Double.IsNaN(this.SeriesBaseQuantity))
                NumParam--;
            if (Double.IsNaN(this.SeriesScale))
                NumParam--;
            if (Double.IsNaN(this.SeriesOffset))
                NumParam--;
            if (this.SeriesShareChannelIdx == null)
                NumParam--;
            if (this.SeriesShareSeriesIdx == null)
                NumParam--;

            return NumParam;
        }

        /// <summary>
        /// NONE marks the value type as unset until a values element arrives.
        /// </summary>
        private void InitializeDefaultValues()
        {
            this.SeriesValues = new List<BaseValue>();

            this.SeriesBaseQuantity = Double.NaN;
            this.SeriesScale = Double.NaN;
            this.SeriesOffset = Double.NaN;
            this.SeriesValuesType = PhysicalDataType.NONE;
            this.SeriesShareChannelIdx = null;
            this.SeriesShareSeriesIdx = null;
        }
    }
}
