/*
 * Routes control calls to a fixed set of concentrators chosen by type. The start methods find the
 * first concentrator of the requested class, give it the handler and frame rate, then reset and
 * start it; they return Failed when none matches. The other setters apply a value to every
 * concentrator or to the first one of a given type. Mappings and parameters go into fresh Lazy
 * sets whose values get created, which is what the concentrators check before using them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.PDC.Contracts;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Models;
using GSF.TimeSeries;

namespace FENROBEX.PDC.Concentrators
{
    public class MeasurementProcessor
    {
        #region [ Members ]

        private readonly HashSet<IConcentrator> _concentrators;

        #endregion

        #region [ Constructors ]

        public MeasurementProcessor(IEnumerable<IConcentrator> concentrators)
        {
            _concentrators = new HashSet<IConcentrator>(concentrators);
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Reset must come before Start, because it creates the frame buffer that Start's loop
        /// reads. FramesPerSecond becomes the batch size.
        /// </summary>
        public PQZStatus StartDatabaseConcentrator(Func<byte[], byte[]> requestHandler, int framesPerSecond)
        {
            if (!(_concentrators.FirstOrDefault(c => c is DatabaseConcentrator) is DatabaseConcentrator concentrator))
                return PQZStatus.Failed;

            concentrator.RequestHandler = requestHandler;
            concentrator.FramesPerSecond = framesPerSecond;
            concentrator.Reset();
            concentrator.Start();
            return PQZStatus.OK;
        }

        /// <summary>
        /// Same sequence for the first RealTimeConcentrator found.
        /// </summary>
        public PQZStatus StartRealtimeConcentrator(Func<byte[], byte[]> requestHandler, int framesPerSecond)
        {
            if (!(_concentrators.FirstOrDefault(c => c is RealTimeConcentrator) is RealTimeConcentrator concentrator))
                return PQZStatus.Failed;

            concentrator.RequestHandler = requestHandler;
            concentrator.FramesPerSecond = framesPerSecond;
            concentrator.Reset();
            concentrator.Start();

            return PQZStatus.OK;
        }

        public PQZStatus SetRealTimeSyncInterval(SyncInterval syncInterval)
        {
            if (!(_concentrators.FirstOrDefault(c => c is RealTimeConcentrator) is RealTimeConcentrator concentrator))
                return PQZStatus.Failed;

            concentrator.SyncInterval = syncInterval;
            return PQZStatus.OK;
        }

        /// <summary>
        /// Only Stop is called here. No Reset follows, so a later start method is what resets the
        /// concentrator.
        /// </summary>
        public PQZStatus StopConcentrator<T>() where T : IConcentrator
        {
            var concentrator = _concentrators.FirstOrDefault(c => c is T);
            if (concentrator == null)
                return PQZStatus.Failed;

            concentrator.Stop();
            return PQZStatus.OK;
        }

        public void SetComponentId(Guid id)
        {
            foreach (IConcentrator concentrator in _concentrators)
            {
                concentrator.ComponentId = id;
            }
        }

        public void SetConnectionId(Guid id)
        {
            foreach (IConcentrator concentrator in _concentrators)
            {
                concentrator.ConnectionId = id;
            }
        }

        /// <summary>
        /// Each concentrator gets its own new set, and touching Value creates it, so IsValueCreated
        /// is true even when the given mappings are empty.
        /// </summary>
        public void SetCustomMappings(HashSet<CustomParameterMapping> parameterMappings)
        {
            foreach (IConcentrator concentrator in _concentrators)
            {
                concentrator.CustomMappings = new Lazy<HashSet<CustomParameterMapping>>();
                concentrator.CustomMappings.Value.AddRange(parameterMappings);
            }
        }

        /// <summary>
        /// Unlike the other setters, this targets only the first concentrator of type T. It then
        /// calls UpdateParameters so the mappings are rebuilt from the next frame.
        /// </summary>
        public void SetParametersToProcess<T>(IEnumerable<MeasurementParameterBase> parameters)
        {
            var concentrator = _concentrators.FirstOrDefault(c => c is T);
            if (concentrator == null)
                return;

            concentrator.InstantDataParameters = new Lazy<HashSet<MeasurementParameterBase>>();
            foreach (var parameterBase in parameters)
                concentrator.InstantDataParameters.Value.AddRange(parameters);

            concentrator.UpdateParameters();
        }

        /// <summary>
        /// Sort incoming measurements to add stable multiplexer queue
        /// </summary>
        /// <param name="measurements">Incoming measurements which is ordered</param>
        public void SortMeasurements(IEnumerable<IMeasurement> measurements)
        {
            foreach (var concentrator in _concentrators)
            {
                concentrator.SortMeasurements(measurements);
            }
        }
        #endregion
    }
}
