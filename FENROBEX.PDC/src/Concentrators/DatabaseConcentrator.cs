/*
 * Collects frames from the GSF concentrator, groups selected measurements into batches of
 * FramesPerSecond frames, and sends each batch as a serialized record through RequestHandler.
 * PublishFrame is called by the base class for each frame. It builds the key-to-parameter mapping
 * from the first frame's keys, then queues the frame in a dataflow buffer. ProcessFrames is
 * started by Start and drains that buffer on a background task, adding one value per mapped
 * parameter and one timestamp per frame until a batch is full. Reset must run before Start,
 * because it creates the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using GSF.TimeSeries;
using GSF.Units.EE;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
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

namespace FENROBEX.PDC.Concentrators
{
    public class DatabaseConcentrator : ConcentratorBase, IConcentrator
    {
        #region [ Members ]

        // Constants
        private const Int32 StationNameIndex = 0;
        /// <summary>
        /// Positions in the dot-separated key.Source tag. Slot 2 holds the label for analog and
        /// digital keys but the voltage/current type for phasor keys, so LabelIndex and
        /// PhasorTypeIndex share a value.
        /// </summary>
        private const Int32 ParamTypeIndex = 1;
        private const Int32 LabelIndex = 2;
        private const Int32 PhasorLabelIndex = 3;
        private const Int32 PhasorValueTypeIndex = 4;
        private const Int32 PhasorTypeIndex = 2;

        // Variables
        private static readonly SyncInterval _sync = new SyncInterval(IntervalSynchronized.IS1SEC);

        /// <summary>
        /// Maps an incoming measurement key to the parameter it feeds. BuildMeasurementContainers
        /// fills it, and ProcessFrames walks it for each frame.
        /// </summary>
        private readonly Dictionary<MeasurementKey, MeasurementParameterBase> _measurementParameterMapping;
        /// <summary>
        /// Holds the values gathered for each parameter in the current batch. A parameter already
        /// present here is not added again for a second key.
        /// </summary>
        private readonly Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> _paramAndValuesMapping;
        /// <summary>
        /// Timestamps of the current batch's frames in arrival order. Their count decides when
        /// ProcessFrames flushes.
        /// </summary>
        private readonly List<PQZDateTime> _timestamps;
        /// <summary>
        /// Guards the mapping flag between PublishFrame and UpdateParameters, and the mappings
        /// between PublishFrame and ProcessFrames; count 1 makes it a mutex that any thread may
        /// release.
        /// </summary>
        private readonly Semaphore _publishSem;

        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Carries frames from PublishFrame to ProcessFrames. Reset replaces it; Stop and Reset
        /// complete it, which ends the processing loop once it is drained.
        /// </summary>
        private BufferBlock<IFrame> _frameBuffer;
        private Boolean _isCreatedMapping;
        private Boolean _isProcessing;
        #endregion
        
        #region [ Properties ]
        
        public Guid ComponentId { get; set; }
        public Guid ConnectionId { get; set; }
        /// <summary>
        /// These mappings are consulted only once the Lazy value has been created, as
        /// MeasurementProcessor.SetCustomMappings does.
        /// </summary>
        public Lazy<HashSet<CustomParameterMapping>> CustomMappings { get; set; }
        /// <summary>
        /// The group codes in this set decide which keys get mapped. While its Lazy value is
        /// uncreated, no key is mapped.
        /// </summary>
        public Lazy<HashSet<MeasurementParameterBase>> InstantDataParameters { get; set; }
        /// <summary>
        /// Forwards to the base class FramesPerSecond, which also serves as the batch size in
        /// ProcessFrames.
        /// </summary>
        Int32 IConcentrator.FramesPerSecond
        {
            get
            {
                return FramesPerSecond;
            }
            set
            {
                FramesPerSecond = value;
            }
        }

        /// <summary>
        /// Receives each serialized batch on a thread-pool task. Its returned bytes are ignored.
        /// </summary>
        public Func<byte[], byte[]> RequestHandler { get; set; }
        public ILogger Logger { get; set; }
        #endregion
        
        #region [ Constructors ]
        
        public DatabaseConcentrator()
        {
            CustomMappings = new Lazy<HashSet<CustomParameterMapping>>();
            InstantDataParameters = new Lazy<HashSet<MeasurementParameterBase>>();
            
            _measurementParameterMapping = new Dictionary<MeasurementKey, MeasurementParameterBase>();
            _paramAndValuesMapping = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>();
            _timestamps = new List<PQZDateTime>();
            _isCreatedMapping = false;
            _publishSem = new Semaphore(1,1);

            // Base concentrator tuning in seconds: LagTime sets how long a frame waits for late
            // data, and LeadTime sets how far ahead of local time a timestamp may be.
            LagTime = 0.2D;
            LeadTime = 2.0D;
            IgnoreBadTimestamps = true;
            AllowPreemptivePublishing = true;
            RoundToNearestTimestamp = true;
            DownsamplingMethod = DownsamplingMethod.LastReceived;
        }
        #endregion
        
        #region [ Methods ]

        /// <summary>
        /// Runs ProcessFrames on the thread pool without awaiting it. If no buffer exists yet, the
        /// loop's first access throws, and the error is logged by the loop's catch.
        /// </summary>
        public override void Start()
        {
            base.Start();

            Task.Run(async () =>
            {
                await ProcessFrames();
            });
        }

        /// <summary>
        /// Completing the buffer lets ProcessFrames finish the queued frames and leave its loop.
        /// Clearing the flag makes the next published frame map its keys again, but existing
        /// entries are kept and only new ones are added.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            _tokenSource?.Cancel();
            _frameBuffer?.Complete();
            _isCreatedMapping = false;
            _isProcessing = false;
        }

        /// <summary>
        /// Drops the mappings, pending values and timestamps, and replaces the completed buffer
        /// with a fresh ordered one, which a following Start reads from.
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
            _frameBuffer = new BufferBlock<IFrame>(new DataflowBlockOptions
            {
                EnsureOrdered = true
            });
        }

        /// <summary>
        /// Makes the next frame rebuild the mappings, for example after InstantDataParameters is
        /// replaced. The flag is cleared under the semaphore, so it can't interleave with
        /// PublishFrame's check-and-build.
        /// </summary>
        public void UpdateParameters()
        {
            var restart = _isProcessing;
            if (restart)
            {
                Stop();
            }

            try
            {
                _publishSem.WaitOne();
                _isCreatedMapping = false;
            }
            finally
            {
                _publishSem.Release();
            }

            if (restart)
            {
                Start();
            }
        }

        /// <summary>
        /// Mapping happens here because the measurement keys are first known from a frame. The
        /// semaphore stops the build from overlapping ProcessFrames' reads. Queuing the frame
        /// afterwards moves the batching work off the publishing thread.
        /// </summary>
        protected override async void PublishFrame(IFrame frame, Int32 index)
        {
            try
            {
                _publishSem.WaitOne();
                if(! _isCreatedMapping)
                {
                    BuildMeasurementContainers(frame.Measurements.Keys);
                    _isCreatedMapping = true;
                }
            }
            finally
            {
                _publishSem.Release();
            }

            await _frameBuffer.SendAsync(frame);
        }

        /// <summary>
        /// Reads frames in order until the buffer is completed and empty. An exception ends the
        /// loop for good, and only its message is logged.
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
                        // Each mapped key found in the frame adds one Single value to its
                        // parameter. A key absent from the frame adds nothing, which leaves that
                        // parameter short for this batch.
                        for (int i = 0; i < _measurementParameterMapping.Count; i++)
                        {
                            var mp = _measurementParameterMapping.ElementAt(i);
                            if (frame.Measurements.TryGetValue(mp.Key, out var value))
                            {
                                var p = mp.Value;
                                _paramAndValuesMapping[p]
                                    .MeasurementValues.Add(
                                        new BaseDataValue<Single>((Single)value.Value, FENROBEXType.REAL4, DataValueStatus.Good)
                                    );
                            }
                        }

                        // Example: with FramesPerSecond at 30, the 30th frame triggers a flush of
                        // 30 timestamps. At zero or below, the count never matches after an Add,
                        // so nothing is flushed.
                        _timestamps.Add(frame.Timestamp.ToPQZDateTime());
                        if (_timestamps.Count == FramesPerSecond)
                        {
                            var container = new MeasurementParameterAndValuesContainer(_paramAndValuesMapping);
                            FlashData(_timestamps, container);
                            // Values and timestamps are cleared even when FlashData skipped the
                            // batch, so the next batch starts empty.
                            foreach (var p in _paramAndValuesMapping)
                                p.Value.MeasurementValues.Clear();
                            _timestamps.Clear();
                        }
                    }
                    finally
                    {
                        _publishSem.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"DB Concentration failed with following exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Sends a batch only when every parameter has exactly one value per timestamp; otherwise
        /// it returns silently. The record runs from the earliest to the latest timestamp. The
        /// message bytes are written before returning, which lets the caller clear the value lists
        /// straight after.
        /// </summary>
        private void FlashData(List<PQZDateTime> timestamps, MeasurementParameterAndValuesContainer container)
        {
            if (container.GetAllMeasurementsParameterAndValues().Any(m => m.MeasurementValues.Count != timestamps.Count))
                return;

            var startTimestamp = timestamps.Min();
            var endTimestamp = timestamps.Max();
            var baseRecord = new SetBaseDataRecord(ComponentId, startTimestamp, endTimestamp, timestamps, container);
            var request = new FENROBEXRequest();
            request.AddRecord(baseRecord);
            var binRequest = PQZBinaryWriter.WriteMessage(request);
            Task.Run(() => RequestHandler?.Invoke(binRequest));
        }

        /// <summary>
        /// Maps a key only when the second segment of its Source parses as a ParamTypeEnum name and
        /// the resulting parameter's GroupCode matches one in InstantDataParameters.
        /// </summary>
        private void BuildMeasurementContainers(IEnumerable<MeasurementKey> measurementKeys)
        {
            MeasurementParameterBase param = null;
            UnitBase units = null;
            foreach (var key in measurementKeys)
            {
                ParamTypeEnum paramType;
                var separatedTag = key.Source.Split('.');
                if (Enum.TryParse(separatedTag[ParamTypeIndex], out paramType))
                {
                    switch (paramType)
                    {
                        // Example: the Source "ST1.Phasor.Voltage.VA.Magnitude" gives volts,
                        // RootMeanSquare averaging and the name "ST1.VA.Magnitude". If the fifth
                        // segment is not a PhasorValueType name, Enum.Parse throws.
                        case ParamTypeEnum.Phasor:
                            units = separatedTag[PhasorTypeIndex].Equals(PhasorType.Voltage.ToString())
                                ? new StandartUnits(UnitsEnum.STD_VOLT)
                                : separatedTag[PhasorTypeIndex].Equals(PhasorType.Current.ToString())
                                    ? new StandartUnits(UnitsEnum.Ampere)
                                    : null;
                            var phasorType = (PhasorValueType)Enum.Parse(typeof(PhasorValueType), separatedTag[PhasorValueTypeIndex]);
                            var calcType = AvgCalculationType.Mean;
                            switch (phasorType)
                            {
                                case PhasorValueType.Magnitude:
                                    calcType = AvgCalculationType.RootMeanSquare;
                                    break;
                                case PhasorValueType.Real:
                                case PhasorValueType.Imaginary:
                                    calcType = AvgCalculationType.Mean;
                                    break;
                                case PhasorValueType.Angle:
                                    calcType = AvgCalculationType.AngleDegree;
                                    break;
                            }
                            param = GetMeasurementParameter(
                                $"{separatedTag[StationNameIndex]}{'.'}{separatedTag[3]}{'.'}{phasorType}",
                                calcType,
                                units: units
                            );
                            break;
                        // Analog and digital keys are named station.label and pass no units, so
                        // GetMeasurementParameter's fallback unit applies.
                        case ParamTypeEnum.Analog:
                        case ParamTypeEnum.Digital:
                            param = GetMeasurementParameter($"{separatedTag[StationNameIndex]}{'.'}{separatedTag[LabelIndex]}", AvgCalculationType.Mean);
                            break;
                        // Frequency and ROCOF keep the whole Source as the name, with hertz or
                        // hertz-per-second units and AvgCalculationType.Unkwown.
                        case ParamTypeEnum.Frequency:
                            units = new StandartUnits(UnitsEnum.STD_HERTZ);
                            param = GetMeasurementParameter(key.Source, AvgCalculationType.Unkwown, units: units);
                            break;
                        case ParamTypeEnum.ROCOF:
                            units = new StandartUnits(UnitsEnum.HertzPerSecond);
                            param = GetMeasurementParameter(key.Source, AvgCalculationType.Unkwown, units: units);
                            break;
                    }

                    // A key that is already mapped, or a parameter already added from another key,
                    // is skipped, so each parameter has one source key.
                    if (param != null && InstantDataParameters.IsValueCreated)
                    {
                        if (InstantDataParameters.Value.Any(p => p.GroupCode.Equals(param.GroupCode))
                            && !_measurementParameterMapping.ContainsKey(key)
                            && !_paramAndValuesMapping.ContainsKey(param))
                        {
                            _measurementParameterMapping.Add(key, param);
                            _paramAndValuesMapping.Add(param,
                                new MeasurementParameterAndValues(param, PQZStatus.OK)
                                {
                                    MeasurementValues = new List<BaseValue>()
                                });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A custom mapping wins when its cleaned station name and custom name, joined by a dot,
        /// equal the name. The factory then builds a standard parameter, and the given averaging
        /// type and units go unused. Otherwise a custom parameter is built on the shared one-second
        /// interval, defaulting to hertz-per-second units.
        /// </summary>
        private MeasurementParameterBase GetMeasurementParameter(string name,
            AvgCalculationType avgCalculationType,
            FENROBEXType paramType = FENROBEXType.REAL4,
            UnitBase units = null,
            string details = "")
        {
            var mapping = CustomMappings.IsValueCreated
                ? CustomMappings.Value.FirstOrDefault(m => $"{PmuHelpers.CleanName(m.StationName)}{'.'}{m.CustomName}".Equals(name))
                : null;
            if (mapping != null)
                return
                    MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(mapping.StandardName, paramType);

            if (units == null)
                units = new StandartUnits(UnitsEnum.HertzPerSecond);

            return new CustomMeasurementParameter(name,
                paramType,
                _sync,
                CalculationBase.OriginalMeasurementValues,
                QuantityEnum.NotDefined,
                avgCalculationType,
                details: new MeasurmentsParameterDetails(units, details));
        }
        #endregion
    }
}
