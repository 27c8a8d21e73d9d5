using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// Inherited from List of PQDIFOneSeriesDefinition
    /// Contains series definitions for each element
    /// This one is related to PQDIFChannelDefinitions where
    /// ChannelDefinitions contains all the Channel Definitions
    /// and Series Definition contains all the Series Definitions
    /// for each Channel Definition
    /// </summary>
    public class PQDIFSeriesDefinitions : List<PQDIFOneSeriesDefinition>
    {
        /// <summary>
        /// Each child must be a one-series-definition element; the first other tag throws, and
        /// definitions parsed before it stay in the list.
        /// </summary>
        internal void SetOnseSeriesElementCollection(PQDifElementCollection SeriesElementCollection)
        {
            foreach (PQDifElement Elm in SeriesElementCollection.ElementsCollection)
            {
                if (Elm.Tag != PQDIFTag.tagOneSeriesDefn)
                    throw new PQDIFException("Element is not one series definition!");

                PQDifElementCollection OneSeriesElementCollection = Elm.Data as PQDifElementCollection;
                PQDIFOneSeriesDefinition PQOneSeriesDefinition = new PQDIFOneSeriesDefinition();
                PQOneSeriesDefinition.SetOneSeriesElements(OneSeriesElementCollection);
                // The order of addition follows the file, which gives each definition the index
                // that series instances refer to.
                this.Add(PQOneSeriesDefinition);
            }
        }
    }
}
