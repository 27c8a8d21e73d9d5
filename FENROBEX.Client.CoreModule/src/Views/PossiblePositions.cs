/*
 * Holds a row and a column number as a mutable value type.
 */
namespace FENROBEX.Client.CoreModule.Views
{
    internal struct PossiblePositions
    {
        public int Row { get; set; }

        public int Col { get; set; }
    }
}
