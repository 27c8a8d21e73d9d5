/*
 * Collects frames published by the GSF concentrator base, maps their measurement keys to named
 * measurement parameters, gathers one second of values, and sends each batch on as a serialized
 * binary record. PublishFrame runs on the publishing side: it builds the key-to-parameter mapping
 * once, under a semaphore, and queues each frame into a dataflow buffer. ProcessFrames, started by
 * Start, drains that buffer, adds one value per mapped parameter and one timestamp per frame, and
 * after FramesPerSecond frames hands the batch to FlashData. FlashData wraps the batch in a record
 * and passes the bytes to RequestHandler. Reset must run before Start and before any publish,
 * because only Reset creates the buffer and the cancellation source.
 */
using GSF.Units.EE;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PDC.Contracts;
using FENROBEX.PDC.Enums;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Models;
using FENROBEX.PDC.Utilities;
using FENROBEX.PQZBinary;
using TelroLor;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using GSF.TimeSeries;
using GSF.Units;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.PDC.Concentrators
{


    public class RealTimeConcentrator : ConcentratorBase, IConcentrator
    {

        /// <summary>
        /// Stamped into every record that FlashData sends.
        /// </summary>
        public Guid ComponentId { get; set; }
        public Guid ConnectionId { get; set; }
        /// <summary>
        /// Custom mappings are consulted only once something has read Value; until then every
        /// parameter is built as a custom one.
        /// </summary>
        public Lazy<HashSet<CustomParameterMapping>> CustomMappings { get; set; }
        /// <summary>
        /// A key is mapped only if its parameter's group code matches one of these, and nothing at
        /// all is mapped while the lazy value hasn't been created.
        /// </summary>
        public Lazy<HashSet<MeasurementParameterBase>> InstantDataParameters { get; set; }

        /// <summary>
        /// Interval assigned to every parameter built here.
        /// </summary>
        public SyncInterval SyncInterval { get; set; }

        private static readonly SyncInterval _sync = new SyncInterval(IntervalSynchronized.IS1SEC);

        private const int StationNameIndex = 0;
        private const int ParamTypeIndex = 1;
        private const int LabelIndex = 2;
        private const int PhasorLabelIndex = 3;
        private const int PhasorValueTypeIndex = 4;
        private const int PhasorTypeIndex = 2;

        /// <summary>
        /// Frame key to parameter; filled when the mapping is built and walked for every frame.
        /// </summary>
        private readonly Dictionary<MeasurementKey, MeasurementParameterBase> _measurementParameterMapping;
        /// <summary>
        /// Per-parameter value list; it grows by one for each frame that carries the key and is
        /// cleared after each flush.
        /// </summary>
        private readonly Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> _paramAndValuesMapping;
        /// <summary>
        /// Timestamps of the frames taken in since the last flush; its count decides when a batch
        /// is full.
        /// </summary>
        private readonly List<PQZDateTime> _timestamps;

        public RealTimeConcentrator()
        {
            CustomMappings = new Lazy<HashSet<CustomParameterMapping>>();
            InstantDataParameters = new Lazy<HashSet<MeasurementParameterBase>>();

            _measurementParameterMapping = new Dictionary<MeasurementKey, MeasurementParameterBase>();
            _paramAndValuesMapping = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>();
            _timestamps = new List<PQZDateTime>();

            _isCreatedMapping = false;

            // Binary semaphore guarding _isCreatedMapping so that only one publish builds the
            // mapping, and a parameter update can't clear it mid-build; ProcessFrames holds it
            // while it reads the mapping.
            _publishSem = new Semaphore(initialCount: 1, maximumCount: 1);

            // Base concentrator settings: 0.2 s of allowed lateness, 2 s of allowed lead for
            // future timestamps, frames with bad timestamps ignored, early publishing once a frame
            // is complete, timestamps rounded to the nearest slot, and the last received value
            // kept when downsampling.
            LagTime = 0.2;
            LeadTime = 2;
            IgnoreBadTimestamps = true;
            AllowPreemptivePublishing = true;
            RoundToNearestTimestamp = true;
            DownsamplingMethod = DownsamplingMethod.LastReceived;
        }

        /// <summary>
        /// Receives each serialized batch on a pool task; if it is null, the batch is built but not
        /// sent anywhere.
        /// </summary>
        public Func<byte[], byte[]> RequestHandler { get; set; }
        public ILogger Logger { get; set; }

        public override void Start()
        {
            base.Start();
            // The consumer loop runs on the thread pool and uses the token and buffer that Reset
            // created.
            Task.Run(async () => await ProcessFrames(), _tokenSource.Token);
        }

        public override void Stop()
        {
            base.Stop();
            _tokenSource?.Cancel();
            // Completing the buffer lets ProcessFrames drain the frames already queued and then
            // leave its loop.
            _frameBuffer?.Complete();

            // With the flag cleared, the next publish rebuilds the mapping.
            _isCreatedMapping = false;
            _isProcessing = false;
        }

        /// <summary>
        /// Cancels the old loop, drops the mappings and pending timestamps, and replaces the
        /// buffer, because a completed BufferBlock accepts no new frames.
        /// </summary>
        public void Reset()
        {
            _isCreatedMapping = false;
            _isProcessing = false;

            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();

            _measurementParameterMapping.Clear();
            _paramAndValuesMapping.Clear();
            _frameBuffer?.Complete();
            _timestamps.Clear();

            // EnsureOrdered keeps frames in the order they were sent, so each timestamp lines up
            // with the values added for the same frame.
            _frameBuffer = new BufferBlock<IFrame>(new DataflowBlockOptions
            {
                EnsureOrdered = true
            });
        }

        public void UpdateParameters()
        {
            // The consumer loop reads the mappings under _publishSem, so it isn't reading them
            // while they are rebuilt; processing is stopped around the change only if _isProcessing is set.
            var isP = _isProcessing;
            if (isP)
            {
                Stop();
            }

            try
            {
                _publishSem.WaitOne();
                // Only the flag is reset; the dictionaries keep their entries, and the rebuild
                // adds only keys and parameters that aren't mapped yet.
                _isCreatedMapping = false;
            }
            finally
            {
                _publishSem.Release();
            }
            if (isP)
            {
                Start();
            }
        }


        private CancellationTokenSource _tokenSource;
        private BufferBlock<IFrame> _frameBuffer;
        private bool _isCreatedMapping;
        private bool _isProcessing;
        private readonly Semaphore _publishSem;


        /// <summary>
        /// Called by the base for each frame it publishes; the first frame after a reset or
        /// parameter update defines the mapping from its own keys.
        /// </summary>
        protected override async void PublishFrame(IFrame frame, int index)
        {
            try
            {
                _publishSem.WaitOne();
                if (!_isCreatedMapping)
                {
                    BuildMeasurementContainers(frame.Measurements.Keys);
                    _isCreatedMapping = true;
                }
            }
            finally
            {
                _publishSem.Release();
            }

            // Queuing hands the frame to ProcessFrames, so the publishing thread does no
            // aggregation.
            await _frameBuffer.SendAsync(frame);

        }

        /// <summary>
        /// Derives a parameter from the dot-separated parts of each key's source. For example,
        /// "ST1.Phasor.Voltage.VA.Magnitude" gives volts, RMS averaging and the name
        /// "ST1.VA.Magnitude".
        /// </summary>
        private void BuildMeasurementContainers(IEnumerable<MeasurementKey> measurementKeys)
        {
            MeasurementParameterBase param = null;
            UnitBase units = null;
            foreach (var key in measurementKeys)
            {
                var values = key.Source.Split(Constants.NAME_SEPARATOR);
                // A source whose second part isn't a known type is skipped; the source needs at
                // least two parts.
                if (!Enum.TryParse(values[1], out ParamTypeEnum paramType))
                {
                    continue;
                }

                switch (paramType)
                {
                    case ParamTypeEnum.Phasor:
                        {
                            // The third part sets the units; a phasor type other than voltage or
                            // current leaves them null.
                            units = values[2].Equals(PhasorType.Voltage.ToString())
                            ? new StandartUnits(UnitsEnum.STD_VOLT)
                            : values[2].Equals(PhasorType.Current.ToString())
                            ? new StandartUnits(UnitsEnum.STD_AMP)
                            : null;
                            // Unlike the type part, the fifth part must name a phasor value type,
                            // or Enum.Parse throws.
                            var phasorValueType = (PhasorValueType)Enum.Parse(typeof(PhasorValueType), values[4]);
                            var avgCalculationType = AvgCalculationType.SimpleNumber;
                            // Magnitudes are averaged as RMS, angles with angular averaging, and
                            // real and imaginary parts as plain numbers.
                            switch (phasorValueType)
                            {
                                case PhasorValueType.Magnitude:
                                    avgCalculationType = AvgCalculationType.RMS;
                                    break;
                                case PhasorValueType.Real:
                                case PhasorValueType.Imaginary:
                                    avgCalculationType = AvgCalculationType.SimpleNumber;
                                    break;
                                case PhasorValueType.Angle:
                                    avgCalculationType = AvgCalculationType.AngularAverange;
                                    break;
                            }

                            param = GetMeasurementParameter($"{values[0]}{Constants.NAME_SEPARATOR}{values[3]}{Constants.NAME_SEPARATOR}{phasorValueType}", avgCalculationType, units: units);
                        }
                        break;
                    case ParamTypeEnum.Analog:
                    case ParamTypeEnum.Digital:
                        // Analog and digital names keep only the station and label parts, so
                        // "ST1.Analog.AN1" becomes "ST1.AN1".
                        param = GetMeasurementParameter($"{values[0]}{Constants.NAME_SEPARATOR}{values[2]}", AvgCalculationType.SimpleNumber);
                        break;
                    case ParamTypeEnum.Frequency:
                        {
                            units = new StandartUnits(UnitsEnum.STD_HERTZ);
                            // Frequency and ROCOF parameters keep the whole source as their name
                            // and use no averaging.
                            param = GetMeasurementParameter(key.Source, AvgCalculationType.None, units: units);
                        }
                        break;
                    case ParamTypeEnum.ROCOF:
                        {
                            units = new StandartUnits(UnitsEnum.HertzPerSecond);
                            param = GetMeasurementParameter(key.Source, AvgCalculationType.None, units: units);
                        }
                        break;
                }

                // A key is kept only if its parameter's group matches an instant-data parameter
                // and neither the key nor the parameter is mapped already.
                if (param != null && InstantDataParameters.IsValueCreated)
                {
                    if (InstantDataParameters.Value.Any(p => p.GroupCode.Equals(param.GroupCode)) && !_measurementParameterMapping.ContainsKey(key) && !_paramAndValuesMapping.ContainsKey(param))
                    {
                        _measurementParameterMapping.Add(key, param);
                        _paramAndValuesMapping.Add(param, new MeasurementParameterAndValues(param) { MeasurementValues = new List<BaseValue>() });
                    }
                }
            }
        }

        /// <summary>
        /// If a custom mapping's cleaned station name and custom name, joined by the separator,
        /// equal name, the factory builds the standard parameter; otherwise a custom parameter with
        /// the given averaging and units is created.
        /// </summary>
        private MeasurementParameterBase GetMeasurementParameter(
            string name,
            AvgCalculationType avgCalculationType,
            FENROBEXType paramType = FENROBEXType.REAL4,
            UnitBase units = null,
            string details = "")
        {
            MeasurementParameterBase param;
            if (CustomMappings.IsValueCreated)
            {
                var mapping = CustomMappings.Value.FirstOrDefault(m => $"{m.StationName.CleanName()}{Constants.NAME_SEPARATOR}{m.CustomName}".Equals(name));
                if (mapping != null)
                {
                    param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(mapping.StandardName, paramType, null, true);
                    param.SyncInterval = SyncInterval;
                    return param;
                }
            }


            // Without units, the details fall back to hertz per second.
            param = new CustomMeasurementParameter(name, paramType, SyncInterval, CalculationBase.OriginalMeasurementValues, QuantityEnum.NotDefined, avgCalculationType, details: new MeasurmentsParameterDetails(units ?? new StandartUnits(UnitsEnum.HertzPerSecond), details));

            return param;
        }

        /// <summary>
        /// Consumer loop: waits for frames, adds one value per mapped key present in the frame, and
        /// flushes once a second's worth of frames is collected.
        /// </summary>
        private async Task ProcessFrames()
        {
            try
            {
                while (!_frameBuffer.Completion.IsCompleted && await _frameBuffer.OutputAvailableAsync())
                {
                    var frame = await _frameBuffer.ReceiveAsync();
                    // The mappings are read under the publish semaphore, so PublishFrame can't
                    // rebuild them while this frame is being taken in.
                    _publishSem.WaitOne();
                    try
                    {
                        for (int i = 0; i < _measurementParameterMapping.Count; i++)
                        {
                            var measurementMapping = _measurementParameterMapping.ElementAt(i);
                            // A mapped key missing from the frame adds no value, which leaves that
                            // parameter one short for the batch; FlashData then drops the whole
                            // batch.
                            if (frame.Measurements.TryGetValue(measurementMapping.Key, out IMeasurement measurement))
                            {
                                var param = measurementMapping.Value;

                                // Each value is stored as a float with good status; the
                                // measurement's own quality is not checked.
                                _paramAndValuesMapping[param].MeasurementValues.Add(new BaseDataValue<float>((float)measurement.Value, FENROBEXType.REAL4, FENROBEX.Data.Common.Values.DataValueStatus.Good));
                            }
                        }

                        _timestamps.Add(frame.Timestamp.ToPQZDateTime());

                        // At 30 frames per second, the 30th frame triggers the flush, and the
                        // value lists and timestamps then start over.
                        if (_timestamps.Count == FramesPerSecond)
                        {
                            var container = new MeasurementParameterAndValuesContainer(_paramAndValuesMapping);

                            // FlashData serializes before it returns, so the clearing below
                            // doesn't change what is sent.
                            FlashData(_timestamps, container);

                            foreach (var measurementParam in _paramAndValuesMapping)
                            {
                                measurementParam.Value.MeasurementValues.Clear();
                            }
                            _timestamps.Clear();
                        }
                    }
                    finally
                    {
                        _publishSem.Release();
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception ends the consumer loop, and only its message is logged.
                Logger?.LogError("Real-time Concentration failed with following exception: " + err.Message);
            }
        }

        /// <summary>
        /// A batch is sent only when every parameter has exactly one value per timestamp; otherwise
        /// it is dropped without a log.
        /// </summary>
        private void FlashData(List<PQZDateTime> timestamps, MeasurementParameterAndValuesContainer container)
        {
            if (container.GetAllMeasurementsParameterAndValues().Any(m => m.MeasurementValues.Count != timestamps.Count))
            {
                return;
            }

            var avR = new MeasurementParameterAndValuesContainer();

            // Each parameter is emitted three times, as instantaneous, RMS and fundamental
            // quantities, all sharing the same values.
            foreach (var measurementParamAndValue in container.GetAllMeasurementsParameterAndValues())
            {
                var instant = measurementParamAndValue.MeasurementParameter.Clone() as MeasurementParameterBase;
                instant.Quantity = QuantityEnum.Instantaneous;
                avR.Add(instant, measurementParamAndValue.MeasurementValues);

                var rms = measurementParamAndValue.MeasurementParameter.Clone() as MeasurementParameterBase;
                rms.Quantity = QuantityEnum.RMS;
                avR.Add(rms, measurementParamAndValue.MeasurementValues);

                var fundamental = measurementParamAndValue.MeasurementParameter.Clone() as MeasurementParameterBase;
                fundamental.Quantity = QuantityEnum.Fundamental;
                avR.Add(fundamental, measurementParamAndValue.MeasurementValues);
            }

            // The record carries the component id and the per-frame timestamps; both range
            // timestamps are set to the minimum value.
            var setData = new SetBaseDataRecord(ComponentId, PQZDateTime.MinValue, PQZDateTime.MinValue, timestamps, avR);

            var request = new FENROBEXRequest();
            request.AddRecord(setData);
            var binRequest = PQZBinaryWriter.WriteMessage(request);

            // The handler runs on a pool task so the consumer loop doesn't wait for it; its
            // returned bytes are not used.
            Task.Run(() => RequestHandler?.Invoke(binRequest));
        }

        /// <summary>
        /// Forwards to the base frame rate, which is also the batch size in ProcessFrames.
        /// </summary>
        int IConcentrator.FramesPerSecond
        {
            get
            {
                return base.FramesPerSecond;
            }
            set
            {
                base.FramesPerSecond = value;
            }
        }
    }
}
