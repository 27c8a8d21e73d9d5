/*
 * Ordered span buckets from under six months upward; None is 6.
 */
namespace FENROBEX.CommonUI.Utils {
    public enum DateTimeRange {
        LessThan6Month,

        LessThanOneAndHalfYear,

        LessThan4Years,

        LessThan8Years,

        LessThen20Years,

        MoreThen20Years,

        None
    }
}
