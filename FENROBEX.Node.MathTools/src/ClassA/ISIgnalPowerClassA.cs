/*
 * Internal contract for Class A power quantities: active, reactive and apparent power and power
 * factor, each in a total, a Fundamental and a Harmonics form. Each quantity has an Initialize
 * method taking a CodesAttribute and an AvgCalculationType, a matching SummUp method, and a
 * Summary property of the same name typed SummaryDataClassA or SummaryDataAggregation. Per-cycle
 * sum-ups take the current cycle duration, while the 3-second and 10-minute aggregation sum-ups
 * take no arguments, so anything they add must come from the implementing object's own state.
 * Being internal, it can only be implemented or called from within this assembly.
 */
using System;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Method prototypes for all phases. Depending on derived class. not all 
    /// methods are supposed to do anything special (they can return immediately).
    /// </summary>
    internal interface ISIgnalPowerClassA
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so whatever it advances lives in the
        /// implementing object.
        /// </summary>
        void NextGroup();

        /// <summary>
        /// This is the first of twelve per-cycle Initialize/SummUp pairs, one for each quantity in
        /// the total, Fundamental and Harmonics families. Each Initialize takes the attribute code
        /// and averaging type for its quantity.
        /// </summary>
        void InitializeSummaryActivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        /// <summary>
        /// The caller passes the duration of the current cycle as a double, which is the only input
        /// any of the twelve per-cycle SummUp methods receives.
        /// </summary>
        void SummUpActivePower(double CurrentCycleDuration);

        void InitializeSummaryReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePower(double CurrentCycleDuration);

        void InitializeSummaryApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPower(double CurrentCycleDuration);

        void InitializeSummaryPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactor(double CurrentCycleDuration);

        /// <summary>
        /// Fundamental family: the same four quantities, with the same signatures as the total
        /// family above.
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
        /// Harmonics family: the same four quantities and signatures again, completing the twelve
        /// per-cycle pairs.
        /// </summary>
        void InitializeSummaryHarmonicsActivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsActivePower(double CurrentCycleDuration);

        void InitializeSummaryHarmonicsReactivePower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsReactivePower(double CurrentCycleDuration);

        void InitializeSummaryHarmonicsApparentPower(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsApparentPower(double CurrentCycleDuration);

        void InitializeSummaryHarmonicsPowerFactor(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsPowerFactor(double CurrentCycleDuration);

        #region Aggregation functions
        /// <summary>
        /// There are twenty-four aggregation pairs: the four quantities in each of the three
        /// families, each at a 3-second and a 10-minute level. Initialize keeps the same
        /// CodesAttribute and AvgCalculationType parameters as the per-cycle pairs.
        /// </summary>
        void InitializeSummaryActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        /// <summary>
        /// Unlike the per-cycle sum-ups, the aggregation sum-ups take no cycle duration, so the
        /// caller supplies no data through these calls.
        /// </summary>
        void SummUpActivePower3SecAggregation();

        void InitializeSummaryReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePower3SecAggregation();

        void InitializeSummaryApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPower3SecAggregation();

        void InitializeSummaryPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactor3SecAggregation();

        /// <summary>
        /// These are the 10-minute counterparts of the four total-family 3-second pairs above.
        /// </summary>
        void InitializeSummaryActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpActivePower10MinAggregation();

        void InitializeSummaryReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePower10MinAggregation();

        void InitializeSummaryApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPower10MinAggregation();

        void InitializeSummaryPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactor10MinAggregation();

        /// <summary>
        /// Fundamental-family aggregation pairs: the 3-second set comes first, with the 10-minute
        /// set right after.
        /// </summary>
        void InitializeSummaryActivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpActivePowerFundamental3SecAggregation();

        void InitializeSummaryReactivePowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePowerFundamental3SecAggregation();

        void InitializeSummaryApparentPowerFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPowerFundamental3SecAggregation();

        void InitializeSummaryPowerFactorFundamental3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactorFundamental3SecAggregation();

        void InitializeSummaryActivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpActivePowerFundamental10MinAggregation();

        void InitializeSummaryReactivePowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpReactivePowerFundamental10MinAggregation();

        void InitializeSummaryApparentPowerFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpApparentPowerFundamental10MinAggregation();

        void InitializeSummaryPowerFactorFundamental10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpPowerFactorFundamental10MinAggregation();

        /// <summary>
        /// Harmonics-family aggregation pairs, laid out the same way as the fundamental ones.
        /// </summary>
        void InitializeSummaryHarmonicsActivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsActivePower3SecAggregation();

        void InitializeSummaryHarmonicsReactivePower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsReactivePower3SecAggregation();

        void InitializeSummaryHarmonicsApparentPower3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsApparentPower3SecAggregation();

        void InitializeSummaryHarmonicsPowerFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsPowerFactor3SecAggregation();

        void InitializeSummaryHarmonicsActivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsActivePower10MinAggregation();

        void InitializeSummaryHarmonicsReactivePower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsReactivePower10MinAggregation();

        void InitializeSummaryHarmonicsApparentPower10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsApparentPower10MinAggregation();

        void InitializeSummaryHarmonicsPowerFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType);
        void SummUpHarmonicsPowerFactor10MinAggregation();
        #endregion

        /// <summary>
        /// Twelve SummaryDataClassA getters, one for each per-cycle Initialize/SummUp pair, each
        /// named after the quantity it pairs with.
        /// </summary>
        SummaryDataClassA SummaryActivePower { get; }
        SummaryDataClassA SummaryReactivePower { get; }
        SummaryDataClassA SummaryApparentPower { get; }
        SummaryDataClassA SummaryPowerFactor { get; }

        SummaryDataClassA SummaryActivePowerFundamental { get; }
        SummaryDataClassA SummaryReactivePowerFundamental { get; }
        SummaryDataClassA SummaryApparentPowerFundamental { get; }
        SummaryDataClassA SummaryPowerFactorFundamental { get; }
        SummaryDataClassA SummaryHarmonicsActivePower { get; }
        SummaryDataClassA SummaryHarmonicsReactivePower { get; }
        SummaryDataClassA SummaryHarmonicsApparentPower { get; }
        SummaryDataClassA SummaryHarmonicsPowerFactor { get; }

        /// <summary>
        /// Takes an inter-harmonic index and returns one SummaryDataClassA. The property below
        /// takes no index and returns a SummaryDataHarmonicClassA instead.
        /// </summary>
        SummaryDataClassA SummaryDataInterHarmonicAngle( int InterHarmonicNumber );
        SummaryDataHarmonicClassA SummaryDataInterHarmonicAngleAll{ get; }

        /// <summary>
        /// Twenty-four SummaryDataAggregation getters, one per aggregation pair. Here each
        /// quantity's 3-second and 10-minute getters sit side by side, unlike the grouping of the
        /// methods above.
        /// </summary>
        SummaryDataAggregation SummaryActivePower3SecAggregation { get; }
        SummaryDataAggregation SummaryActivePower10MinAggregation { get; }
        SummaryDataAggregation SummaryReactivePower3SecAggregation { get; }
        SummaryDataAggregation SummaryReactivePower10MinAggregation { get; }
        SummaryDataAggregation SummaryApparentPower3SecAggregation { get; }
        SummaryDataAggregation SummaryApparentPower10MinAggregation { get; }
        SummaryDataAggregation SummaryPowerFactor3SecAggregation { get; }
        SummaryDataAggregation SummaryPowerFactor10MinAggregation { get; }
        SummaryDataAggregation SummaryActivePowerFundamental3SecAggregation { get; }
        SummaryDataAggregation SummaryActivePowerFundamental10MinAggregation { get; }
        SummaryDataAggregation SummaryReactivePowerFundamental3SecAggregation { get; }
        SummaryDataAggregation SummaryReactivePowerFundamental10MinAggregation { get; }
        SummaryDataAggregation SummaryApparentPowerFundamental3SecAggregation { get; }
        SummaryDataAggregation SummaryApparentPowerFundamental10MinAggregation { get; }
        SummaryDataAggregation SummaryPowerFactorFundamental3SecAggregation { get; }
        SummaryDataAggregation SummaryPowerFactorFundamental10MinAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsActivePower3SecAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsActivePower10MinAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsReactivePower3SecAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsReactivePower10MinAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsApparentPower3SecAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsApparentPower10MinAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsPowerFactor3SecAggregation { get; }
        SummaryDataAggregation SummaryHarmonicsPowerFactor10MinAggregation { get; }
    }
}
