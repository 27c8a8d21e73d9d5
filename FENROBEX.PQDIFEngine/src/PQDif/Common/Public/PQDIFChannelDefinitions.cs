/*
 * Builds a list of channel definitions from a parsed element collection. Each child element must
 * carry the one-channel-definition tag. Its data is taken as a nested collection, and SetChannel
 * fills a new definition object from it. The definitions are appended in the order they appear in
 * the source.
 */
using System.Collections.Generic;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.PQDifBinary;

namespace FENROBEX.PQDif.Common.Public
{
    public class PQDIFChannelDefinitions : List<PQDIFOneChannelDefinition>
    {

        internal void SetDataCollection(PQDifElementCollection ChannelCollection)
        {
            PQDifElementCollection eleCollection;
            PQDIFOneChannelDefinition newOneChannelDefinition;
            //foreach one channel definition element in collection list
            foreach (PQDifElement ele in ChannelCollection.ElementsCollection)
            {
                if (ele.Tag != PQDIFTag.tagOneChannelDefn)
                {
                    // One element with any other tag stops the whole load, but definitions
                    // appended before it stay in the list.
                    throw new PQDIFException("Element is not channel definition element!");
                }
                eleCollection = ele.Data as PQDifElementCollection;
                newOneChannelDefinition = new PQDIFOneChannelDefinition();
                newOneChannelDefinition.SetChannel(eleCollection);
                this.Add(newOneChannelDefinition);
            }

        }
    }
}
