/*
 * Draws a translucent green rectangle with a navy outline between two corner points over the
 * adorned element. Setting the corners does not redraw by itself; new values show at the next
 * render.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace FENROBEX.Client.OverviewModule.Adorners
{
	public class RectSelectorAdorner : Adorner
	{
		public Point Corner1 { get; set; }
		public Point Corner2 { get; set; }

		public RectSelectorAdorner(UIElement adornedElement, Point corner1, Point corner2) : base(adornedElement)
		{
			Corner1 = corner1;
			Corner2 = corner2;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// A Rect built from two points covers them in any order, so corners given bottom-right
			// first still give a positive width and height.
			Rect adornedElementRect = new Rect(Corner1, Corner2);

			// Some arbitrary drawing implements.
			SolidColorBrush renderBrush = new SolidColorBrush(Colors.Green);
			renderBrush.Opacity = 0.2;
			Pen renderPen = new Pen(new SolidColorBrush(Colors.Navy), 1.5);

			drawingContext.DrawRectangle(renderBrush, renderPen, adornedElementRect);
		}
	}
}
