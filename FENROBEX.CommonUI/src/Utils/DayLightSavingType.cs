namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Marks whether a transition is the start or the end of daylight saving.
    /// </summary>
    public enum DayLightSavingType
    {
        Start,
        End,
        // Names the server and other parts use.
        IncreasingOffset
    }
}
