/*
 * Draws a Pareto chart, making one Paint call per point that draws the point's bar and then a
 * cumulative line. The line runs from the running sum before this point to the sum that includes
 * it, scaled so the series total reaches m_maxYPix. The running sum and the previous x are kept in
 * instance fields and reset at the first point. Drawing uses the static helpers of Bar and Line.
 */
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>Gallery that displays values in a format that is a combination of a Bar and Line graph.</summary>
	public sealed class Pareto : IGalleryType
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
			return GalleryProp.NeedPen|
				GalleryProp.MustCluster|
				GalleryProp.Marker|
				GalleryProp.Axis|
				GalleryProp.No3DView|
				GalleryProp.Percentage|
				GalleryProp.AcumScale|
				GalleryProp.AcumSeries|
				GalleryProp.NoCrossTab;
		}

		object IGalleryType.GetAttr(int nDefSeries,GalleryAttribute attr,object oValue,PaintMarkBase paint)
		{
			return null;
		}

		private int m_xLast;
		private double m_dSumY;

		void IGalleryType.Paint(int nDefSeries, PaintMarkBase paint, out int nSkip, out int nGroups)
		{
			int yValue=paint.m_xyValue;
			// Centers the bar in its slot: with m_xyDist 40 and m_xyWidth 20, the offset is 10.
			int xNew=paint.m_xyIndex+(paint.m_xyDist-paint.m_xyWidth)/2;

			if(paint.m_currentPoint==paint.m_firstPoint)
				m_dSumY=0.0;

			if(paint.m_bPaint)
			{
				Bar.PaintBarShape(paint,xNew,yValue,paint.m_xyWidth,paint.m_minYPix,
					paint.m_p3DMarker.z,paint.m_zWidth,Face.All);

				// In 2D the line points move to the bar's right edge.
				if(!paint.IsFlag(AttributesFlags.Show3D))
					xNew+=paint.m_xyWidth;

				if(!paint.m_bDetecting && paint.m_currentPoint!=paint.m_firstPoint && paint.m_dTotalSeries>0.0)
				{
					// With m_minYPix 400, m_maxYPix 100, a total of 50, a sum of 20 and a value of
					// 10, yLast is 280 and yNew is 220; a positive total keeps the division valid.
					int yLast=paint.m_minYPix-(int) ((m_dSumY*(paint.m_minYPix-paint.m_maxYPix))/paint.m_dTotalSeries);
					int yNew=paint.m_minYPix-(int) (((m_dSumY+paint.m_dMarkerValue)*(paint.m_minYPix-paint.m_maxYPix))/paint.m_dTotalSeries);

					Line.DrawLineSegment(paint,xNew,yNew,m_xLast,yLast);
					Line.PaintPointMarker(paint,m_xLast,yLast,xNew,yNew,!paint.IsFlag(AttributesFlags.Show3D));
				}
			}

			// The sum grows even when nothing is painted, so later points stay placed by the true
			// cumulative value.
			m_dSumY=m_dSumY+paint.m_dMarkerValue;
			m_xLast=xNew;
			paint.m_xyIndex=paint.m_xyIndex+paint.m_scaleInfo.m_xSign*paint.m_xyDist/2;
			paint.GetPointPos();
			nSkip=0;
			nGroups=1;
		}

		public override string ToString()
		{
			return "Pareto";
		}
	}
}
