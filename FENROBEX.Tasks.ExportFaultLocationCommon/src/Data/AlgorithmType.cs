/*
 * A byte-backed list of fault-location methods numbered 1 to 21. The first six members carry a
 * localized description key with English fallback text for reports, and the rest carry no
 * description.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    /// <summary>
    /// No member has the value 0, so an AlgorithmType field that was never assigned holds a value
    /// that has no name.
    /// </summary>
    public enum AlgorithmType : byte
    {
        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_Simple", "Simple one end method")]
        Simple = 1,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_TakagiOneEnd", "Takagi one end")]
        TakagiOneEnd = 2,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_TakagiOneEndWithAngleCorrection", "Takagi one end with angle correction method")]
        TakagiOnceEndWithAngleCorrection = 3,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_OneEndedSI", "One ended source impedance method")]
        OneEndedSI = 4,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_TwoEndedTwoEndedSimple", "Two ended simple method")]
        TwoEndedSimple = 5,

        [LocalizedDescription("FENROBEX.Tasks.FaultLocationTask_Report_AlgorithmType_TwoEndedNegativeSequenceImpedance", "Two ended negative sequence impedance method")]
        TwoEndedNegativeSequenceImpedance = 6,
        // Names the server and other parts use.
        Unified = 7,
        Takagi = 8,
        MinMagnitude = 9,
        Two_Ended_W_Sigma = 10,
        EquivalentLumpedModel = 11,
        TWOVOLTAGESOURCES = 12,
        SINGLEENDSIMPEDANCE = 13,
        SINGLEENDLUMPEDIMPEDANCE = 14,
        IMPEDANCEBASED = 15,
        SIMPLEREACTANCE = 16,
        COSTA = 17,
        SWING = 18,
        X_To_Y = 19,
        MaxDeltaAngle = 20,
        /// <summary>
        /// 21 is the highest value in use, and any new member must stay within the byte range of 0
        /// to 255.
        /// </summary>
        Two_Ended = 21,
    }
}
