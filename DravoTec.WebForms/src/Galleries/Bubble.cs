using System;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>
	/// Gallery that takes series in pairs: the first series of a pair places the bubble, the
	/// second gives its size. Bubble areas are proportional to the sizes.
	/// </summary>
	public sealed class Bubble : IGalleryType
	{
		private string designString;
		private double maxSize;

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int nDefSeries)
		{
			return 2;
		}

		GalleryProp IGalleryType.GetProperties(int nDefSeries)
		{
			return GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|GalleryProp.NoCluster;
		}

		object IGalleryType.GetAttr(int nDefSeries, GalleryAttribute attr, object oValue, PaintMarkBase paint)
		{
			switch(attr)
			{
				case GalleryAttribute.DesignString:
					designString = oValue as string;
					return null;

				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Scatter, oValue);
			}
			return null;
		}

		void IGalleryType.Paint(int nDefSeries, PaintMarkBase paint, out int nCluster, out int nSeries)
		{
			nCluster=0;
			nSeries=1;

			IDataArray y=paint.m_scaleInfo.m_data.Y;
			int seriesCount=paint.m_scaleInfo.m_seriesCount;
			// The size series of a pair draws nothing, and neither does a last series without one.
			if((paint.m_currentSeries&1)!=0 || paint.m_currentSeries+1>=seriesCount)
				return;

			// The largest size over all size series gives the largest bubble; it is taken again
			// at the first point of every series so data changes are seen.
			if(paint.m_currentPoint==paint.m_firstPoint)
			{
				maxSize=0;
				int pointCount=paint.m_scaleInfo.m_data.Points;
				for(int series=1;series<seriesCount;series+=2)
					for(int point=0;point<pointCount;point++)
						maxSize=Math.Max(maxSize,Math.Abs(DataValues.ZeroIfHidden(y[series,point])));
			}

			if(!paint.m_bPaint || paint.m_hidden || maxSize<=0)
				return;

			double size=Math.Abs(DataValues.ZeroIfHidden(y[paint.m_currentSeries+1,paint.m_currentPoint]));
			int maxRadius=Math.Min(paint.m_rcChart.Width,paint.m_rcChart.Height)/8;
			int radius=(int)(maxRadius*Math.Sqrt(size/maxSize));
			paint.m_engine3D.Sphere(paint.m_gx,paint.m_p3DMarker,radius,paint.m_brushFill,paint.m_penBorder);
		}

		public override string ToString()
		{
			if(designString!=null)
				return designString;
			return "Bubble";
		}
	}
}
