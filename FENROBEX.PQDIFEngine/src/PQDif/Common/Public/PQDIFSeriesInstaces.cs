using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Tags;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.Public
{
    /// <summary>
    /// Inherited from List of PQDIFOneSeriesInstance
    /// Contains all Series Instances
    /// All the series instances are defined with the size of Series Definitions
    /// Related with PQDIFSeriesDefintions
    /// </summary>
    public class PQDIFSeriesInstaces : List<PQDIFOneSeriesInstance>
    {
        /// <summary>
        /// Each child must be a one-series-instance element; instances keep file order, so the nth
        /// instance pairs with the nth series definition.
        /// </summary>
        internal void SetSeriesInstancesElements(PQDifElementCollection SeriesInstCollection)
        {
            foreach (PQDifElement Elm in SeriesInstCollection.ElementsCollection)
            {
                if (Elm.Tag != PQDIFTag.tagOneSeriesInstance)
                    throw new PQDIFException("SeriesInstnce contains only One Series Instance elements!");

                PQDifElementCollection SeriesInst = Elm.Data as PQDifElementCollection;
                PQDIFOneSeriesInstance PQOneSeriesInstance = new PQDIFOneSeriesInstance();
                PQOneSeriesInstance.SetSeriesInstance(SeriesInst);
                this.Add(PQOneSeriesInstance);

            }
        }
    }
}
