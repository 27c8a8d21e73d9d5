/*
 * Extends the shared request parameters with what a compliance data request needs. That includes
 * the result callback, an optional parameter-data callback, a cancellation token, point and event
 * limits, and a flag for ranges longer than the evaluation window. Only the result callback is
 * passed to the constructor. The point count starts at 300, and the rest keep their type defaults
 * until set, for example an uncancellable token and zero events.
 */
using System;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Services;


namespace FENROBEX.Client.PQModule.Data
{
    public class ComplianceRequestParametersObject : BaseParameterObject
    {
        public ComplianceRequestParametersObject(ServerCompositeKey serverKey, 
                                                 Guid component, 
                                                 uint network, 
                                                 uint feeder, 
                                                 DateTime start, 
                                                 DateTime end,
                                                 GetPQDataCallback complianceCallback)
            : base(serverKey, component, network, feeder, start, end)
        {
            ComplianceCallback = complianceCallback;
            RequestedNumberOfPoints = 300; 
        }

        public CancellationToken Token { get; set; }

        public GetPQDataCallback ComplianceCallback { get; set; }

        public GetPQParametersDataCallback ComplianceDataCallback { get; set; }

        public int RequestedNumberOfPoints { get; set; }

        public int MaxNumberOfEvents { get; set; }

        public bool TimeRangeIsLongerThanEvaluationWindow { get; set; }
    }
}
