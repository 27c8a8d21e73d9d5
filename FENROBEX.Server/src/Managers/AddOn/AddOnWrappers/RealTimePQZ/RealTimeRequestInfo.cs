/*
 * Describes one real-time request: its parameters, the serialized request bytes, the
 * synchronization bookkeeping and a summary builder. InitRequest sets up sync handling for each
 * parameter. Calc-group parameters get a synchronized, averaged clone, and the others go to
 * UpdateParamSyncTypeForRealTime. It then builds one GetInstantDataRecord over the keys of
 * ParamToIsSync, writes it with PQZxmlWriter inside a request container and stores it UTF-8
 * encoded in Request. UpdateSessionID writes the same record again under a new session ID, and
 * ResultInfo pairs a time and a value container with their request info.
 */
using FENROBEX.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ
{
    public class RealTimeRequestInfo : ElementWithStartEndTime
    {
        /// <summary>
        /// Built by InitRequest and reused by UpdateSessionID, so InitRequest must run first.
        /// </summary>
        private GetInstantDataRecord _reqItem = null;

        public HashSet<MeasurementParameterBase> Parameters { get; set; }
        public Guid ConnectionID { get; set; }
        public Guid RequestID { get; set; }
        public byte[] Request { get; set; }
        public HashSet<MeasurementParameterBase> NeededSyncParams { get; set; }
        public Dictionary<MeasurementParameterBase, ParamSyncType> ParamToIsSync { get; set; }
        public ProtocolMapping ProtocolMappingPQZ { get; set; }
        public InstantDataSummaryBuilder Builder { get; set; }

        public RealTimeRequestInfo()
            : base()
        {
            Parameters = new HashSet<MeasurementParameterBase>();
            ParamToIsSync = new Dictionary<MeasurementParameterBase, ParamSyncType>();
            NeededSyncParams = new HashSet<MeasurementParameterBase>();
            Builder = new InstantDataSummaryBuilder();
        }

        /// <summary>
        /// connectionID is used only inside the serialized container; the ConnectionID property is
        /// not set here.
        /// </summary>
        public void InitRequest(Guid requestID, Guid connectionID, HashSet<MeasurementParameterBase> parameters, ProtocolMapping protocolMapping)
        {
            Parameters = parameters;
            RequestID = requestID;
            ProtocolMappingPQZ = protocolMapping;
            // NeededSyncParams and ParamToIsSync are only added to, never cleared, so a second
            // InitRequest call adds to the entries from the first.
            foreach (MeasurementParameterBase param in Parameters)
            {
                if (param.GroupCode == FENROBEX.Data.Measurements.Enums.Group.Calc.ToString())
                {
                    NeededSyncParams.Add(param);
                    // Changes a clone so the parameter kept in Parameters keeps its own sync
                    // interval and quantity; only the clone becomes Sync with QAVG.
                    MeasurementParameterBase newParamForSync = (param.Clone() as MeasurementParameterBase);
                    newParamForSync.SyncInterval = new SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.Sync);
                    newParamForSync.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG; //avg only
    
                    // Two Calc parameters can yield clones that compare equal, and this check
                    // keeps Add from throwing on the second one.
                    if (!ParamToIsSync.ContainsKey(newParamForSync))
                    {
                        ParamToIsSync.Add(newParamForSync, ParamSyncType.Origin);
                    }
                }
                else
                {
                    UpdateParamSyncTypeForRealTime.InitNeededSyncType(param, ParamToIsSync, NeededSyncParams);
                }
            }

            // The device is asked for the keys of ParamToIsSync, meaning the synchronized clones
            // and whatever the helper added, not for Parameters directly.
            _reqItem = new GetInstantDataRecord(null, ParamToIsSync.Keys);

            FENROBEXRecordsContainer container = new FENROBEXRequest(Guid.NewGuid(), connectionID);
            container.AddRecord(_reqItem);
            string reqString = PQZxmlWriter.WriteMessage(container, true, protocolMapping, false);
            Byte[] buff = Encoding.UTF8.GetBytes(reqString);
            Request = buff;

            // The builder is set up with the requested Parameters, not the sync keys sent to the
            // device.
            Builder.Init(Parameters, true, true);
        }
        
        public void UpdateSessionID(Guid sessionID)
        {
            // Each call wraps the same record in a new container with a fresh Guid, and only the
            // session ID differs from InitRequest.
            FENROBEXRecordsContainer container = new FENROBEXRequest(Guid.NewGuid(), sessionID);
            container.AddRecord(_reqItem);
            string reqString = PQZxmlWriter.WriteMessage(container, true, ProtocolMappingPQZ, false);
            Byte[] buff = Encoding.UTF8.GetBytes(reqString);
            Request = buff;
        }



    }

    public class ResultInfo
    {
        public RealTimeRequestInfo RequestInfo { get; set; }
        public long Time { get; set; }
        public MeasurementParameterAndValueContainer Container { get; set; }

        public ResultInfo(long time, MeasurementParameterAndValueContainer container, RealTimeRequestInfo reqInfo)
        {
            RequestInfo = reqInfo;
            Time = time;
            Container = container;
        }
    }


}
