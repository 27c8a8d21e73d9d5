/*
 * Overview parameter settings: font, color, name, threshold, and apply-to-all or default actions.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
	public enum OverviewParameterConfigurationType
	{
		Font,
		Color,
		Name,
		Threshold,
		ApplyAllParametersInTable,
		ApplyAllParametersInDiagram,
		SetAsDefault
	}
}
