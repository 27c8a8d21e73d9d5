/*
 * Draws a funnel or pyramid chart from a single series: each visible point becomes a stacked slice
 * of a pyramid or cone whose height comes from the point's share of the series total. The host
 * supplies an ambient object through SetAmbient, and property setters use it to ask for a repaint.
 * Persisted settings go through one Serialize routine that both loads and saves. Paint walks the
 * points in an order set by the view angle and the Inverted flag, computes each slice's vertical
 * extent, hands it to the 3D engine, and then draws labels or runs hit detection.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries 
{
	/// <summary>
	///  Pyramid gallery. The classic example of Pyramid gallery is the funnel chart.
	/// </summary>
	[DesignerSerializer ("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3754.18536", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Pyramid : IGalleryType, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// These defaults must match the default values passed to Serialize and the DefaultValue
		/// attributes.
		/// </summary>
		public Pyramid ()
		{
			_faces = 4;
			_separation = 5;
		}

		#region Gallery Interface Implementation
		void IRequiresAmbient.SetAmbient (IAmbient ambient) { _ambient = ambient; }
		/// <summary>
		/// The same ref calls serve loading and saving, so the order and default values of the keys
		/// must stay in step. DistributeHeight is only read or written for file version 9 and
		/// later.
		/// </summary>
		void IPersistable.Serialize (bool bLoading, IPersistBase file)
		{
			file.Serialize ("Faces", ref _faces, 4);
			file.Serialize ("Shadow2D", ref _shadow2D, false);
			file.Serialize ("Conic", ref _conic, false);
			file.Serialize ("Inverted", ref _inverted, false);
			file.Serialize ("Separation", ref _separation, 5);
			if (file.FileVersion >= 9) 
				file.Serialize ("DistributeHeight", ref _distributeHeight, false);
		}
		void IGalleryType.Reset()
		{
		}
		int IGalleryType.GetNumSeries (int gallery)
		{
			return 1;
		}		
		GalleryProp IGalleryType.GetProperties (int gallery)
		{
			return	GalleryProp.OneSeries | GalleryProp.NoDetect | GalleryProp.Percentage |
					GalleryProp.NoCluster | GalleryProp.AcumSeries;
		}
		/// <summary>
		/// Only Highlight is answered, and it reuses the pie gallery's per-point attributes; every
		/// other attribute returns null.
		/// </summary>
		object IGalleryType.GetAttr(int gallerym, GalleryAttribute attr, object obj, PaintMarkBase paintMark)
		{
			switch (attr)
			{
                case GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Pie, obj);

			}
			return null;
		}
		/// <summary>
		/// Slices are sized by area by default: the chart is a triangle with area = usableHeight *
		/// width / 2, and a slice reaching depth h from the apex covers h² / (2 * height/width).
		/// That gives h = sqrt(2 * A * areaProp). For example, height 200, width 100, separation 0
		/// and a cumulative share of one half give A = 5000 and h = sqrt(20000) ≈ 141.
		/// </summary>
		void IGalleryType.Paint (int gallery, PaintMarkBase paintMark, out int passes, out int iZOrder)
		{
			passes = 1;
			iZOrder = 0;

			PercLabelInfo pli;
			paintMark.InitPercentageLabel (out pli);

			// for faster access

			IData data = paintMark.m_scaleInfo.m_data;

			int points = data.Points;
			Rectangle rc = paintMark.m_rcChart;
			// The depth offset is taken off the width and the top so the 3D extrusion stays inside
			// the chart rectangle.
			rc.Width -= paintMark.m_scaleInfo.m_zDesp;
			rc.Y += paintMark.m_scaleInfo.m_zDesp;
			rc.Height -= paintMark.m_scaleInfo.m_zDesp;
			int areaHeight = rc.Height;
			int areaWidth = rc.Width;

			// The gaps between slices are removed before computing area, so the separations do not
			// distort the proportions.
			double area = ((double) areaHeight - (double) (this._separation * (points - 1))) * rc.Width / 2.0;
			double areaProp = (double) areaHeight / (double) areaWidth;
			Face borderEffect = (Face)((int)Face.SmoothingMask | (int)paintMark.m_attributesThis.borderEffect);

			if (!paintMark.IsFlag (AttributesFlags.Show3D))
				borderEffect |= Face.NoShadows;
			if (this._separation != 0)
				borderEffect |= Face.Top | Face.Bottom;

			int signedHeight, sign, baseY, startY;

			// baseY is the apex edge (top normally, bottom when inverted), and sign is the
			// direction from the apex toward the wide end.
			if (this._inverted) 
			{
				signedHeight = -areaHeight;
				sign = -1;
				baseY = rc.Bottom;
				startY = rc.Y;
			} 
			else 
			{
				signedHeight = areaHeight;
				sign = 1;
				baseY = rc.Y;
				startY = rc.Bottom;
			}

			Point3D pta = default (Point3D);
			Point3D ptb = default (Point3D);
			pta.x = rc.Left;
			// These starting values are offset by one separation, so the first forward step lands
			// pta.y exactly on baseY. The first backward step lands ptb.y exactly on startY.
			pta.y = startY + sign * this._separation;
			pta.z = 0;
			ptb.x = rc.Right;
			ptb.y = baseY - sign * this._separation;
			ptb.z = paintMark.m_scaleInfo.m_zMax;
			bool detected = false;
			int xCenter = (rc.Right + rc.Left) / 2;

			// Drawing runs back to front: the points are walked in reverse when the view angle and
			// the inversion agree. In that case each slice is measured from the area still left
			// instead of from the accumulated area.
			if ((paintMark.m_engine3D.AngleX > 90) == this._inverted) 
			{ // Toggle output direction
				paintMark.m_pointSign = -1;
				paintMark.m_currentPoint = paintMark.m_firstPoint = points - 1;
				paintMark.m_lastPoint = 0;
			} 
			else 
			{
				paintMark.m_pointSign = 1;
				paintMark.m_currentPoint = paintMark.m_firstPoint = 0;
				paintMark.m_lastPoint = points - 1;
			}

			// A flat chart always uses four faces; the Faces setting only applies in 3D.
			int faces = paintMark.IsFlag (AttributesFlags.Show3D) ? this._faces : 4;

			for (int n = 0; n < points; n++) 
			{
				paintMark.BeginLoop();

				// Zero and hidden values get no slice, so they take up no height.
				if (paintMark.m_dMarkerValue == 0.0 || DataValues.IsHiddenValue (paintMark.m_dMarkerValue))
					continue;

				int cy;
				if (paintMark.m_pointSign >= 0) 
				{
					if (this._distributeHeight) 
						cy = (int) (Math.Abs (paintMark.m_dValue) / paintMark.m_dTotalSeries * areaHeight);
					else 
					{
						double dAreaMax = paintMark.m_dAcumMax * area / paintMark.m_dTotalSeries;
						cy = (int) Math.Sqrt (Math.Abs (2*dAreaMax*areaProp));
					}
					// Each slice starts one separation past the end of the previous slice.
					pta.y = ptb.y + sign * this._separation;
					ptb.y = baseY + sign * cy;
				} 
				else 
				{
					if (this._distributeHeight) 
						cy = areaHeight - (int) (paintMark.m_dAcumMax / paintMark.m_dTotalSeries * areaHeight);
					else 
					{
						double dAreaLeft = area - paintMark.m_dAcumMax*area/paintMark.m_dTotalSeries;
						cy = (int) Math.Sqrt (Math.Abs (2*dAreaLeft*areaProp));
					}
					ptb.y = pta.y - sign * this._separation;
					pta.y = baseY + sign * cy;
				}

				// This is the distance from the slice's far edge to the chart edge on the wide
				// side, passed to the engine together with signedHeight.
				int flatVisibility = this._inverted ? rc.Y - ptb.y : rc.Bottom - ptb.y;
				Flag3D flag = Flag3D.None;

				if (!paintMark.IsFlag (AttributesFlags.Show3D) && !this._shadow2D)
					flag |= Flag3D.NoShadow;
				if (paintMark.IsFlag (AttributesFlags.InternalBorder))
					flag |= Flag3D.InternalBorder;

				paintMark.SelectPoint (paintMark.m_currentSeries, paintMark.m_currentPoint, false);
				paintMark.CreateGDIObjects (true);
				paintMark.SelectSeriesPointUIObject (paintMark.m_currentSeries, paintMark.m_currentPoint);

				Face face = borderEffect;
				// The final slice is always closed at top and bottom, even when the separation is
				// zero.
				if (n == points - 1)
					face |= Face.Top | Face.Bottom;

				if (this._conic) 
				{
					paintMark.m_engine3D.Cone (paintMark.m_gx, pta, ptb, paintMark.m_brushFill, paintMark.m_penBorder, null, face, flag, 
						signedHeight, flatVisibility);
				} 
				else 
				{
					paintMark.m_engine3D.Pyramid (paintMark.m_gx, pta, ptb, paintMark.m_brushFill, paintMark.m_penBorder, null, face, flag, 
						signedHeight, flatVisibility, faces);
				}

				double dMarkerValueByArea = paintMark.m_dMarkerValue / paintMark.m_dTotalSeries;

				// In detection mode the loop stops at the first slice that is hit, and passes is
				// set to zero below.
				if (paintMark.m_bDetecting) 
				{
					if (paintMark.DetectCheck()) 
					{
						detected = true;
						break;
					}
				}
				else if (paintMark.m_attributesThis.pointLabels.visible)
					this.paintLabel (paintMark, ref pli, areaWidth, areaHeight, ref pta, ref ptb, xCenter, baseY, dMarkerValueByArea);

				paintMark.EndLoop (0, 1);
			}

			if (detected) 
			{
				passes = 0;
				iZOrder = 0;
			} 
			else 
			{
				// The slices are drawn as one pass over the series, so the point count is reduced
				// by points - 1 and the current point is moved to the last one.
				paintMark.m_nValues -= (points - 1);
				paintMark.m_currentPoint = paintMark.m_lastPoint;
			}
		}
		#endregion Gallery Interface Implementation

		#region Private graphic routines
		/// <summary>
		/// Places a point label on the slice's top edge, bottom edge or middle (swapped when
		/// inverted). Horizontally it sits at the centre or on the sloped side.
		/// </summary>
		private void paintLabel (PaintMarkBase paintMark, ref PercLabelInfo addLabel, int areaWidth, int areaHeight, ref Point3D pta, ref Point3D ptb, int xCenter, int endY, double dMarkerValueByArea) 
		{
			Point3D ptPos = default (Point3D);

			StringAlignment alignment = paintMark.m_attributesThis.pointLabels.alignment;
			StringAlignment lineAlignment = paintMark.m_attributesThis.pointLabels.lineAlignment;

			// In 3D the horizontal alignment is forced to Near.
			if (paintMark.IsFlag (AttributesFlags.Show3D)) 
				alignment = StringAlignment.Near;

			switch (lineAlignment)
			{
				case StringAlignment.Near:
					ptPos.y = this._inverted ? ptb.y : pta.y;
					break;
				case StringAlignment.Far:
					ptPos.y = this._inverted ? pta.y : ptb.y;
					break;
				default:
					ptPos.y = (pta.y + ptb.y) / 2;
					break;
			}

			if (alignment == StringAlignment.Center) 
				ptPos.x = xCenter;
			else 
			{
				// This gives the pyramid's half width at ptPos.y, because the width grows linearly
				// from the apex at endY. For example, a width of 100, a height of 200 and a point
				// 100 pixels from the apex give cx = 100 * 50 / 200 = 25.
				int cx = DrawingHelper.MultiplyDivide (ptPos.y - endY, areaWidth / 2, areaHeight);
				// Inversion flips the sign of cx, so the side test is flipped too so that Near and
				// Far keep their on-screen meaning.
				bool farSide = this._inverted ? alignment == StringAlignment.Near : alignment == StringAlignment.Far;

				if (farSide)
					ptPos.x = xCenter - cx;
				else
					ptPos.x = xCenter + cx;

				// The label is pulled inward from the slope edge by half the label height.
				if (alignment == StringAlignment.Far)
					ptPos.x -= paintMark.m_cyLabel / 2;
				else
					ptPos.x += paintMark.m_cyLabel / 2;
			}

			// The label is anchored at mid-depth before projecting it to screen coordinates.
			ptPos.z = paintMark.m_scaleInfo.m_zMax / 2;

			Point pt = paintMark.m_engine3D.Project (ref ptPos);
			string text = paintMark.GetPercentageLabel (addLabel, dMarkerValueByArea);
			text = paintMark.GetAxisLabelFromEvent (paintMark.m_axisY, text);

			// DrawText is disposed right after painting and is never kept beyond this call.
			DrawText dt = new DrawText (paintMark.m_attributesThis.pointLabels.textColor, alignment, lineAlignment,
				(paintMark.m_attributesThis.pointLabels.richText) ? DrawTextStyles.RichText : DrawTextStyles.None);

			paintMark.PaintPointLabel (dt, text, pt);
			dt.Dispose();
		}
		#endregion

		#region Auxiliary functions
		/// <summary>
		/// Does nothing until SetAmbient has supplied an ambient, so setters used before that only
		/// store values.
		/// </summary>
		private void invalidate()
		{
			if (_ambient != null)
				_ambient.Repaint (RepaintFlags.RecalcMaximum | RepaintFlags.FormatAxes | RepaintFlags.Invalidate);
		}
		public override string ToString()
		{
			return "Pyramid";
		}
		#endregion

		#region Properties

		/// <summary>
		/// Specifies the number of horizontal faces that make up the pyramid.
		/// The higher the number the more round the pyramid appears.
		/// </summary>
		/// <remarks>
		/// When DistributeHeight is false the sides of the pyramid are of different heights and the pyramid points have equivalent areas.
		/// </remarks>
		[
		EldevexDescription ("Pyramid.Faces"),
		DefaultValue(4),
		NotifyParentProperty(true)
		]
		public int Faces 
		{
			get { return _faces; }
			// Values below 3 are clamped, so 2 or 0 become 3.
			set { _faces = Math.Max (value, 3); invalidate ();}
		}

        /// <summary>
        /// Turns on second shadow effect for Pyramid gallery, displaying an drop shadow on the
        /// floor.
        /// </summary>
        /// <example>
        /// Enabling the Shadow2D option:
        /// <code lang="CS" source=".\Galleries\Source\Doc_Galleries_Pyramid.Shadow2D.cs"/>
        /// </example>
        [
        NotifyParentProperty(true),
		EldevexDescription ("Pyramid.Shadow2D"),
		DefaultValue(false)
        ]
		public bool Shadow2D
		{
			get	{return _shadow2D;}
			set	{_shadow2D = value; invalidate ();}
		}

		/// <summary>
		/// The chart is inverted, it starts small and finishes large.
		/// </summary>
		[
		EldevexDescription ("Pyramid.Inverted"),
		NotifyParentProperty(true),
		DefaultValue(false)
		]
		public bool Inverted 
		{
			get { return this._inverted; }
			set { this._inverted = value; this.invalidate(); }
		}

		/// <summary>
		/// Pyramid units are shaped like cones, but using the Faces property you can create shapes that range from a triangle
		/// to a cylinder.
		/// </summary>
        /// <example>
        /// Using the Conic property:
        /// <code lang="CS" source=".\Galleries\Source\Doc_Galleries_Pyramid.Conic.cs"/>
        /// </example>
		[
		EldevexDescription ("Pyramid.Conic"),
		NotifyParentProperty(true),
		DefaultValue(false)
		]
		public bool Conic 
		{
			get { return this._conic; }
			set { this._conic = value; invalidate (); }
		}

		/// <summary>
		/// Distance between the pyramids in pixels.
		/// </summary>
		[
		EldevexDescription ("Pyramid.Separation"),
		NotifyParentProperty(true),
		DefaultValue(5)
		]
		public int Separation 
		{
			get { return this._separation; }
			// This value is not range-checked; it is subtracted once per gap from the usable
			// height in Paint.
			set { this._separation = value; this.invalidate (); }
		}

		/// <summary>
		/// Specifies whether pyramids should be equal height or of equal area.
		/// </summary>
		[
		NotifyParentProperty(true),
		EditorBrowsable (EditorBrowsableState.Never),
		Browsable (false),
		DefaultValue(false)
		]
		public bool DistributeHeight
		{
			get	{return _distributeHeight;}
			set	{_distributeHeight = value; invalidate ();}
		}
		#endregion Properties
		#region Members
		/// <summary>
		/// This is set only through IRequiresAmbient.SetAmbient and is used only by invalidate.
		/// </summary>
		private IAmbient _ambient;
		private int _faces;
		private bool _shadow2D;
		private bool _conic;
		private bool _inverted;
		private int _separation;
		private bool _distributeHeight;
		#endregion Members
	}
}
