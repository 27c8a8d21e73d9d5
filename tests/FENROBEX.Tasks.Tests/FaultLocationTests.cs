using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using TelroLor;
using Xunit;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>
    /// The fault location algorithms (FENROBEX.Tasks.ExportFaultLocationCommon) the Fault Location task
    /// (FENROBEX.Tasks.FaultLocationTasks, CreateFaultEngine) runs on a fault's phasors: a fault at 40% of a line
    /// (Z1 = 0.5 + 5j, Z0 = 1.5 + 15j ohm) through a 2 ohm fault resistance while load flowed, the voltage at the
    /// measuring end being d·Z1·I + Rf·If. The distance is a share of the line. The task itself (ReportFaultLocation)
    /// through the pipeline, on a fault's stored waveforms, and a configuration without a method.
    /// </summary>
    public class FaultLocationTests
    {
        private const double Distance = 0.4, FaultResistance = 2;

        private static FaultDataContainer Fault(FaultType type, int samples = 3)
        {
            var container = new FaultDataContainer();
            container.LineImpedances.First().InitImpedance(1.5, 15, 0.5, 5);
            container.DetectedFaults = new List<FaultEvent> { new FaultEvent { FaultType = type, Single_Event_Stability_Area_End = samples - 1 } };
            container.SourceData.CommonTimeVector = Enumerable.Range(0, samples).Select(i => new PQZDateTime(2024, 3, 1, 10, 0, 0).AddMilliseconds(20 * i)).ToList();
            return container;
        }

        private static void Add(List<Complex> vector, Complex value, int samples = 3)
        {
            vector.AddRange(Enumerable.Repeat(value, samples));
        }

        [Fact]
        public void TakagiLocatesAPhaseToPhaseFaultThroughResistanceWhereTheReactanceMethodIsOff()
        {
            Complex load = Complex.FromPolarCoordinates(100, -0.17), fault = Complex.FromPolarCoordinates(2000, -1.4);
            var distances = new List<double>();
            foreach (bool takagi in new[] { true, false })
            {
                FaultDataContainer container = Fault(FaultType.aTob);
                container.SourceData.IABZpreFault = load;
                Add(container.SourceData.IABVector, fault);
                // The fault current is in phase with the change of current (a homogeneous network).
                Add(container.SourceData.VABVector, Distance * container.LineImpedances.First().Z1 * fault + FaultResistance * 1.5 * (fault - load));
                BaseAlgorithmEngine engine = takagi ? new TakagiOneTerminalEngine(null, container) : (BaseAlgorithmEngine)new SimpleAlgorithmEngine(null, container);
                engine.CalulateDistanceVector();
                distances.Add(container.DetectedFaults.Single().GetDistance());
            }
            Assert.Equal(Distance, distances[0], 6);
            Assert.NotEqual(Distance, distances[1], 2);
        }

        private static ConfigurationParameterAndValueContainer TaskConfiguration(PQZDateTime start, PQZDateTime end)
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, FENROBEXTriggerUtility.GetXMLString(
                new FENROBEXImmediateTrigger(true, start.TicksTelroLor, start.TicksTelroLor, end.TicksTelroLor)));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, Path.Combine(Path.GetTempPath(), "faults-" + Guid.NewGuid().ToString("N")));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, "en-US");
            return configuration;
        }

        private static void Add<T>(ConfigurationParameterAndValueContainer configuration, string code, FENROBEXType type, T value)
        {
            configuration.Add(new CustomConfiguration(code, type), new FENROBEXValue<T>(value, type));
        }

        [Fact]
        public void FaultLocationTaskLocatesAGroundFaultFromTheStoredWaveformsAndWritesTheReport()
        {
            // The feeder's waveforms as the server stores them, 32 samples a cycle: 100 A of load (the line's nominal is
            // 400 A) 30° behind 6350 V, ten cycles of a fault from phase A to ground through no resistance 4 km down a
            // 10 km line, then load again.
            PQZDateTime start = new PQZDateTime(2024, 3, 1, 10, 0, 0), dataStart = start.AddMilliseconds(-200);
            var line = new Impedance();
            line.InitImpedance(1.5, 15, 0.5, 5);
            Complex a = Complex.FromPolarCoordinates(1, 2 * Math.PI / 3);
            Complex[] voltages = { 6350, 6350 * a * a, 6350 * a }, load = voltages.Select(v => v / 6350 * Complex.FromPolarCoordinates(100, -Math.PI / 6)).ToArray();
            Complex[] faultCurrents = { Complex.FromPolarCoordinates(1000, -1.4), load[1], load[2] };
            Complex zero = faultCurrents.Aggregate(Complex.Add) / 3;
            Complex[] faultVoltages = { Distance * line.Z1 * (faultCurrents[0] + 3 * line.K * zero), voltages[1], voltages[2] };
            var host = new TaskHost();
            host.Answer = request =>
            {
                switch (request)
                {
                    case GetBaseConfigurationRecord get:
                        var settings = new ConfigurationParameterAndValueContainer();
                        if (get.Parameters.Single().ToString() == StandardConfigurationEnum.Frequency.ToString())
                            settings.AddParamWithValue(StandardConfigurationEnum.Frequency, 50.0);
                        return new BaseConfigurationRecord(get.ObjectID, get.StartTime, get.EndTime, new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> { { get.StartTime, settings } });
                    case GetBaseDataRecord get:
                        var times = Enumerable.Range(0, 25 * 32).Select(n => dataStart.AddMilliseconds(n * 0.625)).ToList();
                        var waveforms = new MeasurementParameterAndValuesContainer();
                        foreach (NetworkFeederMeasurementParameter parameter in get.Parameters)
                        {
                            int phase = new[] { PhaseMeasurementEnum.UI1, PhaseMeasurementEnum.UI2, PhaseMeasurementEnum.UI3, PhaseMeasurementEnum.UV1N, PhaseMeasurementEnum.UV2N, PhaseMeasurementEnum.UV3N }.ToList().IndexOf(parameter.Phase);
                            waveforms.Add(parameter, times.Select((t, n) =>
                            {
                                bool fault = n / 32 >= 10 && n / 32 < 20;
                                Complex phasor = phase < 3 ? (fault ? faultCurrents : load)[phase] : (fault ? faultVoltages : voltages)[phase - 3];
                                return (BaseValue)new BaseDataValue<float>((float)(Math.Sqrt(2) * phasor * Complex.FromPolarCoordinates(1, 2 * Math.PI * n / 32)).Real, FENROBEXType.REAL4);
                            }).ToList());
                        }
                        return new BaseDataRecord(get.ObjectID, PQZStatus.OK, times.First(), times.Last(), times.First(), times.Last(), times, waveforms);
                    default:
                        return null;
                }
            };
            ConfigurationParameterAndValueContainer configuration = TaskConfiguration(start, start.AddMilliseconds(300));
            Add(configuration, "FAULT_LOCATION_ALGORITHM_CODE_ID", FENROBEXType.UINT1, (byte)AlgorithmType.Simple);
            Add(configuration, "FAULT_LOCATION_S1_COMPONENT_ID", FENROBEXType.STRING, Guid.NewGuid().ToString());
            Add(configuration, "FAULT_LOCATION_S1_COMPONEN_FEEDER_ID", FENROBEXType.UINT4, 1u);
            Add(configuration, "FAULT_LOCATION_LINE_LENGTH_ID", FENROBEXType.REAL8, 10.0);
            Add(configuration, "FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8, 400.0);
            Add(configuration, "FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1, (byte)FaultLocationInputMode.R1_X1_R0_X0);
            Add(configuration, "FAULT_LOCATION_LINE_R1_POSITIVE_SEQUENCE_CODE_ID", FENROBEXType.REAL8, 0.5);
            Add(configuration, "FAULT_LOCATION_LINE_R0_ZERO_SEQUENCE_SEQUENCE_CODE_ID", FENROBEXType.REAL8, 1.5);
            Add(configuration, "FAULT_LOCATION_LINE_X1_POSITIVE_INDUCTANCE_CODE_ID", FENROBEXType.REAL8, 5.0);
            Add(configuration, "FAULT_LOCATION_LINE_X0_ZERO_INDUCTANCE_CODE_ID", FENROBEXType.REAL8, 15.0);
            ITask task = host.Create("ReportFaultLocation");

            ITaskState state = host.Run(task, configuration);

            Assert.True(state.StateCode == TaskStateCode.FinishedSuccessfully, state.Description);
            Assert.Contains("(Estimated distance 4 kM)", File.ReadAllText(task.GetOutput().Single().FullPath));
        }

        [Fact]
        public void FaultLocationTaskWithoutAMethodWritesTheErrorReport()
        {
            var host = new TaskHost();
            PQZDateTime start = new PQZDateTime(2024, 3, 1, 10, 0, 0);
            ConfigurationParameterAndValueContainer configuration = TaskConfiguration(start, start.AddMinutes(1));
            ITask task = host.Create("ReportFaultLocation");

            ITaskState state = host.Run(task, configuration);

            Assert.Equal(new object[] { TaskStateCode.Error, "Input parsing:The method is not selected" }, new object[] { state.StateCode, state.Description });
            Assert.StartsWith("%PDF", File.ReadAllText(task.GetOutput().Single().FullPath));
        }

        [Fact]
        public void AllThreeCurrentsRaisedWithOneDominantIsClassifiedAsItsGroundFault()
        {
            // Currents above the 10 % limit but far below the 1000 % voltage limit; no detector with voltages matches.
            var sample = new FaultTypeCalcSample { DeltaAmplitudeIA = 100, DeltaAmplitudeIB = 20, DeltaAmplitudeIC = 20 };
            var source = new WaveformDataObject { CurrentFaultThresholdPercentage = 10, VoltageFaultThresholdPercentage = 1000 };
            Assert.Equal(FaultType.aTog, sample.GetFaultType(new FaultDataContainer(), source));
        }

        [Fact]
        public void AGroundFaultIsLocatedWithTheZeroSequenceCurrent()
        {
            FaultDataContainer container = Fault(FaultType.aTog);
            Complex phase = Complex.FromPolarCoordinates(1500, -1.3), zero = Complex.FromPolarCoordinates(450, -1.2);
            Add(container.SourceData.IAVector, phase);
            Add(container.SourceData.I0Vector, zero);
            Complex compensated = phase + 3 * container.LineImpedances.First().K * zero;
            Add(container.SourceData.VAVector, Distance * container.LineImpedances.First().Z1 * compensated + FaultResistance * 3 * zero);

            new SimpleAlgorithmEngine(null, container).CalulateDistanceVector();

            Assert.Equal(Distance, container.DetectedFaults.Single().GetDistance(), 6);
        }
    }
}
