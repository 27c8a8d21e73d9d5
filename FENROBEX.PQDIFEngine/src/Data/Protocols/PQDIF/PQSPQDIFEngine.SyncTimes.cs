/*
 * Holds a start and end time pair for internal use, and declares the callback type through which
 * the partial engine class reports progress as a single double.
 */
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDif.Reader;
using FENROBEX.PQDIFEngine;
using FENROBEX.PQDIFEngine.Common.Data;
using FENROBEX.PQDif.Common;
using FENROBEX.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Binary.Chunks.Data;
using ConfigurationParameterAndValue = FENROBEX.Data.Configurations.ConfigurationParameterAndValue;

using DataSourceTypeID = FENROBEX.PQDif.Common.ID.DataSourceTypeID;


// extensions
using QuantityTypeTag = FENROBEX.PQDif.Common.ID.QuantityTypeTag;
using FENROBEX.PQDif.Common.Tags;
using MathNet.Numerics.LinearAlgebra.Double;

namespace FENROBEX.Data.Protocols.PQDIF
{
    /// <summary>
    /// A plain mutable pair. The constructor stores both values as given and nothing here checks
    /// that StartTime comes before EndTime, so callers must keep that order.
    /// </summary>
    internal class SyncTimes
    {
        #region Class Implementation

        public long StartTime { get; set; }
        public long EndTime { get; set; }

        public SyncTimes(long startTime, long endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }
        #endregion
    }

    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Handlers receive one double. The declaration does not fix its scale or range; that is
        /// set by whichever code raises the callback.
        /// </summary>
        public delegate void ProgressChangedHanler(double progress);

    }
}
