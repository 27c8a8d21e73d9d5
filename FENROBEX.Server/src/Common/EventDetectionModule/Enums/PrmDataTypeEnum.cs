namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    /// <summary>
    /// The codes are 0 and 1. The default value is THD.
    /// </summary>
    public enum PrmDataTypeEnum
    {
        /// <summary>
        /// THD/Vn
        /// </summary>
        THD = 0,
        /// <summary>
        /// TDD/IL
        /// </summary>
        TDD = 1
        
    }
}
