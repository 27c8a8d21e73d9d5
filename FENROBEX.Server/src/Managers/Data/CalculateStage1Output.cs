/*
 * Holds the result of one stage-one calculation for a chunk: its parameters, its start and end
 * times, its RMS samples and a flag saying whether any data was found.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using TelroLor;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.Managers.Data
{
    public class CalculateStage1Output
    {
        /// <summary>
        /// The defaults mark an empty result: null lists, both times at Int64.MinValue and HasData
        /// false, so check HasData before reading the other fields.
        /// </summary>
        public CalculateStage1Output()
        {
            Parameters = null;
            ChunkStartTime = Int64.MinValue;
            ChunkEndTime = Int64.MinValue;
            ChunkRMSData = null;
            HasData = false;
        }
        public List<StandardMeasurementParameter> Parameters { get; set; }
        public Int64 ChunkStartTime { get; set; }
        public Int64 ChunkEndTime { get; set; }
        public List<Single> ChunkRMSData { get; set; }
        public bool HasData { get; set; }
    }
}
