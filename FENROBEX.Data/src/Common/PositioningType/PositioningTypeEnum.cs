namespace FENROBEX.Data.Common.PositioningType
{
    /// <summary>
    /// Where a unit's parameter is measured; the PMU gateway (FENROBEX.PDC.Gateway) gives its channels' parameters of
    /// unit Local.
    /// </summary>
    public enum PositioningTypeEnum : byte
    {
        Local,
    }
}
