/*
 * Holds the in-progress aggregation state for one parameter. This is a current partial point and
 * one from the previous sync time, both sized by the window length of the parameter's calculation
 * base. It also holds channel and network lookup tables and a first-data flag. Clear rebuilds all
 * of this from ParameterName, returning the object to its freshly constructed state.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class PartialAggregation
    {
        public MeasurementParameterBase ParameterName { get; set; }
        public PartialAggregationPoint PartialData { get; set; }
        public PartialAggregationPoint PartialDataFromPrevSyncTime { get; set; }
        /// <summary>
        /// True after construction and after Clear.
        /// </summary>
        public bool IsFirstAggregatedData { get; set; }
        /// <summary>
        /// Keyed by SignalIdentifier, mapping to the uint and Guid pair that also keys
        /// ChannelsConfigurations.
        /// </summary>
        public Dictionary<SignalIdentifier, Tuple<uint, Guid>> ElectricalToChannels { get; set; }
        public Dictionary<uint, uint> FeederToNetwork { get; set; }
        public Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel> ChannelsConfigurations { get; set; }

        /// <summary>
        /// The window is computed first, so an unsupported calculation base throws before any state
        /// is set.
        /// </summary>
        public PartialAggregation(MeasurementParameterBase parameterName)
        {
            double neededDurationInSeconds = GetNeededDuration(parameterName);

            PartialData = new PartialAggregationPoint(neededDurationInSeconds);
            PartialDataFromPrevSyncTime = new PartialAggregationPoint(neededDurationInSeconds);
            ParameterName = parameterName;
            ElectricalToChannels = new Dictionary<SignalIdentifier, Tuple<uint, Guid>>();
            FeederToNetwork = new Dictionary<uint, uint>();
            ChannelsConfigurations = new Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel>();
            IsFirstAggregatedData = true;
        }

        /// <summary>
        /// Keeps ParameterName and creates new points and dictionaries instead of emptying the old
        /// ones, so references handed out earlier keep the old contents.
        /// </summary>
        public void Clear()
        {
            double neededDurationInSeconds = GetNeededDuration(ParameterName);

            PartialData = new PartialAggregationPoint(neededDurationInSeconds);
            PartialDataFromPrevSyncTime = new PartialAggregationPoint(neededDurationInSeconds);
            ElectricalToChannels = new Dictionary<SignalIdentifier, Tuple<uint, Guid>>();
            FeederToNetwork = new Dictionary<uint, uint>();
            ChannelsConfigurations = new Dictionary<Tuple<uint, Guid>, ConfigurationsOfChannel>();
            IsFirstAggregatedData = true;
        }

        /// <summary>
        /// Window in seconds per calculation base, e.g. B15MIN gives 15 × 60 = 900 and B2HOUR
        /// gives 7200.
        /// </summary>
        private static double GetNeededDuration(MeasurementParameterBase parameterName)
        {
            switch (parameterName.CalcultionBase)
            {
                case CalculationBase.B10SEC:
                    return PQZTimeSpan.FromSeconds(10).TotalSeconds;
                case CalculationBase.B3SEC:
                    return PQZTimeSpan.FromSeconds(3).TotalSeconds;
                case CalculationBase.B10MIN:
                    return PQZTimeSpan.FromMinutes(10).TotalSeconds;
                case CalculationBase.B2HOUR:
                    return PQZTimeSpan.FromHours(2).TotalSeconds;
                case CalculationBase.B1MIN:
                    return PQZTimeSpan.FromMinutes(1).TotalSeconds;
                case CalculationBase.B5MIN:
                    return PQZTimeSpan.FromMinutes(5).TotalSeconds;
                case CalculationBase.B15MIN:
                    return PQZTimeSpan.FromMinutes(15).TotalSeconds;
                case CalculationBase.B30MIN:
                    return PQZTimeSpan.FromMinutes(30).TotalSeconds;
                case CalculationBase.B1HOUR:
                    return PQZTimeSpan.FromHours(1).TotalSeconds;
                case CalculationBase.B1DAY:
                    return PQZTimeSpan.FromDays(1).TotalSeconds;
                // Any calculation base not listed throws NotSupportedException, from the
                // constructor as well as from Clear.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
