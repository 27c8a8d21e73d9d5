/*
 * Enumerates an axis's points as legend entries and exposes the public properties that set up its
 * scaling, labels, scrolling and customization. Legend drawing calls BeforeLoop to set the point
 * range and direction on the PaintMarkBase. It then calls NextItem until it returns false, and
 * then AfterLoop. GetTextExtent sizes the legend text from the same sources NextItem reads:
 * Labels, KeyLabels, shared X data, or a numbered mask from the string table. Most setters store a
 * field and call Repaint with flags saying what to recompute, and the label, grid-line, section
 * and format objects are created on first get.
 */
#define SERVER

using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;
using Rectangle=System.Drawing.Rectangle;
using StringTrimming=System.Drawing.StringTrimming;

namespace DravoTec.WebForms
{
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, 
		IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		#region ILegendItemCollection implementation
		/// <summary>
		/// Sets the cursor fields that NextItem reads. With scroller, the range is the visible
		/// window that starts at the scroll position, so a scroll position of 10 with 5 marks gives
		/// points 10 to 14. Otherwise the range covers all points, from 0 to count-1.
		/// </summary>
		void ILegendItemCollection.BeforeLoop(PaintMarkBase markItem, bool normalLoop, bool scroller, ref bool registerMarks)
		{
			if(scroller)
			{
				markItem.m_firstPoint = markItem.m_scaleInfo.m_nScrollPos;
				markItem.m_lastPoint = markItem.m_firstPoint + markItem.m_scaleInfo.m_nNumMark - 1;
			}
			else
			{
				markItem.m_firstPoint = 0;
				markItem.m_lastPoint = markItem.m_scaleInfo.m_pointCount - 1;
			}
			// For normalLoop the ends are swapped and the step becomes -1, so the loop runs from
			// the highest index down. For example, 0..9 becomes first 9 and last 0.
			if(normalLoop)
				DrawingHelper.SwapInts(ref markItem.m_firstPoint, ref markItem.m_lastPoint);
			markItem.m_pointSign = normalLoop ? -1 : 1;
			// The cursor starts one step before the first point, so the first increment in
			// NextItem lands on m_firstPoint. With first 9 and sign -1, the cursor starts at 10.
			// With zero points the cursor already equals the last point, so NextItem yields
			// nothing.
			markItem.m_currentPoint = markItem.m_firstPoint - markItem.m_pointSign;
		}
		void ILegendItemCollection.AfterLoop(PaintMarkBase markItem)
		{
		}
		/// <summary>
		/// Advances one point and fills in its legend key and text. It returns false once the
		/// cursor has reached the last point, leaving the outputs null and index -1.
		/// </summary>
		bool ILegendItemCollection.NextItem(PaintMarkBase markItem, bool normalLoop, out string key, out string text, out ILegendBoxItem legendItem, out int index)
		{
			key = null;
			text = null;
			legendItem = null;
			index = -1;
			if(markItem.m_currentPoint == markItem.m_lastPoint)
				return false;
			markItem.m_currentPoint += markItem.m_pointSign;
			index = markItem.m_currentPoint;
			// The point is selected and its GDI objects created before its attributes are read, so
			// the marker shape and flags below belong to this point.
			markItem.SelectPoint(-1, markItem.m_currentPoint, false);
			markItem.SelectPointUIObject(markItem.m_currentPoint);
			markItem.CreateGDIObjects(false);
			// Uses a rectangle marker when the gallery type has no marker, or when 3D is shown for
			// any gallery other than Scatter.
			if((markItem.m_dwTypeProp & GalleryProp.Marker) == 0 ||
				(markItem.IsFlag(AttributesFlags.Show3D) && markItem.m_attributesThis.gallery != Gallery.Scatter))
				markItem.m_attributesThis.markerShape = MarkerShape.Rect;
			// Text comes first from Labels, then from the shared X value formatted by the active
			// value format, then from the key label, and last from the numbered mask.
			if(HasLegends)
				text = labels[markItem.m_currentPoint];
			else
				if(HasSharedData(markItem.m_scaleInfo))
					text = GetActiveValueFormat().FormatNumber(markItem.m_scaleInfo.m_data.X[markItem.m_currentPoint]);
			if(HasKeyLegends)
				key = keyLabels[markItem.m_currentPoint];
			if(text == null)
				text = key;
			if(text == null)
			{
				// The mask takes a 1-based number, so point index 4 is formatted with 5. When
				// there is no key label, the key also becomes "5".
				text = string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Values"), markItem.m_currentPoint + 1);
				if(key == null)
					key = (markItem.m_currentPoint + 1).ToString(Ambient.Culture);
			}
			return true;
		}
		/// <summary>
		/// Returns the extent of the main text and puts the key column's extent in smaller. Smaller
		/// is the key labels' extent if they exist, empty when Labels or shared data supply the
		/// text, and otherwise the measured integer part of dataMax.
		/// </summary>
		Size ILegendItemCollection.GetTextExtent(DravoTec.WebForms.Internal.IGraphicsEx graph, Font font, out bool larger, out Size smaller)
		{
			if(HasKeyLegends)
				smaller = keyLabels.GetTextExtent(graph, font, true, out larger);
			else
				if(HasLegends || HasSharedData(Ambient.ScaleInfo))
					smaller = Size.Empty;
				else
				{
					larger = true;
					smaller = graph.MeasureString(((int) dataMax).ToString(Ambient.Culture), font).ToSize();
				}
			// When both label collections exist, this call overwrites the larger value set by the
			// key-label call above.
			if(HasLegends)
				return labels.GetTextExtent(graph, font, true, out larger);
			if(HasSharedData(Ambient.ScaleInfo))
			{
				larger = false;
				return MeasureLabels(graph, font, true);
			}
			larger = true;
			// The mask is measured with the integer part of dataMax as a sample number for the
			// numbered entries.
			return graph.MeasureString(string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Values"), (int) dataMax), font).ToSize();
		}
		/// <summary>
		/// A legend entry is resolved to its point index across all series (-1). Immediate is ORed
		/// in, so mode bits that are already set stay set.
		/// </summary>
		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			args.Resolver = new SeriesPointResolver(chart, -1, index);
			args.Mode |= HighlightModes.Immediate;
			return true;
		}
		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				// Prefers the labels field, then keyLabels. When both are null, it falls back to
				// the public Labels property, which creates a collection, so this getter can
				// allocate.
				ILabelCollection result = labels != null ? labels : keyLabels;
				if(result == null)
					result = Labels;
				return result;
			}
		}
		#endregion
		#region Public properties
		#region Properties in design time
		#region General
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ValueFormat DataFormat
		{
			// Created on first access with the Ambient current at that moment.
			get
			{
				if(altValueFormat == null)
					altValueFormat = new ValueFormat(this.Ambient);
				return altValueFormat;
			}
		}
		#endregion
		#region Scaling
		[EldevexDescription("Axis.ScaleUnit"),DefaultValue(1.0),NotifyParentProperty(true)]
		public double ScaleUnit
		{
			get{return barWidth;}
			set
			{
				// Zero is replaced by 1, so setting 0 reads back as 1. Negative values are kept as
				// given.
				barWidth = value != 0 ? value : 1;
				Repaint(repaintFlags | RepaintFlags.Legends | RepaintFlags.Scale);
			}
		}
		#endregion
		#endregion
		#region Properties in design & runtime
		#region Scaling
		[EldevexDescription("Axis.Step"),DefaultValue(0.0),NotifyParentProperty(true)]
		public double Step
		{
			get
			{
				// In design mode an automatic step reads as 0, matching the default the designer
				// shows.
				if(IsAutoStep && Ambient != null && Ambient.DesignMode)
					return 0;
				return labelAngle2;
			}
			set
			{
				labelAngle2 = value;
				// A negative value is stored but triggers no repaint.
				if(value >= 0)
					Repaint(RepaintFlags.Legends |  RepaintFlags.Scale);
			}
		}
		[EldevexDescription("Axis.MinorStep"),DefaultValue(0.0),NotifyParentProperty(true)]
		public double MinorStep
		{
			get
			{
				// In design mode a value that is not positive reads as 0.
				if(baseOffset <= 0 && Ambient != null && Ambient.DesignMode)
					return 0;
				return baseOffset;
			}
			set
			{
				baseOffset = value;
				Repaint(RepaintFlags.Legends |  RepaintFlags.Scale);
			}
		}
		[EldevexDescription("Axis.LogBase"),DefaultValue(0.0),NotifyParentProperty(true)]
		public double LogBase
		{
			get{return logBase;}
			set
			{
				logBase = value;
				// Adds the Optimize flag on top of the scale and legend flags.
				Repaint(repaintFlags | RepaintFlags.Legends |  RepaintFlags.Scale | RepaintFlags.Optimize);
			}
		}
		#endregion
		#region Appearance
		[NotifyParentProperty(true),EldevexDescription("Axis.Font")]
		public Font Font
		{
			// Stored through ambientFont, which resolves the font against Ambient on each get.
			get{return ambientFont.Get(Ambient);}
			set
			{
				ambientFont.Set(value);
				Repaint(repaintFlags | RepaintFlags.Scale);
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisStyles Style
		{
			set
			{
				this.styles = value;
				Repaint(repaintFlags | RepaintFlags.Legends |  RepaintFlags.Scale | RepaintFlags.ComputePosState);
			}
			get{return styles;}
		}
		#endregion
		#region Random access panel
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PixelsPerUnit
		{
			// The getter returns the calculated value, while the setter writes autoScrollExtent,
			// the field that AutoScroll tests. Any nonzero value set here therefore makes
			// AutoScroll read true.
			get{return calculatedPixelsPerUnitValue;}
			set
			{
				this.autoScrollExtent = value;
				Repaint(RepaintFlags.Legends |  RepaintFlags.Scale);
			}
		}
		[EldevexDescription("Axis.AutoScroll"),DefaultValue(false),NotifyParentProperty(true)]
		public bool AutoScroll
		{
			get{return autoScrollExtent != 0;}
			set
			{
				// Turning the option on keeps an existing extent and uses 40 only when none is
				// set. Turning it off clears the extent to 0.
				if(!value)
					autoScrollExtent = 0;
				else
					if(autoScrollExtent == 0)
						autoScrollExtent = 40;
				Repaint(repaintFlags | RepaintFlags.Scale);
			}
		}
		#endregion
		#region Labeling
		[EldevexDescription("Axis.LabelValue"),DefaultValue(1.0),NotifyParentProperty(true)]
		public double LabelValue
		{
			get{return labelSpacing;}
			set
			{
				// Zero is replaced by 1, as in ScaleUnit.
				labelSpacing = value != 0 ? value : 1;
				Repaint(repaintFlags | RepaintFlags.Legends |  RepaintFlags.Scale);
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection Labels
		{
			get
			{
				if(labels == null)
					labels = CreateLabels();
				return (LabelCollection)labels;
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection KeyLabels
		{
			get
			{
				if(keyLabels == null)
					keyLabels = CreateLabels();
				return (LabelCollection)keyLabels;
			}
		}
		[NotifyParentProperty(true),EldevexDescription("Axis.LabelAngle")]
		public short LabelAngle
		{
			set
			{
				labelAngle = value;
				// The angle is normalized through GeometryMath before the ManualAngle style is
				// cleared.
				GeometryMath.NormalizeAngle(ref labelAngle);
				styles &= ~AxisStyles.ManualAngle;
				Repaint(repaintFlags | RepaintFlags.Scale | RepaintFlags.ComputePosState);
			}
			get{return labelAngle;}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoScale
		{
			get{return HasStyle(AxisStyles.AutoScale);}
			set{SetStyle(AxisStyles.AutoScale, value);}
		}
		[DefaultValue(false),NotifyParentProperty(true),EldevexDescription("Axis.Notify")]
		public bool Notify
		{
			get{return HasStyle(AxisStyles.Notify);}
			set
			{
				SetStyle(AxisStyles.Notify, value);
				Repaint();
			}
		}
		[NotifyParentProperty(true),DefaultValue(0),EldevexDescription("Axis.FirstLabel")]
		public int FirstLabel
		{
			get{return firstLabel;}
			set
			{
				firstLabel = value;
				Repaint(RepaintFlags.Scale);
			}
		}
		[EldevexDescription("Axis.Staggered"),NotifyParentProperty(true)]
		public bool Staggered
		{
			get{return HasStyle(AxisStyles.Show2Levels);}
			set
			{
				SetStyle(AxisStyles.Show2Levels, value);
				// Clears ManualAngle as well, so the label angle is worked out again for the
				// two-level layout.
				styles &= ~AxisStyles.ManualAngle;
				Repaint(repaintFlags | RepaintFlags.Legends |  RepaintFlags.Scale | RepaintFlags.ComputePosState);
			}
		}
		[EldevexDescription("Axis.Inverted"),NotifyParentProperty(true),DefaultValue(false)]
		public bool Inverted
		{
			get{return HasStyle(AxisStyles.Inverted);}
			set
			{
				// When minValue is not double.MaxValue and the order of min and max disagrees with
				// the requested direction, NormalizeRanges runs before the flag changes.
				if(minValue != double.MaxValue && (
					(value && minValue < maxValue) ||
					(!value && minValue > maxValue)))
				{
					NormalizeRanges();
				}
				SetStyle(AxisStyles.Inverted, value);
				// Requests a full rebuild, including data, layout, position and a restart, rather
				// than only a scale repaint.
				Repaint(RepaintFlags.Invalidate | RepaintFlags.Layout | RepaintFlags.Position | RepaintFlags.Data | RepaintFlags.Scale | RepaintFlags.NeedsRestart);
			} 
		}
		#endregion
		#region Positioning
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Separation
		{
			get{return separation;}
			set
			{
				separation = value;
				Repaint(repaintFlags | RepaintFlags.Scale);
			}
		}
		#endregion
		#region Line
		[NotifyParentProperty(true),EldevexDescription("Axis.Line"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content),PersistenceMode(PersistenceMode.InnerProperty)]
		public Line Line
		{
			get{return axisLine;}
		}
		#endregion
		#region Scroll bar
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollPosition
		{
			get{return firstVisibleLabel;}
			set
			{
				// Negative positions clamp to 0. Setting the same value returns early without a
				// repaint.
				int val = value;
				if(val < 0)
					val = 0;
				if(val == firstVisibleLabel)
					return;
				firstVisibleLabel = val;
				// While RepaintDisable is nonzero, the position is only stored, and the scroll
				// range update and repaint are skipped.
				if(RepaintDisable == 0)
				{
					UpdateScrollRange(Ambient.ScaleInfo);
					Repaint(RepaintFlags.Legends |  RepaintFlags.Scale);
				}
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollSize
		{
			get
			{
				// The getter updates the scale info first so that scrollSize is current, which
				// means reading this property has side effects.
				Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return scrollSize;
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				// Without Ambient, the answer comes from the isVertical field.
				if(Ambient == null)
					return !this.isVertical;
				return IsHorizontal(Ambient.ScaleInfo);
			}
		}
		#endregion
		#region Customization
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[] CustomSteps
		{
			get{return customSteps;}
			set
			{
				// Stores a copy of the array, so later changes to the caller's array do not affect
				// the axis. The getter returns the internal array, and edits made through it
				// trigger no Repaint.
				if(value == null)
					customSteps = null;
				else
				{
					customSteps = new double[value.Length];
					value.CopyTo(customSteps, 0);
				}
				Repaint(RepaintFlags.Legends |  RepaintFlags.Scale);
			}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double LineSpacing
		{
			set
			{
				heightFactor = value;
				Repaint(repaintFlags | RepaintFlags.Scale);
			}
			get{return heightFactor;}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxSizePercentage
		{
			set
			{
				// The value is stored in decimals.
				decimals = value;
				Repaint(repaintFlags | RepaintFlags.Scale);
			}
			get{return decimals;}
		}
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StringTrimming LabelTrimming
		{
			set
			{
				trimming = value;
				Repaint(RepaintFlags.Scale);
			}
			get{return trimming;}
		}
		[EldevexDescription("Axis.CustomGridLines"),Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(UITypeEditor)),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CustomGridLineCollection CustomGridLines
		{
			get
			{
				// Created on first access with Ambient and this axis as the owner.
				if(customGridLines == null)
					customGridLines = new CustomGridLineCollection(Ambient, this);
				return customGridLines;
			}
		}
		[NotifyParentProperty(true),EldevexDescription("Axis.Sections"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content),PersistenceMode(PersistenceMode.InnerProperty),Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(UITypeEditor))]
		public AxisSectionCollection Sections
		{
			get
			{
				// Created on first access with Ambient and this axis as the owner.
				if(sections == null)
					sections = new AxisSectionCollection(Ambient, this);
				return sections;
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
