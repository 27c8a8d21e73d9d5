using System;
using System.Drawing;

namespace DravoTec.WebForms
{
	using DravoTec.WebForms.Internal;

	/// <summary>
	/// Drag handler for the splitter between two adjacent panes; dragging moves share between them
	/// while keeping their combined proportion fixed.
	/// </summary>
	internal class SplitterTrack : IUIObjectTrack
	{
		private Pane pane1, pane2;
		private Rectangle rectangle;
		private double total;
		private bool horizontal;

		internal SplitterTrack(Pane pane1, Pane pane2, bool horizontal)
		{
			this.pane1 = pane1;
			this.pane2 = pane2;
			// The pair's combined proportion is captured once here, so every drag only
			// redistributes this sum between the two panes.
			this.total = pane1.Proportion + pane2.Proportion;
			// The drag is confined to the union of both panes' bounds.
			this.rectangle = Rectangle.Union(pane1.BoundingRectangle, pane2.BoundingRectangle);
			this.horizontal = horizontal;
		}

		public HitType HitType { get { return HitType.Outline; } }
		public object ContextData { get { return null; } }
		public string GetString(UIString nString) { return null; }
		public object GetValue(UIValue nValue) { return null; }
		public int GetCommandMenu() { return -1; }
		public void OnCommandEvent(object objSender, CommandsEventArgs command, ref bool changed) {}

		public bool MouseTrack(int x, int y)
		{
			return true;
		}

		public UITrackDirection BeginMouseTrack(int x, int y)
		{
			return UITrackDirection.Right;
		}

		public void MouseTracking(int x, int y)
		{
			double proportion = 0;
			if (this.horizontal)
			{
				if (x < this.rectangle.X)
					x = this.rectangle.X;
				if (x > this.rectangle.Right)
					x = this.rectangle.Right;
				// Horizontal mapping is inverted: with total 1.0, X 0 and Width 200, x = 50 gives
				// 1.0 - 50 * 1.0 / 200 = 0.75.
				proportion = this.total - (x - this.rectangle.X) * this.total / this.rectangle.Width;
			}
			else
			{
				if (y < this.rectangle.Y)
					y = this.rectangle.Y;
				if (y > this.rectangle.Bottom)
					y = this.rectangle.Bottom;
				proportion = (y - this.rectangle.Y) * this.total /
					this.rectangle.Height;
			}

			// Clamps to 1%–99% of the total so neither pane reaches zero.
			proportion = Math.Min(Math.Max(proportion, this.total * 0.01d), this.total * 0.99d);
			this.pane1.Proportion = proportion;
			// The second pane takes the remainder, read back from the first pane after it was set.
			this.pane2.Proportion = this.total - this.pane1.Proportion;
		}

		public void EndMouseTrack(int x, int y) { }
	}
}
