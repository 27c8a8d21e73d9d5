using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Utils;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>
    /// The steps by which the math processor's data objects are prepared for a request. They are reached
    /// publicly only through BuildMathProcessorDataObjects on a component with its stored data, so they are
    /// called here by name.
    /// </summary>
    public class DataObjectBuilderUtilsTests
    {
        private static object Call(string method, params object[] args)
        {
            return typeof(DataObjectBuilderUtils).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void AVoltageChannelIsPairedOnlyWithTheCurrentChannelsItOverlaps()
        {
            Guid comp = Guid.NewGuid();
            var voltage = new List<ChannelsWithStartEndTime> { new ChannelsWithStartEndTime(1, comp, 50, 100) };
            var current = new List<ChannelsWithStartEndTime>
            {
                new ChannelsWithStartEndTime(2, comp, 0, 40), new ChannelsWithStartEndTime(3, comp, 40, 60),
                new ChannelsWithStartEndTime(4, comp, 60, 120), new ChannelsWithStartEndTime(5, comp, 130, 200)
            };

            var slices = (List<ChannelsWithStartEndTime>)Call("GetChannelsWithOverlapTimes", voltage, current);

            ChannelsWithStartEndTime slice = Assert.Single(slices);
            Assert.Equal(50, slice.StartTime);
            Assert.Equal(100, slice.EndTime);
            Assert.Equal(new uint[] { 1, 4 }, slice.ChannelsToParameters.Keys.Select(k => k.Item1).OrderBy(c => c));
        }

        [Fact]
        public void AParameterLeftOutOfTheNotToCalculateMapIsStillCalculated()
        {
            var sync = new SyncInterval(IntervalSynchronized.IS10MIN);
            var frequency = new ChannelMeasurementParameter(1, Group.FREQ, sync, CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);
            var event3s = new ChannelMeasurementParameter(2, Group.RMSV, sync, CalculationBase.Seconds3, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);
            var dataObject = new MathProcessorDataObject(null, null, null, null, new Dictionary<uint, TopologyEnum>(), null,
                new Dictionary<uint, Tuple<uint, Guid>>(), new Dictionary<uint, Tuple<uint, Guid>>());

            Call("InitRequestedParametersToCalc", new List<StandardMeasurementParameter> { frequency }, dataObject, true,
                new Dictionary<StandardMeasurementParameter, bool> { { event3s, true } });

            StandardMeasurementParameter requested = Assert.Single(dataObject.RequestedCalculations);
            Assert.Equal(Group.FREQ, requested.Group);
            Assert.False(dataObject.InitCollectionsBeforeCalculations[requested]);
        }

        [Fact]
        public void ParametersOnThe400HzBasesAreKeptAtA400HzNominalFrequency()
        {
            var current = new NetworkFeederMeasurementParameter(1, 1, 1, PhaseMeasurementEnum.UI1, Group.RMSA, new SyncInterval(IntervalSynchronized.IS10MIN),
                CalculationBase.Rms10_400Hz, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);
            object[] args = { 0L, 1000L, new List<StandardMeasurementParameter> { current }, null, new Dictionary<uint, TopologyEnum>(),
                new Dictionary<uint, uint>(), null, 400.0, 1u, null, null, null, null };

            Call("InitParametersCollections", args);

            Assert.Same(current, Assert.Single((List<StandardMeasurementParameter>)args[12]));
            Assert.False((bool)args[9]);
        }
    }
}
