/*
 * Declares an empty class with no members, fields or behavior.
 */
namespace FENROBEX.Mobile.Data.DataGrid
{
    class TableHarmonicThreePhaseWithNuetralGridRow { }
}
