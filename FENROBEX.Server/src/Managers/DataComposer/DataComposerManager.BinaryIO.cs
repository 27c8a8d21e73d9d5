using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Utils;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager
    {
        /// <summary>
        /// Written for the build: BuildDataRecordAsync calls it and no file held it.
        /// Reads the requested I/O channel parameters from the recordings: the data objects are
        /// built with their I/O channels, and each data object is reduced onto a one-minute grid
        /// the way the historical I/O summaries are (FENROBEXHistoryCalcManager.CalculateSummariesIO).
        /// The grid is handed back as the I/O timeline; it is empty when no I/O value was read.
        /// </summary>
        private void HandleBinaryIOParameters(BinaryParameterComposer binaryComposer, long startTime, long endTime, long timeShift, Guid componentID,
            IEnumerable<MeasurementParameterBase> ioParameters, ref MeasurementParameterAndValuesContainer parametersContainer,
            ref RequestProgress.RequestDataProgress dataProgress, out List<long> ioFinalTimeList)
        {
            ioFinalTimeList = new List<long>();
            FENROBEXPhysicalComponent physicalComp = SolsaVelsManager.Instance.GetPhysicalComponent(componentID);
            if (physicalComp == null)
            {
                return;
            }

            // Channel to parameters, one collection per I/O kind, as the summary reduction takes them.
            var digitalInputs = new Dictionary<uint, List<StandardMeasurementParameter>>();
            var digitalOutputs = new Dictionary<uint, List<StandardMeasurementParameter>>();
            var analogInputs = new Dictionary<uint, List<StandardMeasurementParameter>>();
            var analogOutputs = new Dictionary<uint, List<StandardMeasurementParameter>>();
            var relays = new Dictionary<uint, List<StandardMeasurementParameter>>();
            var counters = new Dictionary<uint, List<StandardMeasurementParameter>>();
            List<StandardMeasurementParameter> channelParameters = new List<StandardMeasurementParameter>();
            foreach (ChannelMeasurementParameter channelParameter in ioParameters.OfType<ChannelMeasurementParameter>())
            {
                Dictionary<uint, List<StandardMeasurementParameter>> kind;
                switch (channelParameter.Group)
                {
                    case Group.DIGITAL_INPUT: kind = digitalInputs; break;
                    case Group.DIGITAL_OUTPUT: kind = digitalOutputs; break;
                    case Group.ANALOG_INPUT: kind = analogInputs; break;
                    case Group.ANALOG_OUTPUT: kind = analogOutputs; break;
                    case Group.RELAY_OUTPUT: kind = relays; break;
                    default: kind = counters; break; // COUNTER_INPUT
                }
                if (!kind.TryGetValue(channelParameter.ChannelNumber, out List<StandardMeasurementParameter> parameters))
                {
                    parameters = new List<StandardMeasurementParameter>();
                    kind.Add(channelParameter.ChannelNumber, parameters);
                }
                parameters.Add(channelParameter);
                channelParameters.Add(channelParameter);
            }
            if (channelParameters.Count == 0)
            {
                return;
            }

            PQZTimeSpan minuteTimeSpan = new PQZTimeSpan(PQZTimeSpan.PQZTicksPerMinute);
            List<long> gridStartTimeList = SynchronizeUtils.BuildFinalTimeList(startTime, endTime, minuteTimeSpan, new SyncInterval(minuteTimeSpan.TotalSeconds),
                0, false, out List<long> gridEndTimeList, out long lastEndTime, null);

            List<MathProcessorDataObject> dataObjectList = DataObjectBuilderUtils.BuildMathProcessorDataObjects(startTime, endTime, channelParameters, physicalComp,
                -1, false, true, false, new Dictionary<StandardMeasurementParameter, bool>(), false, false, false, false);

            Dictionary<StandardMeasurementParameter, List<SyncValue>> ioSyncData = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();
            for (int i = 0; i < dataObjectList.Count; i++)
            {
                FENROBEXHistoryCalcManager.Instance.CalculateSummariesIO(physicalComp, ref ioSyncData, gridStartTimeList, gridEndTimeList,
                    digitalInputs, digitalOutputs, analogInputs, analogOutputs, relays, counters, dataObjectList, i, dataObjectList[i], true);
            }

            foreach (KeyValuePair<StandardMeasurementParameter, List<SyncValue>> parameterAndValues in ioSyncData)
            {
                SyncAction action = SynchronizeUtils.InitSyncActionParameter(parameterAndValues.Key, true, true);
                parametersContainer.Add(parameterAndValues.Key,
                    binaryComposer.ConvertDataToListOfBaseValues(parameterAndValues.Key.Group, parameterAndValues.Value, action, parameterAndValues.Key, false));
            }
            if (ioSyncData.Count > 0)
            {
                ioFinalTimeList = gridStartTimeList;
            }
        }
    }
}
