namespace FENROBEX.Mobile.Data.Enums
{
    /// <summary>
    /// The pages of the main screen's pager, in order; a notification's FRAG_ID extra names the page
    /// MainActivity opens (2 for new PQ events, 3 for new system events).
    /// </summary>
    public enum NavigationMapIdEnum
    {
        DEVICES = 0,
        COMPONENTS = 1,
        EVENT = 2,
        LOG = 3,
        MAP = 4
    }
}
