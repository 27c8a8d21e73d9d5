/*
 * Matches axis values to user-defined axis sections while an axis is painted, and walks a data
 * array of axis values for derived cursors. AxisSectionCollection keeps a forward-only cursor.
 * ResetState starts a pass, and each ResolveSection call finds the section holding a value and
 * swaps the caller's drawing attributes for that section's. RestoreAttributes puts back the
 * attributes captured at the first call of the pass. The collection also feeds the legend through
 * ILegendItemCollection, one item per section. AxisDataCursor steps through array entries,
 * skipping hidden values, to line axis steps up with actual data values.
 */
namespace DravoTec.WebForms
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Printing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Xml.Serialization;
	using System.Resources;
	using System.CodeDom;
	using System.Data.SqlClient;
	using DravoTec.WebForms.Internal;
	using DravoTec.WebForms.Internal.Highlight;
	using System.Web.UI;

	public class AxisSectionCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
	{
		/// <summary>
		/// Cursor state for ResolveSection: m_curr is the index of the section last entered, and
		/// m_l1 and m_l1future are the start and end being scanned, in sign-flipped units when
		/// m_leftOwner is set.
		/// </summary>
		private int m_curr;
		private double m_l1, m_l1future;
		private AxisSection m_sectionThis;
		private bool m_leftOwner;
		/// <summary>
		/// m_attributes owns the objects created for the current section so they can be disposed;
		/// m_all is the caller's attributes as first passed after ResetState.
		/// </summary>
		private SectionAttributes m_attributes, m_all;
		private Axis m_axis;
		private bool m_begin;

		public AxisSectionCollection() : this((IAmbient)null, null)
		{
		}

		internal AxisSectionCollection(IAmbient iam, Axis a) : base(iam, false, RepaintFlags.RepaintChart)
		{
			m_axis = a;
		}

		protected override object NewItem()
		{
			return new AxisSection();
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			AxisSection axisSection = (AxisSection)item;
			axisSection.Axis = m_axis;
		}

		/// <summary>
		/// Must run before each pass; the negative infinities force the first ResolveSection call
		/// into the scan loop.
		/// </summary>
		internal void ResetState(bool left)
		{
			m_curr = -1;
			m_l1future = m_l1 = double.NegativeInfinity;
			m_sectionThis = null;

			m_leftOwner = left;
			m_begin = true;
		}

		/// <summary>
		/// The cursor only moves forward, so within one pass values (after any sign flip) are
		/// expected in ascending order and sections ordered by From. Example with sections [0,10]
		/// and [20,30]: v=5 enters section 0, v=8 returns it from the cache, v=15 gives null, and
		/// v=25 enters section 1.
		/// </summary>
		internal AxisSection ResolveSection(MarkerPainter iam, Axis a, bool left, double v, ref SectionAttributes attributes)
		{
			int count = this.Count;
			bool isFirst = true;
			HighlightState highlightState = HighlightState.Normal, highlightStateLabel = HighlightState.Normal;

			if (m_begin)
			{
				m_all = attributes;
				m_begin = false;
			}

			// Negating the value and swapping the negated section bounds turns a descending pass
			// into an ascending one, so one scan serves both.
			if (m_leftOwner)
			{
				v = -v;
			}

			if (v < m_l1)
			{
				isFirst = false;
			}
			else if (v <= m_l1future)
			{
				// Still inside the current section, so it is returned without reapplying
				// attributes; the caller keeps what the earlier call set.
				return m_sectionThis;
			}
			else
			{
				// next ticks
				while (v > m_l1future)
				{
					if (m_curr < count - 1)
					{
						m_curr++;
						m_sectionThis = this[m_curr];

						double from, to;

						if (m_leftOwner)
						{
							from = -m_sectionThis.To; to = -m_sectionThis.From;
						}
						else
						{
							from = m_sectionThis.From; to = m_sectionThis.To;
						}

						m_l1 = from;

						// The value lies in the gap before this section. Stepping m_curr back
						// makes a later call re-enter it, and m_l1 now holds its start, so smaller
						// values return null at once.
						if (v < m_l1)
						{
							m_curr--;
							isFirst = false;
							break;
						}

						m_l1future = to;
					}
					else
					{
						isFirst = false;
						break;
					}
				}
			}

			// Drops the objects made for the previous section and starts again from the base
			// attributes, so settings never carry over from one section to the next.
			m_attributes.Dispose();
			attributes = m_all;

			// Outside every section, or the section is hidden: the axis becomes the current object
			// and the caller draws with the base attributes.
			if (!isFirst || !m_sectionThis.Visible)
			{
				iam.m_gx.CurrentObject = a;
				return null;
			}

			m_sectionThis.GetHighlightStates(iam, out highlightState, out highlightStateLabel);

			iam.m_gx.CurrentObject = m_sectionThis;
			m_attributes = new SectionAttributes();

			// left selects the section's text color and font, and below the major grid and tick
			// mark; otherwise the minor ones are used.
			if (left)
			{
				Color color = m_sectionThis.TextColor;

				if (!color.IsEmpty)
				{
					color = iam.ApplyHighlightColor(color, highlightStateLabel);
					// Both copies are set: attributes is what the caller draws with, and
					// m_attributes keeps the new object for later disposal.
					attributes.drawText = m_attributes.drawText = new DrawText(attributes.drawText, color);
				}

				FontStyle fontStyle = m_sectionThis.FontStyle;

				if (fontStyle != attributes.font.Style)
				{
					attributes.font = m_attributes.font = new Font(attributes.font.Name, attributes.font.Size, fontStyle);
				}
			}

			TickMark tickMark;

			if (left)
			{
				tickMark = m_sectionThis.Grids.Major.TickMark;
			}
			else
			{
				tickMark = m_sectionThis.Grids.Minor.TickMark;
			}

			if (tickMark != TickMark.None)
			{
				attributes.tickMark = tickMark;
			}

			GridLine gridLine;

			if (left)
			{
				gridLine = m_sectionThis.Grids.Major;
			}
			else
			{
				gridLine = m_sectionThis.Grids.Minor;
			}

			attributes.showGrid = gridLine.Visible;

			if (attributes.showGrid)
			{
				attributes.penGrid = m_attributes.penGrid = gridLine.CreatePen(Color.Empty);
			}

			// Interlacing is overridden only when the section sets its own interlaced color.
			if (m_sectionThis.Grids.ShouldSerializeInterlacedColor())
			{
				attributes.colorInterlaced = iam.ApplyHighlightColor(m_sectionThis.Grids.InterlacedColor, highlightState);
				attributes.interlaced = m_sectionThis.Grids.Interlaced;
			}

			m_sectionThis.FallBackUIObject = a;
			return m_sectionThis;
		}

		/// <summary>
		/// Ends a pass: frees the section-owned objects and hands back the base attributes.
		/// </summary>
		internal void RestoreAttributes(ref SectionAttributes attributes)
		{
			m_attributes.Dispose();
			attributes = m_all;
		}		

		public AxisSection this[int index]
		{
			get 
			{
				return (AxisSection)base[index];
			}
		}
		
		[ DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)
		, Browsable (false)
		, EditorBrowsable (EditorBrowsableState.Never)
		]
		public Axis Axis
		{
			get {return m_axis;}
			// Reaches every section already in the collection; PrepareItemBeforeAdding covers
			// later additions.
			internal set
			{
				m_axis = value;

				foreach (AxisSection axisSection in this)
				{
					axisSection.Axis = value;
				}
			}
		}

		public void AddRange (AxisSection[] items)
		{
			base.AddRange(items);
		}
	
		public void Add (AxisSection axisSection)
		{
			base.Add (axisSection);
		}
	
		public void Insert (int index, AxisSection axisSection)
		{
			base.Insert (index, axisSection);
		}
	
		public void CopyTo (AxisSection[] items, int index)
		{
			base.CopyTo (items, index);
		}

		public void Remove (AxisSection item)
		{
			base.Remove (item);
		}

		#region ILegendItemCollection Members

		bool ILegendItemCollection.ShowInLegend
		{
			get
			{
				return Count > 0;
			}
		}

		int ILegendItemCollection.CountVisible ()
		{
			return ((ILabelCollection)this).CountNotEmpty;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool ILegendItemCollection.DrawLine (PaintMarkBase paintMark)
		{
			return false;
		}

		void ILegendItemCollection.BeforeLoop (PaintMarkBase paintMark, bool reverse, bool stackedLegends, ref bool drawNoData)
		{
			paintMark.m_firstSeries = 0;
			paintMark.m_lastSeries = Count - 1;

			if (reverse)
			{
				DrawingHelper.SwapInts (ref paintMark.m_firstSeries, ref paintMark.m_lastSeries);
			}

			paintMark.m_seriesSign = reverse ? -1 : 1;
			// Starts one step before the first index so NextItem's first increment lands on it.
			// Count 3 with reverse gives first 2, last 0, sign -1, current 3. An empty collection
			// leaves current equal to last, so NextItem returns false at once.
			paintMark.m_currentSeries = paintMark.m_firstSeries - paintMark.m_seriesSign;
		}

		void ILegendItemCollection.AfterLoop (PaintMarkBase paintMark)
		{
		}

		bool ILegendItemCollection.NextItem (PaintMarkBase paintMark, bool reverse, out string sText, out string sYes, out ILegendBoxItem item, out int no)
		{
			AxisSection axisSection;
			
			sText = sYes = null;
			item = null;
			no = -1;

			// The last item was already returned on the previous call.
			if (paintMark.m_currentSeries == paintMark.m_lastSeries)
			{
				return false;
			}

			paintMark.m_currentSeries += paintMark.m_seriesSign;
			no = paintMark.m_currentSeries;
			axisSection = this[paintMark.m_currentSeries];

			paintMark.m_attributesThis.markerShape = MarkerShape.Rect;
			paintMark.m_attributesThis.color = axisSection.BackColor;
			// A fully transparent back color would give an invisible swatch, so the text color is
			// used instead.
			if (paintMark.m_attributesThis.color.A == 0)
			{
				paintMark.m_attributesThis.color = axisSection.TextColor;
			}

			paintMark.m_attributesThis.flags |= AttributesFlags.NoBorders;

			if (paintMark.m_modeHighlight != 0)
			{
				paintMark.DimOrHighlight(axisSection.Series, axisSection.Point, false);
			}
			paintMark.CreateGDIObjects(false);
			sYes = axisSection.Text;
			item = axisSection;
			return true;
		}

		Size ILegendItemCollection.GetTextExtent (IGraphicsEx g, Font font, out bool needBitmap, out Size extraSize)
		{
			extraSize = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(g, font, false, out needBitmap);
		}

		bool ILegendItemCollection.GetHighlightArgs (Chart chart, int index, HighlightEventArgs args)
		{
			AxisSection axisSection = this[index];
			return ((IHighlightObject)axisSection).IsHighlight(chart, null, args);
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				return this;
			}
		}

		#endregion
	}
	
	/// <summary>
	/// Base for cursors that move an axis position through an IDataArray, reading at most
	/// m_endlessInterval entries and skipping hidden values. Derived classes supply TransformValue
	/// to grow a value that trails the data.
	/// </summary>
	internal abstract class AxisDataCursor
	{
		protected double unitStep;
		protected Axis ownerAxis;
		
		private IDataArray m_dataArray;
		private double m_vMinSave;
		private int m_dataArrayIndex;
		private double m_vMin;
		private bool m_hasData;
		private int m_endlessInterval;

		protected abstract double TransformValue (double value);

		public AxisDataCursor (Axis a, IDataArray dataArray, int endlessInterval)
		{
			m_dataArray = dataArray;
			ownerAxis = a;
			m_endlessInterval = endlessInterval;
			InitializeData();
		}

		/// <summary>
		/// Moves the target minimum up by deltaAdvance and consumes entries up to it, returning the
		/// count consumed. Example: data 0,1,2,5 from index 0, m_vMin 0, step 1: entries 0 and 1
		/// are consumed, 2 stops the scan, the index becomes 2, and the result is 1 going forward
		/// or 2 otherwise.
		/// </summary>
		protected double AdvanceCursor (bool forward, double deltaAdvance, ref double vMin)
		{
			int count, deltaIndex;
			double v, value, inc;
			bool atEnd;

			if (!m_hasData)
			{
				return deltaAdvance;
			}

			count = m_endlessInterval;

			if (m_dataArrayIndex >= count)
			{
				vMin = m_vMinSave = m_vMin;
				return deltaAdvance;
			}

			v = m_vMin;
			deltaIndex = 0;
			vMin = m_vMin;
			m_vMin += deltaAdvance;
			// A tolerance of one millionth of the step absorbs floating-point error when comparing
			// data to the target.
			inc = deltaAdvance / 1000000;
			atEnd = false;

			while (true)
			{
				value = m_dataArray[m_dataArrayIndex + deltaIndex];

				if (!DataValues.IsHiddenValue(value))
				{
					v = value;

					if (v > m_vMin + inc)
					{
						// The very first entry is already beyond the target, so m_vMin is grown
						// with TransformValue until it reaches that entry within the tolerance,
						// rather than returning with nothing consumed.
						if (deltaIndex != 0)
						{
							break;
						}

						while (v > m_vMin + inc)
						{
							m_vMin = TransformValue (m_vMin);
						}
					}
				}

				deltaIndex++;

				if (m_dataArrayIndex + deltaIndex >= count)
				{
					atEnd = true;
					break;
				}
			}

			// All remaining entries were read: the index moves past the end either way, and m_vMin
			// takes the last visible value.
			if (atEnd)
			{
				if (Math.Abs(v - m_vMin) > inc)
				{
					deltaIndex++;
				}
				else
				{
					m_dataArrayIndex++;
				}

				m_vMin = v;
			}

			m_dataArrayIndex += deltaIndex;
			m_vMinSave = m_vMin;

			return forward ? deltaIndex - 1 : deltaIndex;
		}

		protected void InitializeData ()
		{
			m_dataArrayIndex = 0;

			if (m_dataArray != null)
			{
				m_hasData = m_dataArray.HasData;
			}
			else
			{
				m_hasData = false;
			}
		}

		/// <summary>
		/// Repositions the cursor at the entry given by index minus deltaAdvance and returns the
		/// first visible value from there on.
		/// </summary>
		protected double SeekValue (double index, double deltaAdvance)
		{
			int count;

			if (!m_hasData)
			{
				return index;
			}

			// The cast truncates, so index 3.7 with deltaAdvance 1 starts at entry 2.
			m_dataArrayIndex = (int)(index - deltaAdvance);
			m_vMin = m_dataArray[m_dataArrayIndex];
			count = m_endlessInterval;

			while (DataValues.IsHiddenValue(m_vMin))
			{
				m_dataArrayIndex++;

				// Only hidden values remain, so the cursor switches to no-data mode with a unit
				// step and the axis minimum.
				if (m_dataArrayIndex >= count)
				{
					m_hasData = false;
					unitStep = 1d;
					return ownerAxis.Min;
				}

				m_vMin = m_dataArray[m_dataArrayIndex];
			}

			return m_vMin;
		}

		protected double GetEffectiveValue (double vIn)
		{
			if (!m_hasData)
			{
				return vIn;
			}

			// With data, the value aligned by the last AdvanceCursor call replaces the input.
			return m_vMinSave;
		}

		public bool HasData ()
		{
			return m_hasData;
		}
	}
}
