/*
 * Group kinds with explicit values: Custom is 1 and Template is 2. No member has the default value
 * 0.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum GroupType
    {
        Custom=1,
        Template=2
    }
}
