/*
 * Turns the channel-instance elements of a parsed collection into channel instance objects. For
 * each instance element, the child elements are read into local values: the definition index,
 * group ID, frequency, base quantity and series instances. After all children are read, one
 * instance is built from those values and appended. Unknown tags are skipped at the outer level
 * but rejected inside an instance.
 */
using System;
using System.Collections.Generic;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFChannelInstances : List<PQDIFOneChannelInstance>
    {

        internal void SetChannelInstancesElements(PQDifElementCollection Collection)
        {

            PQDifElementCollection innerCollection;
            // These locals are declared once and reset for each instance. -1 and NaN stand for
            // "not present in the file".
            int ChannelGroupID = -1;
            PQDIFSeriesInstaces pqdifSeries;
            uint ChannelDefinintionPointer = 0;
            double OneChannelFrequency = double.NaN;
            double SeriesBaseQuntity = double.NaN;
            // Only elements tagged as one channel instance produce an entry, and any other tag at
            // this level is passed over without error.
            foreach (PQDifElement ele in Collection.ElementsCollection)
            {
                // ChannelInstance
                if (ele.Tag == PQDIFTag.tagOneChannelInst)
                {
                    innerCollection = ele.Data as PQDifElementCollection;
                    //set default values

                    pqdifSeries = new PQDIFSeriesInstaces();
                    PQDIFOneChannelInstance newOneChannelInstance = null;
                    // The reset keeps a value found in an earlier instance from leaking into a
                    // later instance that lacks that tag. An absent index stays 0, group -1 and
                    // frequency or base quantity NaN.
                    ChannelDefinintionPointer = 0;
                    ChannelGroupID = -1;
                    OneChannelFrequency = double.NaN;
                    SeriesBaseQuntity = double.NaN;
                    // Get ChannelInstance values
                    foreach (PQDifElement innerElement in innerCollection.ElementsCollection)
                    {
                        switch ((PQDIFTag)innerElement.Tag)
                        {
                            case PQDIFTag.tagChannelDefnIdx:
                                // Only the first four bytes are read, in the machine's byte order
                                // as BitConverter does. On a little-endian machine, bytes 02 00 00
                                // 00 give definition index 2.
                                ChannelDefinintionPointer = BitConverter.ToUInt32(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagSeriesInstances:
                                PQDifElementCollection serColl = innerElement.Data as PQDifElementCollection;
                                // Series elements are parsed into the series object created for
                                // this instance, which is passed to the instance constructor
                                // below.
                                pqdifSeries.SetSeriesInstancesElements(serColl);
                                break;
                            case PQDIFTag.tagChannelGroupID:
                                // Only the first two bytes are read, as a signed 16-bit number,
                                // and the result is widened to int.
                                ChannelGroupID = BitConverter.ToInt16(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagChannelFrequency:
                                OneChannelFrequency = BitConverter.ToDouble(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagChanTriggerModuleName:
                                char name = BitConverter.ToChar(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagCharactMagnitude:
                                double mag = BitConverter.ToDouble(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagCharactDuration:
                                double dur = BitConverter.ToDouble(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagCharactFrequency:
                                double freq = BitConverter.ToDouble(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagSeriesBaseQuantity:
                                SeriesBaseQuntity = BitConverter.ToDouble(innerElement.Data.ToByteArray(), 0);
                                break;
                            case PQDIFTag.tagChanTriggerTypeID:
                                uint triggerType = BitConverter.ToUInt32(innerElement.Data.ToByteArray(), 0);
                                break;
                            default:
                                // Any tag not listed here aborts the load of every remaining
                                // instance, and entries added before it remain in the list.
                                throw new PQDIFException("Not handle ChannelInstances element type!");
                        }
                    }
                    // The instance is built only after all of its children are read, so the order
                    // of tags inside the instance does not matter.
                    newOneChannelInstance = new PQDIFOneChannelInstance(ChannelDefinintionPointer, pqdifSeries, OneChannelFrequency, ChannelGroupID, SeriesBaseQuntity);
                    this.Add(newOneChannelInstance);
                }
            }
        }
    }
}
