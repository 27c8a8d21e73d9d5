using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using System.Collections.Generic;
using System.Drawing;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Format Rule로 꾸며진 Row의 Style을 정의한 Dictionary
    /// </summary>
    internal class FormatRuleCollection
    {
        public Dictionary<FormatRuleType, FormattingRule> RuleTypeToRuleFormatMap { get; set; }

        /// <summary>
        /// 생성자
        /// </summary>
        public FormatRuleCollection()
        {
            this.RuleTypeToRuleFormatMap = new Dictionary<FormatRuleType, FormattingRule>();
        }

        /// <summary>
        /// Builds a rule that paints rows with a zero pass percentage in IndianRed on white.
        /// </summary>
        public void AddRuleType()
        {
            FormattingRule failData = new FormattingRule()
            {
                //환경 구분항목 text쓰면 workon, standby등 언어가 바뀐 경우 조건해당이 안됨.
                Condition = "[Pass(100%)] = 0"
            };
            failData.Formatting.BackColor = Color.White;
            failData.Formatting.ForeColor = Color.IndianRed;
            this.RuleTypeToRuleFormatMap.Add(FormatRuleType.ResultRule, failData);
        }
    }
}
