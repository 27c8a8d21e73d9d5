/*
 * Builds per-paint state from a chart and draws it. The full constructor copies the chart's global
 * attributes, adjusts them to what the gallery supports, and picks the 3D renderer and highlight
 * flags. PaintChart then validates the data and draws the background. It then draws the axes, the
 * series or their labels, or a message instead. Axis parts that must lie on top are drawn after
 * the series. Shared fields such as m_scaleInfo, m_engine3D and m_attributes link the steps, so
 * the constructor must finish before any painting.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security.Permissions;

using DravoTec.WebForms;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		/// <summary>
		/// Sets only the graphics wrapper, paint bar and highlight state, so m_chart and
		/// m_scaleInfo stay unset and chart-dependent members cannot be used.
		/// </summary>
		public MarkerPainter(IGraphicsEx gx)
		{
			m_gx = gx;
			m_wPaintBar = PaintBar.Data;
			m_highlightState = HighlightState.Normal;
		}

		/// <summary>
		/// Chains to the full constructor with detection off and the 3D resize on; the graphics
		/// wrapper is assigned only after that constructor has run.
		/// </summary>
		public MarkerPainter(Chart ch, IGraphicsEx gx)
			: this(ch, false, true)
		{
			m_gx = gx;
		}

		public MarkerPainter(Chart ch, bool bDetecting, bool bResize3D)
		{
			m_chart = ch;
			m_chart = ch;
			m_culture = m_chart.Culture;
			m_scaleInfo = m_chart.ScaleInfo;
			m_engine3D = m_scaleInfo.m_engine3D;
			m_wPaintBar = PaintBar.Data;
			m_bDetecting = bDetecting;
			if (m_scaleInfo.m_bUseXData)
				m_flags |= PaintMarkFlags.UseXData;
			m_nDepth = m_scaleInfo.m_nDepth;
			m_nSideBySide = m_scaleInfo.m_nSideBySide;
			m_highlightManager = ch.Highlight;
			m_highlightState = HighlightState.Normal;
			// Detection turns highlighting off; otherwise the manager's mode is kept only when its
			// On bit is set.
			if (bDetecting)
				m_modeHighlight = Internal.Highlight.HighlightModes.None;
			else
			{
				m_modeHighlight = m_highlightManager.Mode;
				if ((m_modeHighlight & Internal.Highlight.HighlightModes.On) == 0)
					m_modeHighlight = Internal.Highlight.HighlightModes.None;
				else
				{
					// The same info object goes to all three resolver queries, and each query adds
					// its own flag independently; the highlighted series is read from it right
					// after the series query.
					Internal.Highlight.IHighlightResolver resolver = m_highlightManager.Resolver;
					m_highlightInfo = new Internal.Highlight.SeriesPointInfo();

					if (Internal.Highlight.Highlightable.No != resolver.CanHighlight(Internal.Highlight.HighlightType.Series, m_highlightInfo))
					{
						m_flags |= PaintMarkFlags.HighlightSeries;
						m_highlightedSeries = m_highlightInfo.Series;
					}

					if (Internal.Highlight.Highlightable.No != resolver.CanHighlight(Internal.Highlight.HighlightType.Point, m_highlightInfo))
					{
						m_flags |= PaintMarkFlags.HighlightPoint;
					}

					if (Internal.Highlight.Highlightable.No != resolver.CanHighlight(Internal.Highlight.HighlightType.SeriesPoint, m_highlightInfo))
					{
						m_flags |= PaintMarkFlags.HighlightMarker;
					}
				}
			}
			// The attribute setup below runs only while the counter is at one; any later count
			// returns with just the highlight fields set.
			++m_nValidated;
			if (m_nValidated > 1)
				return;
			// Working on a clone keeps the gallery adjustments below from altering the chart's own
			// global attributes.
			m_attributes = m_chart.GlobalAttributes.Clone();
			m_currentAttributes = m_attributesThis = m_attributes;
			m_attributesThis.markerSize = (short)m_scaleInfo.LogicalToPhysical(m_attributesThis.markerSize);
			// An empty label colour falls back to the ambient Label3D colour.
			m_attributesThis.pointLabels.textColor = ResolveColor(ElementColor.Label3D, m_attributes.pointLabels.textColor);
			m_nDepthVal					= m_chart.View3D.Depth;
			m_rotatedView				= m_chart.View3D.Rotated;
			m_dwTypeExVal				= m_chart.ExtraStyle;
			// The original mask is kept because m_dwMultiMask can be narrowed later in detection
			// mode.
			m_originalMultiMask			= m_chart.GlobalAttributes.multiMask;
			m_dwMultiMask				= m_originalMultiMask;
			ApplyGalleryType(m_attributes.typeProp);
			// Panes are used only when the chart has panes to serialize and the gallery draws
			// axes; one PaneState is kept per pane.
			m_panes = (m_chart.ShouldSerializePanes() && (m_dwTypeProp & GalleryProp.Axis) != 0) ? m_chart.Panes : null;
			if (m_panes != null)
				m_paneStates = new PaneState[m_panes.Count];
			if ((m_dwTypeProp & GalleryProp.Horz) == 0)
				m_attributes.flags &= ~(AttributesFlags.Horizontal);
			if ((m_dwTypeProp & GalleryProp.No3D) != 0)
				m_attributes.flags &= ~(AttributesFlags.Show3D);
			Attributes3D attributes3D2 = m_chart.View3D;
			// A rotated view in a gallery that forbids 3D views is replaced by default enabled 3D
			// attributes that are not rotated.
			if ((m_dwTypeProp & GalleryProp.No3DView) != 0 && m_rotatedView)
			{
				attributes3D2 = new Attributes3D(null);
				attributes3D2.Enabled = true;
				m_engine3D = new Renderer3D(attributes3D2);
				m_rotatedView = false;
			}
			bool flagMulti = IsMulti(MultiFlag.Gallery);
			// Clustering is cleared for flat axis galleries or NoCluster galleries. It is forced
			// for MustCluster galleries only without a multi-gallery axis chart, stacking or
			// multi-stacking.
			if ((!IsFlag(AttributesFlags.Show3D) && (m_dwTypeProp & GalleryProp.Axis) != 0) ||
				(m_dwTypeProp & GalleryProp.NoCluster) != 0)
				m_attributes.flags &= ~(AttributesFlags.Cluster);
			else if ((m_dwTypeProp & GalleryProp.MustCluster) != 0 &&
				(!flagMulti || (m_dwTypeProp & GalleryProp.Axis) == 0) &&
				m_attributes.stacked == Stacked.No && !m_scaleInfo.m_multiStacked)
				m_attributes.flags |= AttributesFlags.Cluster;
			if (!flagMulti)
			{
				if ((m_dwTypeProp & GalleryProp.Stacked) == 0)
					m_attributes.stacked = Stacked.No;
				if ((m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
					m_attributes.flags |= AttributesFlags.Horizontal;
				// Contour is drawn as a straight top-down 3D view with no perspective. Depth
				// scales with the aspect ratio: a 400x200 control gives roughly 100*400/200 = 200.
				if (m_attributes.gallery == Gallery.Contour)
				{
					attributes3D2 = new Attributes3D(null);
					attributes3D2.Enabled = true;
					attributes3D2.AngleX = 90;
					attributes3D2.AngleY = 0;
					attributes3D2.Perspective = 0;
					attributes3D2.Rotated = m_rotatedView = true;
					m_engine3D = new Renderer3D(attributes3D2);
					m_attributes.flags |= AttributesFlags.Show3D | AttributesFlags.Cluster;
					if (m_scaleInfo.m_rcControl.Height != 0)
						m_nDepthVal = DrawingHelper.MultiplyDivide(100, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
					m_contourView = true;
				}
			}
			// Checked after all flag changes, so any renderer chosen above is replaced by a
			// disabled one when 3D ended up off.
			if ((m_attributes.flags & AttributesFlags.Show3D) == 0)
			{
				m_rotatedView = false;
				m_engine3D = Renderer3D.CreateDisabled();
			}
			// Hit detection draws without shadows, without per-series galleries and in monochrome.
			if (bDetecting)
			{
				if (m_engine3D.Shadow != Shadow.None)
				{
					// The shadow-free renderer starts from the chosen 3D attributes and keeps
					// their enabled state.
					Attributes3D attributes = attributes3D2.e();
					attributes.Shadow = Shadow.None;
					attributes.Enabled = attributes3D2.Enabled;
					m_engine3D = new Renderer3D(attributes);
				}
				m_dwMultiMask &= ~(MultiFlag.Gallery);
				m_dwTypeExVal |= ChartStyles.Monochrome;
			}
			// Must follow the final Show3D and renderer choice, since Resize3D depends on both.
			if (bResize3D)
				this.Resize3D();
			m_axesStyle = ch.AxesStyle;
			m_axisX = m_attributes.axisX;
			m_axisY = m_attributes.axisY;
			// Linear approximation of X applies only when the X axis lacks the NonLinear flag.
			m_bLinearApproximationX = (m_axisX.Flags & AxisFlags.NonLinear) == 0;
			m_bUseXValueForAssignPointAttr = (m_axisX.Flags & AxisFlags.PointAttr) != 0;
		}

		/// <summary>
		/// Returns true only when there is no license error, the chart is not serializing, there is
		/// at least one series and one point, and the gallery is consistent. The message text is
		/// filled only when useGraphics is set.
		/// </summary>
		private bool TryValidate(bool useGraphics, out string text)
		{
			text = null;
			if (m_chart.HasLicenseError)
			{
				if (!useGraphics)
					return false;

				string argument;
				string key = m_chart.GetLicenseStatus(out argument);
				text = m_chart.GetStringFromTable(key);
				// The table string is a format pattern only when the license status supplies an
				// argument.
				if (argument != null)
					text = string.Format(m_culture, text, argument);
				return false;
			}

			if (m_chart.IsSerializing || m_scaleInfo.m_seriesCount == 0 || m_scaleInfo.m_pointCount == 0)
			{
				if (useGraphics)
					text = m_chart.GetStringFromTable("NoData");
				return false;
			}

			if ((m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) == 0)
				return true;

			if (useGraphics)
				text = m_chart.GetStringFromTable("GalleryInconsistency");
			return false;
		}

		private bool IsValid()
		{
			string text;
			return this.TryValidate(false, out text);
		}

		/// <summary>
		/// nNumMark is set to the mark count plus the scroll position only for axis galleries with
		/// data; otherwise it stays 0.
		/// </summary>
		internal void PaintChart(IFrame frame, PaintBar wPaintBarStart, out int nNumMark)
		{
			nNumMark = 0;
			string licenseText;
			bool bHasData = TryValidate(true, out licenseText);

			if ((m_wPaintBar & PaintBar.Background) != 0)
				DrawBar(m_wPaintBar, frame.Background, bHasData, frame.Origin);
			// The background is already drawn at this point, so these early exits still leave it
			// painted.
			if (IsStyle(ChartStyles.PaintNoChart))
				return;
			if (m_scaleInfo.m_rcChart.right <= m_scaleInfo.m_rcChart.left) return;
			if (m_scaleInfo.m_rcChart.bottom <= m_scaleInfo.m_rcChart.top) return;
			m_chart.PrepareGraphics(m_gx);
			if ((wPaintBarStart & PaintBar.Punched) != 0)
				m_gx.Smooth = SmoothFlags.Antialias | SmoothFlags.ComplexStripes | SmoothFlags.Patterns;

			AxisPaint axisPaint = AxisPaint.None;
			bool bAxisData = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			bool isShow3D = IsFlag(AttributesFlags.Show3D);
			bool isOK = false;
			// The scale is initialized only when data is valid, and it is released at the end only
			// in that case.
			bool bScaleInitialized = bHasData ? InitializeScale(bAxisData) : false;

			string message = ((ILicense)m_chart.License).Message;
			CustomPaintEventArgs cpeArgs = new CustomPaintEventArgs(m_gx.Graphics,
				m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
			m_chart.OnPrePaint(cpeArgs);
			// A pre-paint handler that sets Handled skips all built-in drawing, but the post-paint
			// event and the footers still run.
			if (!cpeArgs.Handled)
			{
				if (bHasData)
				{
					axisPaint = this.PaintAxes(isShow3D, bAxisData);
					isOK = true;
					if (bAxisData)
					{
						this.PaintChart();
						nNumMark = m_scaleInfo.m_nNumMark + m_scaleInfo.m_nScrollPos;
					}
					else
						this.DrawSeriesLabels();
				}
				else if (m_chart.CanPaint(m_gx) && !m_chart.License.IsLocalAccess(false))
				{
					this.DrawMessage(m_chart.Font, licenseText);
					// Clearing the message stops the footer strip from repeating what DrawMessage
					// just showed.
					message = null;
				}
			}

			if (isOK)
				this.PaintAxisLayers(isShow3D, bAxisData, axisPaint);
			if (bScaleInitialized)
				this.ReleaseResources();
			m_chart.OnPostPaint(cpeArgs);

			if (message != null && !m_chart.License.IsLocalAccess(true))
			{
				Font font = ((IAmbientDisplay)m_chart).AmbientFont;
				Brush brush = new SolidBrush(
					((IAmbientDisplay)m_chart).GetElementColor(ElementColor.TextBackground));
				Rectangle r = (Rectangle)m_scaleInfo.m_rcControl;
				int fontHeight = font.Height;
				// The footer strip is one font height tall, at the bottom of the control, with
				// centred text.
				r.Y = r.Bottom - fontHeight;
				r.Height = fontHeight;
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				object backup = m_gx.CurrentObject;
				// The current object is cleared during the draw and restored afterwards, so the
				// footer is not tied to whatever element was being drawn.
				m_gx.CurrentObject = null;
				m_gx.DrawString(message, font, brush, r, sf);
				m_gx.CurrentObject = backup;
				brush.Dispose();
			}

			if ((m_chart.License.GetFeatureFlags() & ElementFlags.Option26) != 0)
				DrawVersionFooter(m_gx, m_chart, 0f);
		}

		/// <summary>
		/// Draws the pane adornments and the axes, front grids and titles that lie beneath the
		/// series. It returns the axis parts still to be drawn later. In contour view the panes
		/// draw only their Before part.
		/// </summary>
		private AxisPaint PaintAxes(bool bShow3D, bool bAxisData)
		{
			AxisPaint axCut;
			Rectangle[] margins = m_scaleInfo.GetMarginsArray();
			if (bAxisData && !IsStyle(ChartStyles.OnlyChart))
			{
				m_chart.Panes.PaintAdornments(this, m_chart.PlotAreaBackground, !m_contourView);
				m_chart.AxesX.Draw(this);
				axCut = m_chart.Panes.PaintAxes(this, margins, m_contourView
					? AxisPaint.Before
					: AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);
				axCut |= m_chart.AxesX.Paint(this, margins, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);
				// Axis labels are drawn separately only for clustered 3D charts.
				if (bShow3D && IsFlag(AttributesFlags.Cluster))
					this.DrawAxisLabels();
				this.DrawFrontGrids(bShow3D, true);
			}
			else
				axCut = AxisPaint.None;

			if (m_chart.ShouldSerializeTitles())
				m_chart.Titles.PaintTitles(this, margins);
			if (m_chart.ShouldSerializeExtensions())
				m_chart.Extensions.InvokeExtensionMethod(ExtensionKind.Paint, IPaintXMethod.PaintBefore, new object[] { m_gx, (Rectangle)m_scaleInfo.m_rcControl,
					m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
			return axCut;
		}

		/// <summary>
		/// Draws the layers that must sit above the series. Axes are repainted only when the
		/// deferred flags contain After, with the X axes first and then the panes, and contour
		/// panes get None.
		/// </summary>
		private void PaintAxisLayers(bool bShow3D, bool bAxisData, AxisPaint axCut)
		{
			if (bAxisData)
			{
				this.DrawFrontGrids(bShow3D, false);
				if ((axCut & AxisPaint.After) != 0)
				{
					Rectangle[] margins = m_scaleInfo.GetMarginsArray();
					m_chart.AxesX.Paint(this, margins, axCut);
					m_chart.Panes.PaintAxes(this, margins, m_contourView ? AxisPaint.None : axCut);
				}
				this.DrawRealTimeMarkers();
			}
			if (m_chart.ShouldSerializeExtensions())
				m_chart.Extensions.InvokeExtensionMethod(ExtensionKind.Paint, IPaintXMethod.PaintAfter, new object[] { m_gx, (Rectangle)m_scaleInfo.m_rcControl,
					m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
		}

		/// <summary>
		/// An empty colour means the ambient colour for that element is used.
		/// </summary>
		internal Color ResolveColor(ElementColor type, Color color)
		{
			return (color.IsEmpty ? ((IAmbientDisplay)m_chart).GetElementColor(type) : color);
		}

		/// <summary>
		/// Grows the 3D frame by the wall thickness. With a physical wall of 8 and m_zMax of 100, z
		/// spans -8 to 108. The chart rectangle grows down for a floor, and grows right when
		/// m_x3DSig is not negative and left otherwise.
		/// </summary>
		public void Resize3D()
		{
			if (!IsFlag(AttributesFlags.Show3D))
				return;
			int size = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
			m_engine3D.Resize(ref m_scaleInfo.m_rcControl, -size, m_scaleInfo.m_zMax + size, 1);
			RECT r = m_scaleInfo.m_rcChart;
			if (m_scaleInfo.HasFloor)
				r.bottom += size;
			if (m_scaleInfo.m_x3DSig >= 0)
				r.right += size;
			else
				r.left -= size;
			m_engine3D.SelectView(ref m_scaleInfo.m_rcControl, ref r, -size, m_scaleInfo.m_zMax + size);
		}
	}
}
