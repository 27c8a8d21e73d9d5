using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.ReferenceNominals;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDif.Common.Metadata.RecordDefinitions.Extensions;
using FENROBEX.PQDif.Reader;
using FENROBEX.PQDIFEngine;
using FENROBEX.PQDIFEngine.Common.Data;
using FENROBEX.PQDif.Common;
using FENROBEX.Common;
using FENROBEX.PQDif.Common.Public.RecordTypes.MSR;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Binary.Chunks.FetchAndInsert;
using FENROBEX.PQDif.Common.Metadata.Implementations;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.PQDif.Common.Metadata.Interfaces;
using FENROBEX.PQDif.Common.Public.Serialization;
using FENROBEX.PQZ_XML_Internal;
using FENROBEX.Translator.Langs;
using ConfigurationParameterAndValue = FENROBEX.Data.Configurations.ConfigurationParameterAndValue;

using DataSourceTypeID = FENROBEX.PQDif.Common.ID.DataSourceTypeID;

using FENROBEX.PQDif.Common.Metadata.RecordDefinitions.Fault;

// extensions
using FENROBEX.PQDif.Common.Public.RecordTypes.Extensions;
using FENROBEX.PQDif.Common.Public.RecordTypes.FDR;
using FENROBEX.PQDif.Common.Public.RecordTypes.MSR.DataTypes;
using FENROBEX.PQDif.Common.Public.RecordTypes.MSR.DataTypes.Baseline;
using FENROBEX.PQDif.Common.Public.RecordTypes.PASS;
using FENROBEX.PQDif.Common.Public.RecordTypes.Report;
using QuantityTypeTag = FENROBEX.PQDif.Common.ID.QuantityTypeTag;
using FENROBEX.PQDif.Common.Public.RecordTypes.MSR.ZV1.Dip;
using DataTypeTag = FENROBEX.PQDif.Common.ID.DataTypeTag;
using FENROBEX.PQDif.Reader.ReaderExceptions;
using RefNominalTagFiller = FENROBEX.PQDif.Common.Filler.RefNominalTagFiller;
using FENROBEX.PQDes;
using FENROBEX.PQDif.Common.Tags;
using MathNet.Numerics.LinearAlgebra.Double;

namespace FENROBEX.Data.Protocols.PQDIF
{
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
        public delegate void ProgressChangedHanler(double progress);

    }
}
