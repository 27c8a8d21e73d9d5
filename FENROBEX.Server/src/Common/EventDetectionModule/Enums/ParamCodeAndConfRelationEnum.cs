namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    /// <summary>
    /// Defines the threshold parameter to use in calculation:
    /// 'Plus' - calculate the threshold <X> and add it to the nominal voltage.
    /// 'Minus' - calculate the threshold <X> and subtract it from the nominal voltage.
    /// In case of U-SIP, all parameters are 'Plus'.
    /// In case of I-SIP, all parameters are 'Plus' except TDD threshold which is 'Minus'.
    /// </summary>
    public enum ParamCodeAndConfRelationEnum
    {
        /// <summary>
        /// Under the rule above, a nominal of 230 with a threshold of 10 gives 240 for Plus and 220
        /// for Minus.
        /// </summary>
        Plus = 0,
        Minus = 1
    }
}
