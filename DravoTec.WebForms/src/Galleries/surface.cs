/*
 * Renders a 3D surface gallery. Each cell between neighboring points of neighboring series becomes
 * a quadrilateral, cut into horizontal bands one value step high, with one fill color per band.
 * Bands can be outlined (grid lines) or marked along their boundaries (contour lines). Paint runs
 * once per series and point and keeps earlier screen positions in xValueForPoly and yValuePrev, so
 * a cell is drawn once its four corners are known. FindStep supplies the band height both to
 * painting and to the legend members, which list one item per band with its value range and color.
 * The band count, color blender and cloned pen are set up at the start of a pass, and Reset
 * releases the pen after the last series of the last point.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	#region Surface Gallery
	/// <summary>
	/// Surface Gallery
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3754.18536", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Surface :
		DravoTec.WebForms.Internal.IGalleryType,
		DravoTec.WebForms.Internal.IRequiresAmbient,
		DravoTec.WebForms.Internal.IPersistable,
		DravoTec.WebForms.Internal.ILegendItemCollection
	{
		IAmbient					m_Ambient = null;
		/// <summary>
		/// One slot per series (seriesCount + 1 entries), holding the screen x and pixel y of that
		/// series' latest point; y is -1 when that point was not painted.
		/// </summary>
		Point[]						xValueForPoly = null;
		/// <summary>
		/// The y a slot held before the previous Paint call overwrote it; it becomes the hPrev
		/// corner of the next cell.
		/// </summary>
		int							yValuePrev;
		ColorBlender				colorBlender;
		/// <summary>
		/// Number of value bands, ceil((maxY - minY) / step), fixed on the first Paint call of a
		/// pass.
		/// </summary>
		int							moveTo;
		/// <summary>
		/// Clone of the border pen, made only when grid or contour lines are on; all bands share it
		/// and Reset releases it.
		/// </summary>
		Pen							m_Pen = null;
		string						myToString = null;
		/// <summary>
		/// Positive means a step set through Step; zero or negative means FindStep derives the step
		/// and stores it negated.
		/// </summary>
		double						m_step;
		/// <summary>
		/// Explicit band colors; null or empty means the color blender is used instead.
		/// </summary>
		Color[]						m_colors;
		bool						m_showContourLines = false;
		bool						m_showGridLines = false;

		/// <summary>
		/// The constructor.
		/// </summary>
		public Surface()
		{
		}
		#region IRequiresAmbient

		/// <summary>
		/// Stores the ambient that supplies default colors, the global Y axis for the legend and
		/// repaint requests.
		/// </summary>
		void
			DravoTec.WebForms.Internal.IRequiresAmbient.SetAmbient
			(IAmbient ambient)
		{
			this.m_Ambient = ambient;
		}

		#endregion
		#region IPersistable

		/// <summary>
		/// The same persist object reads or writes both line flags and the color array, with false
		/// and null as their defaults.
		/// </summary>
		void
			DravoTec.WebForms.Internal.IPersistable.Serialize
			(bool writing, IPersistBase persist)
		{
			persist.Serialize("ShowContourLines", ref this.m_showContourLines, false);
			persist.Serialize("ShowGridLines", ref this.m_showGridLines, false);
			this.m_colors = (Color[])persist.Serialize( "Colors", this.m_colors, null,
				ObjFlags.IsPersistableArray );
		}
		#endregion

		#region IGalleryType

		/// <summary>
		/// Disposes and clears the cloned pen so the next pass clones a fresh one.
		/// </summary>
		void
			DravoTec.WebForms.Internal.IGalleryType.Reset
			()
		{
			if (m_Pen != null)
			{
				m_Pen.Dispose();
				m_Pen = null;
			}
		}

		/// <summary>
		/// Always asks for a single series, whatever total is passed.
		/// </summary>
		int
			DravoTec.WebForms.Internal.IGalleryType.GetNumSeries
			(int totalSeries)
		{
			return 1;
		}

		/// <summary>
		/// Both flag sets are identical except that No3D is left out only when plotChart is 10.
		/// </summary>
		GalleryProp
			DravoTec.WebForms.Internal.IGalleryType.GetProperties
			(int plotChart)
		{
			if (plotChart == 10)
				return GalleryProp.MustCluster | GalleryProp.NoDetect | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoMulti |
					GalleryProp.NoClip | GalleryProp.ConnectedZAxis | GalleryProp.CustomLegend;
			else
				return GalleryProp.MustCluster | GalleryProp.NoDetect | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.No3D | GalleryProp.NoMulti |
					GalleryProp.NoClip | GalleryProp.ConnectedZAxis | GalleryProp.CustomLegend;
		}

		/// <summary>
		/// A designer string is kept for ToString; every attribute except DesignObject yields null.
		/// </summary>
		object
			DravoTec.WebForms.Internal.IGalleryType.GetAttr
			(int type, GalleryAttribute attribute, object object_value,
			PaintMarkBase Q)
		{
			switch (attribute)
			{
			case GalleryAttribute.DesignString: // Used in the designer
				myToString = object_value as string;
				break;
			case GalleryAttribute.DesignObject: // Used in the designer
				return new SineWaveGalleryDesign();
			}
			return null;
		}

		/// <summary>
		/// A cell is drawn only once this series has a previous point and the neighboring series
		/// has stored its values, so the first series and the first point only fill slots.
		/// </summary>
		void
			DravoTec.WebForms.Internal.IGalleryType.Paint
			(int type, PaintMarkBase Q,
			out int seriesObjectsPerPoint, out int excludeAreas)
		{
			int xValue;
			int yValue;
			int _seriesDirection;

			// The slot array is reallocated only when the series count changes. Example: minY 0,
			// maxY 47 and step 10 give ceil(4.7) = 5 bands.
			if (Q.m_bFirst)
			{
				// Create the array to hold the points
				if (xValueForPoly == null || xValueForPoly.Length != Q.m_scaleInfo.m_seriesCount + 1)
					xValueForPoly = new Point[Q.m_scaleInfo.m_seriesCount + 1];

				double d = FindStep(Q.m_axisY, Q.m_minY, Q.m_maxY);
	
				moveTo = (int)Math.Abs(Math.Ceiling((Q.m_maxY - Q.m_minY) / d));
			}

			// Colors and pen are prepared once, at series 0 of the first point, before any cell is
			// drawn.
			if (Q.m_currentSeries == 0 && Q.m_currentPoint == Q.m_firstPoint)
			{
				SetColors(Q.m_attributesThis.color, Q.m_attributesThis.alternateColor, moveTo);
				if (ShowGridLines || ShowContourLines)
					m_Pen = (Pen)Q.m_penBorder.Clone();
				else
					m_Pen = null;
			}

			// A y of -1 marks an unpainted point, so DrawPolygon3D skips every cell that touches
			// it.
			xValue = Q.m_p3DMarker.x;
			if (Q.m_bPaint)
				yValue = Q.m_xyValue;
			else
				yValue = -1;

			// The direction follows the order in which series are walked, so the current series
			// minus the direction is the series filled just before this one.
			if (Q.m_bPaint && Q.m_currentSeries != Q.m_firstSeries && Q.m_currentPoint != Q.m_firstPoint)
			{
				if (Q.m_lastSeries >= Q.m_firstSeries)
					_seriesDirection = 1;
				else
					_seriesDirection = -1;

				// Corners passed: the current point, this series' previous point, yValuePrev from
				// the call before, and the neighboring series' current point.
				DrawPolygon3D(Q, xValue, xValueForPoly[Q.m_currentSeries].X, yValue, xValueForPoly[Q.m_currentSeries].Y,
					yValuePrev, xValueForPoly[Q.m_currentSeries - _seriesDirection].Y);
			}

			// yValuePrev must be read before the slot is overwritten, because the next call uses
			// it as its hPrev corner.
			yValuePrev = xValueForPoly[Q.m_currentSeries].Y;
			xValueForPoly[Q.m_currentSeries].X = xValue;
			xValueForPoly[Q.m_currentSeries].Y = yValue;

			seriesObjectsPerPoint = 1;
			excludeAreas = 0;

			// After the last series of the last point, the cloned pen is disposed.
			if (Q.m_currentSeries == Q.m_lastSeries && Q.m_currentPoint == Q.m_lastPoint)
			{
				((IGalleryType)this).Reset();
			}
		}

		/// <summary>
		/// Fills one cell band by band. Corner 0 (previous point) and corner 3 (current point) lie
		/// on the front z plane. Corners 1 and 2 sit at the same x on the back plane, at the
		/// neighboring series' heights.
		/// </summary>
		private void DrawPolygon3D(PaintMarkBase Q, int xCurr, int xPrev, int yCurr, int yPrev, int hPrev, int hCurr)
		{
			IEngine3D iEngineA;
			Point3D[] surfaceCorners;	// 3D coordinates of the four corners
			Point3D[] allCorners;		// Corners of the clipped polygon
			Brush polyBrush;
			Pen polyPen;
			Pen contourPen;
			double step, stepAx;
			int stepPix, prevPix;
			int ptStep;
			int count;
			int zFront, zBack;
			int _seriesDirection;
			bool isSaddle;
			Color currentC;

			// No visible points in the polygon
			if (yCurr == -1 || yPrev == -1 || hPrev == -1 || hCurr == -1)
				return;

			iEngineA = Q.m_engine3D;
			surfaceCorners = new Point3D[4];
			allCorners = new Point3D[8];

			if (Q.m_lastSeries >= Q.m_firstSeries)
				_seriesDirection = 1;
			else
				_seriesDirection = -1;

			// zBack is offset against the series direction by zDist + zDist / seriesCount + 1; for
			// example, zDist 100 and 4 series give 100 + 25 + 1 = 126.
			zFront = Q.m_p3DMarker.z + DrawingHelper.MultiplyDivide(Q.m_zDist, Q.m_currentSeries, Q.m_scaleInfo.m_seriesCount);
			zBack = zFront - _seriesDirection * (Q.m_zDist + Q.m_zDist / Q.m_scaleInfo.m_seriesCount + 1);

			surfaceCorners[0].x = xPrev;
			surfaceCorners[0].y = yPrev;
			surfaceCorners[0].z = zFront;
			surfaceCorners[1].x = xPrev;
			surfaceCorners[1].y = hPrev;
			surfaceCorners[1].z = zBack;
			surfaceCorners[2].x = xCurr;
			surfaceCorners[2].y = hCurr;
			surfaceCorners[2].z = zBack;
			surfaceCorners[3].x = xCurr;
			surfaceCorners[3].y = yCurr;
			surfaceCorners[3].z = zFront;

			// Opposite corners both above or both below the other two
			if (surfaceCorners[0].y > surfaceCorners[1].y && surfaceCorners[0].y > surfaceCorners[3].y &&
				surfaceCorners[2].y > surfaceCorners[1].y && surfaceCorners[2].y > surfaceCorners[3].y)
				isSaddle = true;
			else if (surfaceCorners[0].y < surfaceCorners[1].y && surfaceCorners[0].y < surfaceCorners[3].y &&
				surfaceCorners[2].y < surfaceCorners[1].y)
				isSaddle = surfaceCorners[2].y < surfaceCorners[3].y;
			else
				isSaddle = false;

			// The band limits start at the axis minimum and its pixel; each loop pass raises the
			// upper limit by one step.
			Axis axis = Q.m_axisY;
			double minY = Q.m_minY;
			double maxY = Q.m_maxY;
			step = FindStep(axis, minY, maxY);
			stepPix = Q.m_minYPix;
			stepAx = minY;
			// The blender is restarted for every cell before the loop takes one color per band.
			StartColorBlender();
			for (ptStep = 0; ptStep < moveTo; ptStep++)
			{
				currentC = GetColors(ptStep);
				polyBrush = new SolidBrush(currentC);

				// With grid lines, each clipped band is outlined with the shared cloned pen;
				// otherwise the outline uses the fill color, so no edges show.
				if (ShowGridLines)
					polyPen = m_Pen;
				else
					polyPen = new Pen(polyBrush);

				// Contour lines apply only without grid lines, because the outlines already show
				// the band edges.
				if (ShowContourLines && !ShowGridLines)
					contourPen = m_Pen;
				else
					contourPen = null;

				// Clamping stops the last band at maxY: with minY 0, maxY 47 and step 10, the
				// fifth band ends at 47, not 50.
				stepAx += step;
				if (stepAx > maxY)
					stepAx = maxY;

				prevPix = stepPix;
				stepPix = axis.ValueToPixel(Q.m_scaleInfo, stepAx);
				// The lower pixel limit starts one pixel past the previous band's upper limit.
				prevPix++;

				// Corner 1 is set again on each band because the second triangle overwrites it.
				if (isSaddle)
				{
					// Split the cell in two triangles
					surfaceCorners[1].x = xPrev;
					surfaceCorners[1].y = hPrev;
					surfaceCorners[1].z = zBack;
					// The first triangle uses corners 0, 1 and 2; a count of zero means no part of
					// it falls in this band, so nothing is drawn.
					count = Renderer3D.ClipPolygon(surfaceCorners, allCorners, stepPix, prevPix, 3);
					if (count != 0)
					{
						iEngineA.Polygon3D(Q.m_gx, allCorners, count, polyBrush, polyPen);
						DrawContourLine(Q.m_gx, iEngineA, allCorners, count, prevPix, contourPen);
					}

					// In the second triangle, corner 1 takes corner 3's position, giving corners
					// 0, 3 and 2, so both triangles share the 0-2 diagonal.
					surfaceCorners[1].x = xCurr;
					surfaceCorners[1].y = yCurr;
					surfaceCorners[1].z = zFront;
					count = Renderer3D.ClipPolygon(surfaceCorners, allCorners, stepPix, prevPix, 3);
					if (count != 0)
					{
						iEngineA.Polygon3D(Q.m_gx, allCorners, count, polyBrush, polyPen);
						DrawContourLine(Q.m_gx, iEngineA, allCorners, count, prevPix, contourPen);
					}
				}
				else
				{
					count = Renderer3D.ClipPolygon(surfaceCorners, allCorners, stepPix, prevPix, 4);
					if (count != 0)
					{
						iEngineA.Polygon3D(Q.m_gx, allCorners, count, polyBrush, polyPen);
						DrawContourLine(Q.m_gx, iEngineA, allCorners, count, prevPix, contourPen);
					}
				}

				// The shared cloned pen is not disposed here, because Reset releases it.
				polyBrush.Dispose();
				if (!ShowGridLines)
					polyPen.Dispose();
			}
		}

		/// <summary>
		/// Strokes each edge of a clipped band polygon that lies wholly on pixel row heightSize,
		/// the band's lower limit, so only the line between two bands is drawn.
		/// </summary>
		private void DrawContourLine(DravoTec.WebForms.Internal.IGraphicsEx iGraphicsA,
			DravoTec.WebForms.Internal.IEngine3D m_engine3D, Point3D[] allCorners, int count, int heightSize,
			Pen drawPen)
		{
			if (!ShowContourLines || ShowGridLines)
				return;

			for (int k = 0; k < count; k++)
			{
				// The index wraps to 0 so the closing edge, from the last vertex back to the
				// first, is tested too.
				int m = (k + 1) % count;
				if (allCorners[m].y == allCorners[k].y && allCorners[k].y == heightSize)
					m_engine3D.DrawLine(iGraphicsA, drawPen,
						allCorners[m].x, allCorners[m].y, allCorners[m].z,
						allCorners[k].x, allCorners[k].y, allCorners[k].z);
			}
		}

		/// <summary>
		/// True when no explicit colors are set, so the bands are colored by the blender.
		/// </summary>
		bool UseColorBlender
		{
			get
			{
				return ((m_colors == null) || (m_colors.Length == 0)) ? true : false;
			}
		}

		/// <summary>
		/// Builds a blender of count colors from the first color to the second. When the second is
		/// empty, AdjustBrightness of the first is used instead. Nothing happens when explicit
		/// colors are set.
		/// </summary>
		private void SetColors(Color fistC, Color secondC, int count)
		{
			if (UseColorBlender)
			{
				if (secondC.IsEmpty)
					secondC = DrawingHelper.AdjustBrightness(fistC, 0f);
				colorBlender = new ColorBlender(fistC, secondC, count);
			}
		}

		private void StartColorBlender()
		{
			if (UseColorBlender)
				colorBlender.StartBlending();
		}

		/// <summary>
		/// With explicit colors, the index wraps over the array (3 colors and band 4 give
		/// m_colors[1]), and an empty entry falls back to the ambient default for that position.
		/// Otherwise the index is ignored and the blender's next color is returned.
		/// </summary>
		private Color GetColors(int index)
		{
			Color currC = Color.Empty;
			if (UseColorBlender)
				return colorBlender.NextColor();

			currC = m_colors[(index) % m_colors.Length];
			if (currC.IsEmpty)
				currC = m_Ambient.GetDefaultSeriesColor((index) % m_colors.Length);
			return currC;
		}

		/// <summary>
		/// A positive m_step is returned as is. Otherwise the axis step is used, or a tenth of the
		/// range when that is not positive (min 0, max 50 gives 5). This value is stored negated,
		/// so Step reports 0 and the value is derived again on the next call.
		/// </summary>
		private double FindStep(Axis axis, double min, double max)
		{
			if (m_step <= 0)
			{
				m_step = -axis.CurrentStep;
				if (m_step >= 0)
					m_step = -Math.Abs((max - min) / 10);
			}
			return Math.Abs(m_step);
		}

		#endregion

		#region ILegendItemCollection


		/// <summary>
		/// Legend items are listed only when this instance is the ambient's global gallery type.
		/// </summary>
		bool
			DravoTec.WebForms.Internal.ILegendItemCollection.ShowInLegend
		{
			get
			{
				return (m_Ambient != null && m_Ambient.GlobalAttributes.galleryType == this);
			}
		}

		/// <summary>
		/// The band count uses axis Max and Min; GetRange only supplies the range that FindStep may
		/// need.
		/// </summary>
		int
			DravoTec.WebForms.Internal.ILegendItemCollection.CountVisible
			()
		{
			Axis axis = m_Ambient.GlobalAttributes.axisY;
			double minY, maxY;

			axis.GetRange(out minY, out maxY, true);
			double step = FindStep(axis, minY, maxY);
			return (int)Math.Ceiling((axis.Max - axis.Min) / step);
		}

		bool
			DravoTec.WebForms.Internal.ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return false;
			}
		}

		bool
			DravoTec.WebForms.Internal.ILegendItemCollection.DrawLine
			(PaintMarkBase Q)
		{
			return false;
		}

		/// <summary>
		/// Sets the item range to band indexes count - 1 down to 0, reversed when firstToLast. The
		/// current series starts one step before the first, so NextItem's first increment lands on
		/// it. The blender's end colors swap with the order.
		/// </summary>
		void
			DravoTec.WebForms.Internal.ILegendItemCollection.BeforeLoop
			(PaintMarkBase Q, bool firstToLast,
			bool same, ref bool wrapLabel)
		{
			int count = ((ILegendItemCollection)this).CountVisible();

			wrapLabel = true;

			Q.m_firstSeries = count - 1;
			Q.m_lastSeries = 0;

			if (firstToLast)
			{
				DrawingHelper.SwapInts(ref Q.m_firstSeries, ref Q.m_lastSeries);
			}

			PaintMarkBase _this = Q;
			int _seriesDirection;

			if (firstToLast)
				_seriesDirection = 1;
			else
				_seriesDirection = -1;
		
			_this.m_seriesSign = _seriesDirection;
			Q.m_currentSeries = Q.m_firstSeries - Q.m_seriesSign;
			Q.SelectSeries(0);

			if (firstToLast)
				SetColors(Q.m_attributesThis.color, Q.m_attributesThis.alternateColor, count);
			else
				SetColors(Q.m_attributesThis.alternateColor, Q.m_attributesThis.color, count);
		}

		void
			DravoTec.WebForms.Internal.ILegendItemCollection.AfterLoop
			(PaintMarkBase Q)
		{
		}

		/// <summary>
		/// Returns false once the last band has been listed. Each item shows a band's lower and
		/// upper value, each padded to the longer formatted axis limit: Min 0, step 10 and band 2
		/// give 20 - 30.
		/// </summary>
		bool
			DravoTec.WebForms.Internal.ILegendItemCollection.NextItem
			(PaintMarkBase Q, bool measureOnly, out string leftPart,
			out string rightPart, out ILegendBoxItem keyLegend,
			out int itemNo)
		{
			leftPart = rightPart = null;
			keyLegend = null;
			itemNo = -1;

			if (Q.m_currentSeries != Q.m_lastSeries)
			{
				Q.m_currentSeries += Q.m_seriesSign;
				itemNo = Q.m_currentSeries;
				Axis axis = Q.m_axisY;
				double step = FindStep(axis, Q.m_minY, Q.m_maxY);
				ValueFormat vfFormat = axis.GetActiveValueFormat();
				StringBuilder sb = new StringBuilder();

				int maxLength = Math.Max(vfFormat.FormatNumber(axis.Max).Length, vfFormat.FormatNumber(axis.Min).Length);

				double val = axis.Min + step * (Q.m_currentSeries);
				string strVal = vfFormat.FormatNumber(val);
				strVal = strVal.PadLeft(maxLength, ' ');
				sb.Append(strVal);
				sb.Append(" - ");
				val = axis.Min + step * (Q.m_currentSeries + 1);
				strVal = vfFormat.FormatNumber(val);
				strVal = strVal.PadLeft(maxLength, ' ');
				sb.Append(strVal);
				rightPart = sb.ToString();
				// The legend key gets no marker and the band's color before CreateGDIObjects is
				// called.
				Q.m_attributesThis.markerShape = MarkerShape.None;
				Q.m_attributesThis.color = GetColors(Q.m_currentSeries);
				Q.CreateGDIObjects(true);				

				return true;
			}
			return false;
		}

		/// <summary>
		/// The width is measured on a string of 9s twice the length of the longest formatted axis
		/// limit, plus the separator.
		/// </summary>
		Size
			DravoTec.WebForms.Internal.ILegendItemCollection.GetTextExtent
			(DravoTec.WebForms.Internal.IGraphicsEx iGraphicsA, Font font, out bool wide, out Size kls)
		{
			kls = Size.Empty;

			Axis axis = m_Ambient.GlobalAttributes.axisY;
			ValueFormat vfFormat = axis.GetActiveValueFormat();
			int maxLength = Math.Max(vfFormat.FormatNumber(axis.Max).Length, vfFormat.FormatNumber(axis.Min).Length);
			string strVal = (string.Empty).PadLeft(maxLength * 2, '9');
			strVal += " - ";
			wide = true;
			return iGraphicsA.MeasureString(strVal, font).ToSize();
		}

		bool
			DravoTec.WebForms.Internal.ILegendItemCollection.GetHighlightArgs
			(Chart Chart, int itemNo, DravoTec.WebForms.Internal.Highlight.HighlightEventArgs args)
		{
			return false;
		}

		DravoTec.WebForms.Internal.ILabelCollection
			DravoTec.WebForms.Internal.ILegendItemCollection.Labels
		{
			get
			{
				return null;
			}
		}

		#endregion

		private void Repaint()
		{
			Repaint(RepaintFlags.Data3D);
		}

		/// <summary>
		/// Every request adds FullRepaint; without an ambient, nothing happens.
		/// </summary>
		private void Repaint(RepaintFlags flags)
		{
			if (m_Ambient != null)
				m_Ambient.Repaint(flags | RepaintFlags.FullRepaint);
		}

		/// <summary>
		/// Returns a string that describes the gallery type.
		/// </summary>
		/// <returns>A description for this gallery.</returns>
		public override string ToString()
		{
			return myToString != null ? myToString : "Surface";
		}

		#region public properties

		/// <summary>
		/// Use this property to specify if contour lines must be drawn.
		/// </summary>
		[EldevexDescription("Surface.ShowContourLines"),
		NotifyParentProperty(true),
		DefaultValue(false)
		]
		public bool ShowContourLines
		{
			get
			{
				return this.m_showContourLines;
			}
			// Changing either line flag requests a 3D data repaint.
			set
			{
				m_showContourLines = value;
				Repaint();
			}
		}

		/// <summary>
		/// Use this property to specify if grid lines must be drawn.
		/// </summary>
		[EldevexDescription("Surface.ShowGridLines"),
		NotifyParentProperty(true),
		DefaultValue(false)
		]
		public bool ShowGridLines
		{
			get
			{
				return this.m_showGridLines;
			}
			set
			{
				m_showGridLines = value;
				Repaint();
			}
		}

		/// <summary>
		/// Use this property to specify the color to be used with this Gallery.
		/// </summary>
		[DefaultValue(null),
		Browsable(false),
		TypeConverter(typeof(ColorArrayConverter))]
		public Color[] Colors
		{
			get
			{
				return m_colors;
			}
			// A non-null array is copied, so later changes to the caller's array do not reach the
			// gallery.
			set
			{
				if (value == null)
					m_colors = null;
				else
				{
					m_colors = new Color[value.Length];
					value.CopyTo(m_colors, 0);
				}
				this.Repaint(RepaintFlags.Attributes | RepaintFlags.Data);
			}
		}

		/// <summary>
		/// Use this property to specify the step distance between tendency lines. It
		/// they are not specified, the step will be (max - min)/10 .
		/// </summary>
		[EldevexDescription("Surface.Step"),
		NotifyParentProperty(true)
		]
		public double Step
		{
			// A derived, negative step is reported as 0.
			get
			{
				if (!(m_step < 0))
				{
					return m_step;
				}
				return 0;
			}
			set
			{
				m_step = value;
				Repaint(RepaintFlags.Attributes | RepaintFlags.Data);
			}
		}

		/// <summary />
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStep()
		{
			// Only a step set to a positive value is serialized.
			return this.m_step > 0;
		}
		#endregion
	}
	#endregion
}
