/*
 * Fills a list of channel settings from a parsed collection. Every child element must be tagged as
 * one channel setting. Each child's nested collection is handed to a new setting object through
 * SetOneChannelSettingsElements, and the result is appended in source order.
 */
using System.Collections.Generic;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFChannelSettingsArray : List<PQDIFOneChannelSetting>
    {
        internal void SetChannelSettingsElements(PQDifElementCollection ChannelSettingsCollection)
        {
            PQDifElementCollection eleCollection;
            PQDIFOneChannelSetting oneChannelSetting;
            foreach (PQDifElement ele in ChannelSettingsCollection.ElementsCollection)
            {
                if (ele.Tag != PQDIFTag.tagOneChannelSetting)
                {
                    // A single element with another tag stops the load, and settings appended
                    // before it are kept.
                    throw new PQDIFException("Element must be One Channel Setting type!");
                }
                eleCollection = ele.Data as PQDifElementCollection;
                oneChannelSetting = new PQDIFOneChannelSetting();
                oneChannelSetting.SetOneChannelSettingsElements(eleCollection);
                this.Add(oneChannelSetting);
            }
        }
    }
}
