namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    /// <summary>
    /// Events that can trigger a data reload.
    /// </summary>
    public enum LoadDataState
    {
        ComponentChanged,
        Request,
        ResolutionChanged,
        // Names the server and other parts use.
        FullLoading,
        ReLoading,
        Compare,
    }
}
