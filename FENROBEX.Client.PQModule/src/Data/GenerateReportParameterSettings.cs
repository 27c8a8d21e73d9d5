/*
 * Carries the settings for generating a compliance report: the compliance code, task identifiers,
 * a progress callback and streams keyed by long. The callback receives a report state, a status
 * and a number. Each instance builds its own CancellationTokenSource and an empty stream
 * dictionary in the constructor, so one report request can be cancelled without affecting others.
 * The callback is null until assigned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;


namespace FENROBEX.Client.PQModule.Data
{
    public class GenerateReportParameterSettings : BaseParameterObject
    {
        public GenerateReportParameterSettings(ServerCompositeKey serverKey, Guid component, uint network, uint feeder, DateTime start, DateTime end,
                                               string complianceType, bool timeRangeIsLongerThanEvaluationWindow)
            : base(serverKey, component, network, feeder, start, end)
        {
            ComplianceCode = complianceType;
            CancellationTokenSource = new CancellationTokenSource();
            Streams = new Dictionary<long, Stream>();
            TimeRangeIsLongerThanEvaluationWindow = timeRangeIsLongerThanEvaluationWindow;
        }

        public string ComplianceCode { get; set; }

        public Action<ReportGenerateState, PQZStatus, double> Callback { get; set; }

        public Dictionary<long, Stream> Streams { get; set; }

        /// <summary>
        /// The private setter keeps the constructor's source for the object's whole life, so tokens
        /// taken from it stay tied to this request.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }

        public string TaskCode { get; set; }

        public string TaskVersion { get; set; }

        public bool TimeRangeIsLongerThanEvaluationWindow { get; set; }
    }
}
