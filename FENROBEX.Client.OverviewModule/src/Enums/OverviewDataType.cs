/*
 * Kinds of overview data: geographic map, line diagram and stream.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum OverviewDataType
    {
        geoMap,
        LineDiagram,
        stream,
    }
}
