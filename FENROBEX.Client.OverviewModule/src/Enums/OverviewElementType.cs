/*
 * The five kinds of overview element, as returned by IOverviewElement.ElementType.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum OverviewElementType
    {
		Geographic,
		LineDiagram,
        ElectricalSchema,
        ListOfComponents,
		CompensationSystem,
    }
}
