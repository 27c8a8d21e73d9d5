namespace FENROBEX.Server.Managers.DataComposer.Aggregate
{
    /// <summary>
    /// The explicit codes are 0 to 3. An unassigned value reads as ThreeSec.
    /// </summary>
    public enum AggregationTypeEnum
    {
        /// <summary>
        /// Take the same timestamp.
        /// </summary>
        ThreeSec = 0, 
        /// <summary>
        /// Round by MOD operator with 600 minus time = 7) from start of minute
        /// </summary>
        TenSec = 1, 
        /// <summary>
        /// Round by MOD operator with 1200 minus and 600 seconds plus time = 11) from start of day
        /// </summary>
        TenMin = 2, 
        /// <summary>
        /// Round by MOD operator with 8400 minus and 6000 plus time = 8) from start of day
        /// </summary>
        TowHours = 3 
    }
}
