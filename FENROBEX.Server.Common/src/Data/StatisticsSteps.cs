/*
 * Holds one step setting for each of seven measured quantities: frequency, RMS, THD, active,
 * reactive and apparent power, and power factor. The string constructor parses each setting by
 * enum name. The parameterless constructor sets every field to Step_001.
 */
using System;

namespace FENROBEX.Server.Common.Data
{
    public class StatisticsSteps
    {
        public StatisticDataStep StatisticFrequencyStep;
        public StatisticDataStep StatisticRMSStep;
        public StatisticDataStep StatisticTHDStep;
        public StatisticDataStep StatisticActivePowerStep;
        public StatisticDataStep StatisticReactivePowerStep;
        public StatisticDataStep StatisticApparentPowerStep;
        public StatisticDataStep StatisticPowerFactorStep;

        public StatisticsSteps(string StatisticFrequencyStepStr, string StatisticRMSStepStr, string StatisticTHDStepStr, 
            string StatisticActivePowerStepStr, string StatisticReactivePowerStepStr, string StatisticApparentPowerStepStr, string StatisticPowerFactorStepStr)
        {
            try
            {
                // Enum.TryParse does not throw on a null or unknown name. It returns false and
                // leaves the field at the enum's zero value, which need not be Step_001. Matching
                // is case-sensitive. A numeric string such as "3" parses to that value even if no
                // member has it.
                Enum.TryParse<StatisticDataStep>(StatisticFrequencyStepStr, out StatisticFrequencyStep);
                Enum.TryParse<StatisticDataStep>(StatisticRMSStepStr, out StatisticRMSStep);
                Enum.TryParse<StatisticDataStep>(StatisticTHDStepStr, out StatisticTHDStep);
                Enum.TryParse<StatisticDataStep>(StatisticActivePowerStepStr, out StatisticActivePowerStep);
                Enum.TryParse<StatisticDataStep>(StatisticReactivePowerStepStr, out StatisticReactivePowerStep);
                Enum.TryParse<StatisticDataStep>(StatisticApparentPowerStepStr, out StatisticApparentPowerStep);
                Enum.TryParse<StatisticDataStep>(StatisticPowerFactorStepStr, out StatisticPowerFactorStep);
            }
            catch(Exception e)
            {
                throw new Exception("Not Valid Statistic Step ", e);
            }
        }

        /// <summary>
        /// Used when no settings are given. The string constructor does not fall back to these
        /// defaults.
        /// </summary>
        public StatisticsSteps()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            StatisticFrequencyStep = StatisticDataStep.Step_001;
            StatisticRMSStep = StatisticDataStep.Step_001;
            StatisticTHDStep = StatisticDataStep.Step_001;
            StatisticActivePowerStep = StatisticDataStep.Step_001;
            StatisticReactivePowerStep = StatisticDataStep.Step_001;
            StatisticApparentPowerStep = StatisticDataStep.Step_001;
            StatisticPowerFactorStep = StatisticDataStep.Step_001;

        }
    }
}
