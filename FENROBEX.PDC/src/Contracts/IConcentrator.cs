/*
 * Contract for a concentrator: identity, custom mapping and instant-data sets, logger and frame
 * rate, a start, stop, reset and parameter-update lifecycle, and entry points for sorting incoming
 * measurements.
 */
using GSF.TimeSeries;
using FENROBEX.Data.Measurements;
using FENROBEX.PDC.Models;
using System;
using System.Collections.Generic;

namespace FENROBEX.PDC.Contracts
{
    public interface IConcentrator
    {
        Guid ComponentId { get; set; }
        Guid ConnectionId { get; set; }
        Lazy<HashSet<CustomParameterMapping>> CustomMappings { get; set; }
        Lazy<HashSet<MeasurementParameterBase>> InstantDataParameters { get; set; }
        ILogger Logger { get; set; }
        int FramesPerSecond { get; set; }

        void Start();
        void Stop();
        void Reset();
        void UpdateParameters();
        void SortMeasurements(IEnumerable<IMeasurement> measurements);
        void SortMeasurement(IMeasurement measurement);
    }
}
