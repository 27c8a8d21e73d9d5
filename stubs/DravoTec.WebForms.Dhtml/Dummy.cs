// Stand-in for DravoTec.WebForms.Dhtml, the chart's optional assembly of client scripts and
// styles for interactive pages (toolbars, menus, callbacks). Its code and scripts are not part of
// this product's sources. The chart calls Dummy.Init when it is created and uses Dummy as the
// owner type of the assembly's web resources; this stand-in carries no scripts, so pages get the
// chart image and its image map only.
namespace DravoTec.WebForms.Dhtml
{
	public static class Dummy
	{
		/// <summary>
		/// Makes sure the assembly is loaded next to the chart.
		/// </summary>
		public static void Init()
		{
		}
	}
}
