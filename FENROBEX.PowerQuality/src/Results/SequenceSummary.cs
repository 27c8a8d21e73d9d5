/*
 * Statistic summary for the sequence rule, typed COMP_RULE_SEQUENCE. To the shared statistic
 * fields it adds two counts: the allowed number of sequence fails and the max number of sequence
 * fails. Every other argument is passed to StatisticSummary in that class's order, and its min/max
 * presentation methods work unchanged.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;

namespace FENROBEX.PowerQuality.Results
{
    public class SequenceSummary : StatisticSummary
    {
        public int AllowedNumSequenceFails { get; private set; }
        public int MaxNumOfSequenceFails { get; private set; }

        /// <summary>
        /// The allowed count comes before the max count, and both come just after the two
        /// availability percentages. The base class never receives them, so none of its
        /// calculations use them.
        /// </summary>
        public SequenceSummary(ComplianceResultEnum result, 
                               float dataAvailablePercent, float nonFlagedDataAvailablePercent,
                               int allowedNumSequenceFails,
                               int maxNumOfSequenceFails,
                               float minVal, float maxVal, 
                               ComplianceResultEnum probLowHighStatu, float probLowVal, float probHighVal,
                               int numOfIntervalsInFullDataCase, int availableDataIntervalsNum,
                               int availableNotFluggedNum, float nominalOrAvg,
                               int validNum, float validDataPercent,
                               RuleLimit lowLimit, RuleLimit highLimit)
            : base(result, dataAvailablePercent, nonFlagedDataAvailablePercent, minVal, maxVal, 
                    numOfIntervalsInFullDataCase, availableDataIntervalsNum, availableNotFluggedNum, validNum,
                    validDataPercent, lowLimit, highLimit, nominalOrAvg, probLowHighStatu, 
                    probLowVal, probHighVal, StatisticRuleEnum.COMP_RULE_SEQUENCE)
        {
            this.MaxNumOfSequenceFails = maxNumOfSequenceFails;
            this.AllowedNumSequenceFails = allowedNumSequenceFails;
        }

    }
}
