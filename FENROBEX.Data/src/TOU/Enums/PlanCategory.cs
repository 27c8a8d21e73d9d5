/*
 * Plan categories with NotSet at -1 and Default, Season and SpecialDay at 1 to 3. No member has
 * the value 0.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum PlanCategory
    {
        NotSet=-1,
        Default=1,
        Season=2,
        SpecialDay=3
    }
}
