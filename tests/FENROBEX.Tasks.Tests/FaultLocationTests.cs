using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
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
    /// The fault location algorithms (049) the Fault Location task (118, CreateFaultEngine) runs on a fault's phasors:
    /// a fault at 40% of a line (Z1 = 0.5 + 5j, Z0 = 1.5 + 15j ohm) through a 2 ohm fault resistance while load flowed,
    /// the voltage at the measuring end being d·Z1·I + Rf·If. The distance is a share of the line. The task itself
    /// (ReportFaultLocation) through the pipeline: a configuration without a method is reported as the code does.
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

        [Fact]
        public void FaultLocationTaskWithoutAMethodWritesTheErrorReport()
        {
            var host = new TaskHost();
            var configuration = new ConfigurationParameterAndValueContainer();
            PQZDateTime start = new PQZDateTime(2024, 3, 1, 10, 0, 0);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)TaskTriggerType.Immediate);
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, FENROBEXTriggerUtility.GetXMLString(
                new FENROBEXImmediateTrigger(true, start.TicksTelroLor, start.TicksTelroLor, start.AddMinutes(1).TicksTelroLor)));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, Path.Combine(Path.GetTempPath(), "faults-" + Guid.NewGuid().ToString("N")));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, "en-US");
            ITask task = host.Create("ReportFaultLocation");

            ITaskState state = host.Run(task, configuration);

            Assert.Equal(new object[] { TaskStateCode.Error, "Input parsing:The method is not selected" }, new object[] { state.StateCode, state.Description });
            Assert.StartsWith("%PDF", File.ReadAllText(task.GetOutput().Single().FullPath));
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
