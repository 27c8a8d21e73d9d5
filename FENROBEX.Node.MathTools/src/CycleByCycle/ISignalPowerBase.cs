/*
 * Declares a contract for summarising power quantities cycle by cycle: active, reactive and
 * apparent power and power factor, each in whole, fundamental, harmonics and statistics forms.
 * Every quantity pairs an initializer, a summing method that takes the current cycle's duration,
 * and a read-only summary property for the result. The interface fixes no call order, so
 * sequencing is left to implementers and callers.
 */
using System;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.MathTools.ClassA;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    public interface ISignalPowerBase
    {
        /// <summary>
        /// Takes a codes attribute and an averaging type, the same two arguments every
        /// non-statistic initializer here takes.
        /// </summary>
        void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        /// <summary>
        /// The only argument is the cycle's duration, so no measured values for the cycle travel
        /// through this signature.
        /// </summary>
        void SummUpActivePower(double CurrentCycleDuration);
        void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePower(double CurrentCycleDuration);
        void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPower(double CurrentCycleDuration);
        void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactor(double CurrentCycleDuration);

        /// <summary>
        /// Fundamental-only counterparts of the four pairs above, with identical parameter lists.
        /// </summary>
        void InitializeSummaryActivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpActivePowerFundamental(double CurrentCycleDuration);
        void InitializeSummaryReactivePowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePowerFundamental(double CurrentCycleDuration);
        void InitializeSummaryApparentPowerFundamental(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPowerFundamental(double CurrentCycleDuration);
        void InitializeSummaryPowerFactorFundamental(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactorFundamental(double CurrentCycleDuration);


        /// <summary>
        /// Spelled ReActive here, matching the summary properties rather than the Reactive spelling
        /// of the first two groups.
        /// </summary>
        void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsActivePower(double CurrentCycleDuration);
        void InitializeSummaryHarmonicsReActivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsReActivePower(double CurrentCycleDuration);
        void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsApparentPower(double CurrentCycleDuration);
        void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsPowerFactor(double CurrentCycleDuration);

        /// <summary>
        /// Statistic initializers take a StatisticDataStep instead of an attribute and averaging
        /// type, and their results surface as SummaryDataStatistics rather than SummaryData.
        /// </summary>
        void InitializeSummaryActivePowerStatistic(StatisticDataStep Step);
        void SummUpActivePowerStatistic(double CurrentCycleDuration);
        void InitializeSummaryReactivePowerStatistic(StatisticDataStep Step);
        void SummUpReactivePowerStatistic(double CurrentCycleDuration);
        void InitializeSummaryApparentPowerStatistic(StatisticDataStep Step);
        void SummUpApparentPowerStatistic(double CurrentCycleDuration);
        void InitializeSummaryPowerFactorStatistic(StatisticDataStep Step);
        void SummUpPowerFactorStatistic(double CurrentCycleDuration);

        /// <summary>
        /// Getters only, so callers can read these summary objects but cannot replace them through
        /// this interface.
        /// </summary>
        SummaryData SummaryActivePower { get; }
        SummaryData SummaryReActivePower { get; }
        SummaryData SummaryApparentPower { get; }
        SummaryData SummaryPowerFactor { get; }

        SummaryData SummaryActivePowerFundamental { get; }
        SummaryData SummaryReActivePowerFundamental { get; }
        SummaryData SummaryApparentPowerFundamental { get; }
        SummaryData SummaryPowerFactorFundamental { get; }

        /// <summary>
        /// These four use Reactive, unlike ReActive in the neighbouring property groups, so
        /// implementations must match each name exactly.
        /// </summary>
        SummaryDataStatistics SummaryActivePowerStatistics { get; }
        SummaryDataStatistics SummaryReactivePowerStatistics { get; }
        SummaryDataStatistics SummaryApparentPowerStatistics { get; }
        SummaryDataStatistics SummaryPowerFactorStatistics { get; }

        SummaryData SummaryHarmonicsActivePower { get; }
        SummaryData SummaryHarmonicsReActivePower { get; }
        SummaryData SummaryHarmonicsApparentPower { get; }
        SummaryData SummaryHarmonicsPowerFactor { get; }

        /// <summary>
        /// Read-only values whose units this interface does not state.
        /// </summary>
        long SignalStartTime { get; }
        long SignalEndTime { get; }
        int NumberOfCycles { get; }
    }
}
