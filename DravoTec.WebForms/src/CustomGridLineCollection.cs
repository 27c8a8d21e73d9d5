/*
 * Wraps a label-aware base collection as a typed list of custom grid lines bound to one axis, and
 * serves them to drawing, layout, hit testing and the legend. The axis reaches every item in two
 * ways: the internal Axis setter pushes it to existing lines, and PrepareItemBeforeAdding stamps
 * it on each line as it is added. Legend output runs as a cursor: BeforeLoop sets range and step
 * fields on the PaintMarkBase, then each NextItem call advances them until the last index is
 * reached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;
using DravoTec.WebForms.Dhtml;

namespace DravoTec.WebForms
{
	/// <summary>
	/// A collection of <c>CustomGridLine</c> objects.
	/// </summary>
	public sealed class CustomGridLineCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
	{
		private Axis m_axis;

		// public methods
		#region public methods
		public CustomGridLineCollection()
			: this(null, null)
		{
		}

		public void AddRange(CustomGridLine[] items)
		{
			base.AddRange(items);
		}

		public void Add(CustomGridLine constLine)
		{
			base.Add(constLine);
		}

		public void Insert(int index, string item)
		{
			base.Insert(index, item);
		}

		public void CopyTo(CustomGridLine[] items, int index)
		{
			base.CopyTo(items, index);
		}

		public void Remove(CustomGridLine item)
		{
			base.Remove(item);
		}
		#endregion
		#region public properties
		public CustomGridLine this[int index]
		{
			get { return (CustomGridLine)base[index]; }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get { return m_axis; }
			// Only existing items are updated here; later additions get the axis from
			// PrepareItemBeforeAdding.
			internal set
			{
				m_axis = value;
				foreach (CustomGridLine constLine in this)
				{
					constLine.Axis = value;
				}
			}
		}
		#endregion
		#region internal methods
		internal CustomGridLineCollection(IAmbient iAmbient, Axis axis)
			: base(iAmbient, true, RepaintFlags.Axes | RepaintFlags.Overview)
		{
			m_axis = axis;
		}
		#endregion
		#region protected methods
		protected override object NewItem()
		{
			return new CustomGridLine();
		}
		#endregion
		#region IRequiresAmbient Members
		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			SetAmbient(value);
		}
		#endregion
		#region internal methods
		internal void ApplyToItems(MarkerPainter painter, Axis axis, bool horizontal)
		{

			foreach (CustomGridLine constLine in this)
			{
				constLine.DrawGridLine(painter, axis, horizontal);
			}
		}
		
		/// <summary>
		/// Grows insideRectangle so it leaves room for the value labels of lines whose repaint
		/// flags include type, taking the larger of each side separately. A label measured 30
		/// pixels wide passes an offset of 32 to ApplyRepaintOffset on an empty rectangle, and
		/// insideRectangle keeps whichever is larger on each field.
		/// </summary>
		internal void ExpandBounds(ScaleInfoBase scaleInfo, Axis axis, RepaintFlags type, ref Rectangle insideRectangle, IGraphicsEx graphics)
		{
			foreach (CustomGridLine constLine in this)
			{
				if (constLine == null)
					continue;
				// Lines that do not repaint in the area named by type add no space.
				if ((constLine.GetRepaintFlags(scaleInfo, axis) & type) == 0)
					continue;
				Rectangle rect = new Rectangle(0,0,0,0);
				SizeF size = graphics.MeasureString(constLine.GetValueLabel(axis),constLine.Font);
				Size sizeConverted = size.ToSize();
				DrawingHelper.ApplyRepaintOffset(ref rect,type,sizeConverted.Width +2);
				insideRectangle.X = Math.Max(insideRectangle.X, rect.X);
				insideRectangle.Y = Math.Max(insideRectangle.Y, rect.Y);
				insideRectangle.Width = Math.Max(insideRectangle.Width, rect.Width);
				insideRectangle.Height = Math.Max(insideRectangle.Height, rect.Height);
			}
		}
		/// <summary>
		/// Hit testing reuses the drawing path: each line is drawn through the painter and
		/// DetectCheck reports whether it hit, so the first matching line in list order wins; null
		/// means none matched.
		/// </summary>
		internal IUIObject HitTest(MarkerPainter painter, Axis axis, bool horizontal)
		{
			foreach (CustomGridLine constLine in this)
			{
				constLine.DrawGridLine(painter,axis,horizontal);
				if (painter.DetectCheck())
					return constLine;
			}
			return null;
		}
		#endregion
		#region PRIVATES
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding (item, index);
			CustomGridLine newItem = (CustomGridLine)item;
			newItem.Axis = m_axis;
		}
		#endregion
		#region ILegendItemCollection Members
		bool ILegendItemCollection.ShowInLegend
		{
			// True for any non-empty collection, even when CountVisible returns zero.
			get { return Count != 0; }
		}

		int ILegendItemCollection.CountVisible()
		{
			return ((ILabelCollection)this).CountNotEmpty;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paint)
		{
			return true;
		}

		/// <summary>
		/// Sets up the cursor for NextItem. With Count 3 and reverse set, first is 2, last is 0,
		/// sign is -1 and current starts at 3, one step before first.
		/// </summary>
		void ILegendItemCollection.BeforeLoop(PaintMarkBase paint, bool reverse, bool flag, ref bool handled)
		{
			paint.m_firstSeries = 0;
			paint.m_lastSeries = Count - 1;
			if (reverse)
				DrawingHelper.SwapInts(ref paint.m_firstSeries, ref paint.m_lastSeries);
			paint.m_seriesSign = reverse ? -1 : 1;
			// Starting one step before first lets the first NextItem call advance onto the first
			// index.
			paint.m_currentSeries = paint.m_firstSeries - paint.m_seriesSign;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase paint)
		{
		}

		/// <summary>
		/// Stops once current equals last. With an empty collection, current starts at -1 and last
		/// is -1, so no item is returned.
		/// </summary>
		bool ILegendItemCollection.NextItem(PaintMarkBase paint, bool flag, out string key, out string text, out ILegendBoxItem item, out int index)
		{
			text = null;
			key = null;
			item = null;
			index = -1;
			if (paint.m_currentSeries == paint.m_lastSeries)
				return false;

			paint.m_currentSeries += paint.m_seriesSign;
			index = paint.m_currentSeries;
			CustomGridLine constLine = this[paint.m_currentSeries];
			paint.m_attributesThis.markerShape = MarkerShape.None;
			paint.m_attributesThis.color = constLine.Color;
			// The legend pen width is held as a short, so the width is narrowed here.
			paint.m_attributesThis.line.width = (short)constLine.Width;
			paint.m_attributesThis.line.dashStyle = constLine.Style;
			paint.m_dwTypeProp |= GalleryProp.NeedPen | GalleryProp.Marker;
			// Dimming or highlighting applies only while a highlight mode is active, using the
			// line's Highlight series and point indexes.
			if (paint.m_modeHighlight != 0)
			{
				ConditionalHighlightAttributes highlight = constLine.Highlight;
				paint.DimOrHighlight(highlight.Series, highlight.Point, false);
			}
			paint.CreateGDIObjects(false);
			text = constLine.Text;
			item = constLine;
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool multiLine, out Size extraSize)
		{
			extraSize = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(graphics, font, false, out multiLine);
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			CustomGridLine constLine = this[index];
			return ((IHighlightObject)constLine).IsHighlight(chart, null, args);
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get { return this; }
		}
		#endregion
	}
}
