/*
 * Draws a single-series line gallery one point per Paint call, keeping the previous visible
 * point's pixel position in instance fields so each call can connect it to the current point.
 * Paint passes the two positions to PaintClipping, which draws one straight segment or, for the
 * Step gallery, a horizontal and a vertical piece, each through DrawLineSegment. DrawLineSegment
 * draws a flat line in 2D or a plane with depth in 3D mode. PaintPointMarker draws each point's
 * marker and label one call late, and Pareto reuses both static helpers.
 */
using DravoTec.WebForms.Internal;
using System.Drawing;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>Gallery with graphs displayed in an 'x' vs 'y' format that supports only one series per chart.</summary>
	public sealed class Line : IGalleryType
	{
		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int nDefSeries)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nDefSeries)
		{
			GalleryProp properties;

			// Only nDefSeries 8 adds ClipStraight; every other value, 1 included, gets the same
			// set without it.
			if(nDefSeries!=8)
			{
				if(nDefSeries!=1)
				{
					properties = GalleryProp.NeedPen|
						GalleryProp.Connected|
						GalleryProp.Horz|
						GalleryProp.Marker|
						GalleryProp.XY|
						GalleryProp.Centered|
						GalleryProp.Axis;
				}
				else
				{
					properties = GalleryProp.NeedPen|
						GalleryProp.Connected|
						GalleryProp.Horz|
						GalleryProp.Marker|
						GalleryProp.XY|
						GalleryProp.Centered|
						GalleryProp.Axis;
				}
			}
			else
			{
				properties = GalleryProp.NeedPen|
					GalleryProp.Connected|
					GalleryProp.Horz|
					GalleryProp.Marker|
					GalleryProp.XY|
					GalleryProp.Centered|
					GalleryProp.Axis|
					GalleryProp.ClipStraight;
			}
			return properties;
		}

		object IGalleryType.GetAttr(int nDefSeries, GalleryAttribute attr, object oValue, PaintMarkBase paint)
		{
			switch(attr)
			{
				case GalleryAttribute.DesignString:
					// ToString returns this value instead of "Line" while it is non-null; a
					// non-string oValue sets it back to null.
					designString = oValue as string;
					return null;

				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Lines, oValue);

				case GalleryAttribute.NumSeriesPaint:
					return null;
			}
			return null;
		}

		/// <summary>
		/// These fields hold the last non-hidden point; m_hasLastPoint stays false until one
		/// exists, so the first point draws no segment.
		/// </summary>
		private int m_xLast, m_yLast;
		private string designString;
		private bool m_hasLastPoint;

		void IGalleryType.Paint(int nDefSeries, PaintMarkBase paint, out int nSkip, out int nGroups)
		{
			int xNew=paint.m_p3DMarker.x;
			int yNew=paint.m_p3DMarker.y;

			// Reset at the first point so the series never connects to a position left over from
			// an earlier pass.
			if(paint.m_currentPoint==paint.m_firstPoint)
				m_hasLastPoint=false;

			if(paint.m_bPaint)
			{
				// Points of another gallery, such as Step, go through PaintClipping even when
				// clipped, because it checks the clip flags for each piece.
				if(paint.m_clippedFlags==Outside.kNone || paint.m_attributesThis.gallery!=Gallery.Lines)
					PaintClipping(paint,xNew,yNew,m_xLast,m_yLast);
			}

			PaintPointMarker(paint,m_xLast,m_yLast,xNew,yNew,!paint.IsFlag(AttributesFlags.Show3D));

			// Hidden points leave the stored position alone, so the next visible point connects to
			// the last visible one.
			if(!paint.m_hidden)
			{
				m_xLast=xNew;
				m_yLast=yNew;
				m_hasLastPoint=true;
			}

			nSkip=0;
			nGroups=1;
		}

		private void PaintClipping(PaintMarkBase paint,int x,int y,int xLast,int yLast)
		{
			if(!m_hasLastPoint)
				return;

			if(paint.m_attributesThis.gallery!=Gallery.Step)
			{
				DrawLineSegment(paint,x,y,xLast,yLast);
				return;
			}

			// Step pieces, e.g. last (10,50) and new (30,20): the else branch draws
			// (30,50)-(10,50) and then (30,20)-(30,50); each piece is skipped if it has zero
			// length or if the clip flag of its end point is set.
			if(x<xLast)
			{
				if(yLast!=y && (paint.m_clippedFlagsLast&Outside.Right)==Outside.kNone)
					DrawLineSegment(paint,xLast,y,xLast,yLast);
				if(xLast!=x && (paint.m_clippedFlags&Outside.Vertical)==Outside.kNone)
					DrawLineSegment(paint,x,y,xLast,y);
			}
			else
			{
				if(xLast!=x && (paint.m_clippedFlagsLast&Outside.Vertical)==Outside.kNone)
					DrawLineSegment(paint,x,yLast,xLast,yLast);
				if(yLast!=y && (paint.m_clippedFlags&Outside.Right)==Outside.kNone)
					DrawLineSegment(paint,x,y,x,yLast);
			}
		}

		internal static void DrawLineSegment(PaintMarkBase paint,int x1,int y1,int x2,int y2)
		{
			if(paint.IsFlag(AttributesFlags.Show3D))
			{
				// Swaps the ends when x2 is greater, so x1 is never less than x2; the plane then
				// spans from the marker's z to z plus m_zWidth.
				if(x2>x1)
				{
					DrawingHelper.SwapInts(ref x2,ref x1);
					DrawingHelper.SwapInts(ref y2,ref y1);
				}
				IEngine3D engine3D=paint.m_engine3D;
				IGraphicsEx graphics=paint.m_gx;
				Point3D[] p=new Point3D[4];
				p[3].z=p[0].z=paint.m_p3DMarker.z;
				p[2].z=p[1].z=paint.m_p3DMarker.z+paint.m_zWidth;
				p[2].x=p[3].x=x1;
				p[2].y=p[3].y=y1;
				p[0].x=p[1].x=x2;
				p[0].y=p[1].y=y2;
				engine3D.Plane(graphics,p,4,paint.m_brushFill,paint.m_bBorders?paint.m_penMarker:null);
			}
			else if(x1!=x2 || y1!=y2)
			{
				// Zero-length segments are skipped in 2D.
				paint.m_gx.DrawLine(paint.m_penBorder,x2,y2,x1,y1);
			}
		}

		internal static void PaintPointMarker(PaintMarkBase paint,int x,int y,int xNew,int yNew,bool bNonZmarkers)
		{
			if(paint.m_bDetecting)
				return;

			// Each call draws the previous point's marker after this call's segment, so the marker
			// sits over both segments that meet there.
			if(paint.m_currentPoint!=paint.m_firstPoint)
			{
				// While highlighting, the previous point's attributes are reselected, and GDI
				// objects are rebuilt when SelectPoint returns true.
				if((paint.m_flags&(PaintMarkFlags.HighlightPoint|PaintMarkFlags.HighlightMarker))!=PaintMarkFlags.kNone
					&& paint.SelectPoint(paint.m_currentSeries,paint.m_previousPoint,false))
					paint.CreateGDIObjects(false);

				if(!paint.m_hiddenLast && paint.m_clippedFlagsLast==Outside.kNone)
				{
					if(bNonZmarkers && paint.m_nOriginalMarkerShape!=MarkerShape.None)
					{
						paint.SelectSeriesPointUIObject(paint.m_currentSeries,paint.m_previousPoint);
						paint.DrawMarker(x,y,paint.m_p3DMarker.z);
					}
					Point3D ptLast=new Point3D();
					ptLast.x=x;
					ptLast.y=y;
					ptLast.z=paint.m_p3DMarker.z;
					Point pos=paint.m_engine3D.Project(ref ptLast);
					paint.PaintCurrentPointLabel(pos,true);
				}
			}

			// No call follows the last point, so its own marker and label are drawn here once the
			// original marker shape is restored.
			if(paint.m_currentPoint==paint.m_lastPoint)
			{
				paint.m_attributesThis.markerShape=paint.m_nOriginalMarkerShape;
				if(paint.SelectPoint(paint.m_currentSeries,paint.m_currentPoint,false))
					paint.CreateGDIObjects(true);

				if(!paint.m_hidden && paint.m_clippedFlags==Outside.kNone)
				{
					if(bNonZmarkers && paint.m_attributesThis.markerShape!=MarkerShape.None)
					{
						paint.SelectSeriesPointUIObject(paint.m_currentSeries,paint.m_lastPoint);
						paint.DrawMarker(xNew,yNew,paint.m_p3DMarker.z);
					}
					Point pos=paint.m_engine3D.Project(ref paint.m_p3DMarker);
					paint.PaintCurrentPointLabel(pos,false);
				}
			}
		}

		public override string ToString()
		{
			if(designString!=null)
				return designString;
			return "Line";
		}
	}
}
