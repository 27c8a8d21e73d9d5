/*
 * Handler type for MeasureItemCmdEventArgs, the argument type ICommandPaint.OnMeasureItem also
 * receives.
 */
namespace DravoTec.WebForms.Internal {
	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);
}
