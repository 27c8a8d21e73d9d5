namespace FENROBEX.Mobile.Data.RealTime.Enums
{
    /// <summary>
    /// Selects which harmonics to show; None = 3 hides them all.
    /// </summary>
    public enum HarmonicPrmSelectionType : short
    {
        Even = 0,
        Odd = 1,
        All = 2,
        None = 3,
        // Names the app uses elsewhere.
        Fundamental = 4
    }
}
