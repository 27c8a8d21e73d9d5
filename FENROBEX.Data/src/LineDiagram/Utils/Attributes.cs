/*
 * Int identifiers for line diagram component location attributes, numbered 0 to 4.
 */
namespace FENROBEX.Data.LineDiagram.Utils
{
    public enum Attributes : int
    {
        ComponentLocations = 0,
        ComponentLocation = 1,
        LineDiagramID = 2,
        LocationX = 3,
        LocationY = 4
    }
}
