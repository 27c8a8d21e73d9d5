/*
 * Trend option kinds: resolution, time or a wished number of points.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum TrendOptionType {
        Resolution,
        Time,
        WishedNumberOfPoints
    }
}
