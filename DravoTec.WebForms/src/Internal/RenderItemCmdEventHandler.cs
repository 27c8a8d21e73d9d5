/*
 * Handler type for RenderItemCmdEventArgs.
 */
namespace DravoTec.WebForms.Internal {
	public delegate void RenderItemCmdEventHandler(object sender, RenderItemCmdEventArgs e);
}
