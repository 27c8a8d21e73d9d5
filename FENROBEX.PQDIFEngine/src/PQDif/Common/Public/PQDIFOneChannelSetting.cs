/*
 * Holds the trigger thresholds for one channel definition, read by SetOneChannelSettingsElements
 * from a decoded element collection. Unknown tags are skipped, and a repeated tag overwrites the
 * earlier value.
 */
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;
using System;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFOneChannelSetting
    {
        public uint ChannelDefnIdx { get; set; }
        public double TriggerLow { get; set; }
        public double TriggerHigh { get; set; }

        public PQDIFOneChannelSetting()
        {
            InitializeDefaultValues();
        }

        public void SetOneChannelSettingsElements(PQDifElementCollection ChannelSettingsElements)
        {

            foreach (PQDifElement Elm in ChannelSettingsElements.ElementsCollection)
            {
                switch (Elm.Tag)
                {
                    case PQDIFTag.tagChannelDefnIdx:
                        // Values come from the first bytes of the element data in the platform's
                        // byte order: four for the index and eight for each threshold.
                        this.ChannelDefnIdx = BitConverter.ToUInt32(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagTriggerLow:
                        this.TriggerLow = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;
                    case PQDIFTag.tagTriggerHigh:
                        this.TriggerHigh = BitConverter.ToDouble(Elm.Data.ToByteArray(), 0);
                        break;

                    default:
                        break;
                }
            }
        }
        private void InitializeDefaultValues()
        {
            // new UInt32() is 0, so an index of 0 cannot be told apart from a missing index
            // element, whereas the thresholds use NaN to mark that they are not set.
            this.ChannelDefnIdx = new UInt32();
            this.TriggerLow = Double.NaN;
            this.TriggerHigh = Double.NaN;
        }
    }
}
