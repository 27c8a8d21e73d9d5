using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// State of comformity
    /// </summary>
    public enum ComplianceState
    {
        /// <summary>
        /// Valid
        /// </summary>
        [LocalizedDescription("Inf_ComplianceState_Pass", "Pass")]
        Pass = 0,
        /// <summary>
        /// Violations detected
        /// </summary>
        [LocalizedDescription("Inf_ComplianceState_Fail", "Fail")]
        Fail = 1,
        /// <summary>
        /// Have not parameters
        /// </summary>
        [LocalizedDescription("Inf_ComplianceState_NotDefined", "Not defined")]
        NotDefined = 2
    }
}
