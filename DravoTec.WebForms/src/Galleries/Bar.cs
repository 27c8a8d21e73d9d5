using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>Gallery that draws each value as a bar from its base line; Cube and Gantt charts use it too.</summary>
	public sealed class Bar : IGalleryType
	{
		private string designString;

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int nDefSeries)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nDefSeries)
		{
			GalleryProp properties = GalleryProp.Horz|
				GalleryProp.SideBySide|
				GalleryProp.Stacked|
				GalleryProp.Cylinder|
				GalleryProp.Axis|
				GalleryProp.UseIniValues;

			// Gantt bars run from the YFrom value to the Y value and always lie horizontal.
			if(nDefSeries==(int)Gallery.Gantt)
				properties|=GalleryProp.AlwaysHorz;
			return properties;
		}

		object IGalleryType.GetAttr(int nDefSeries, GalleryAttribute attr, object oValue, PaintMarkBase paint)
		{
			switch(attr)
			{
				case GalleryAttribute.DesignString:
					designString = oValue as string;
					return null;

				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Bar, oValue);
			}
			return null;
		}

		/// <summary>
		/// Side-by-side series split the point's slot; stacked and clustered series (one per depth
		/// row) have a side-by-side count of 1 and take the whole bar width.
		/// </summary>
		void IGalleryType.Paint(int nDefSeries, PaintMarkBase paint, out int nCluster, out int nSeries)
		{
			int nWidth=paint.m_xyWidth/paint.m_nSideBySide;
			int nCenter=paint.m_xyIndex+paint.m_scaleInfo.m_xSign*((paint.m_xyDist-paint.m_xyWidth+nWidth+1)/2+nWidth*paint.m_nSide);
			int nLeft=nCenter-nWidth/2;

			if(paint.m_bPaint && !paint.m_hidden)
			{
				int taperLength=0;
				int taperStart=0;
				BarShape shape=paint.m_attributesThis.barShape;

				// A stacked cone or pyramid is one shape cut into slices: the taper runs from the
				// top of the whole stack, and each slice starts where the one above it ended.
				if((shape==BarShape.Cone || shape==BarShape.Pyramid) && paint.m_attributesThis.stacked!=Stacked.No)
				{
					double top=paint.m_attributesThis.stacked==Stacked.Stacked100 ? paint.m_maxY : paint.m_fZero+paint.m_dTotalValueP;
					int tip=paint.m_axisY.ValueToPixel(paint.m_scaleInfo,top);
					taperLength=System.Math.Abs(paint.m_axisY.ValueToPixel(paint.m_scaleInfo,paint.m_fZero)-tip);
					taperStart=System.Math.Abs(paint.m_xyValue-tip);
				}

				PaintBarShape(paint,nLeft,paint.m_xyValue,nWidth,paint.m_xyZero,paint.m_p3DMarker.z,paint.m_zWidth,Face.All,taperLength,taperStart);
			}

			// The label and the hit position sit at the top centre of the bar.
			paint.m_xyIndex=nCenter;
			paint.GetPointPos();

			// Stacked bars walk all series of a point before the next point, so the stack
			// accumulators see every series; other bars walk a series at a time.
			if(paint.m_attributesThis.stacked!=Stacked.No || paint.m_scaleInfo.m_multiStacked)
			{
				nCluster=1;
				nSeries=0;
				return;
			}
			nCluster=0;
			nSeries=1;
		}

		/// <summary>
		/// Draws one bar from value pixel y to base pixel yBase, x to x + width across, z to z +
		/// depth deep, in the bar shape of the current series. Coordinates are given as for a
		/// vertical chart; a horizontal chart swaps them here.
		/// </summary>
		internal static void PaintBarShape(PaintMarkBase pm, int x, int y, int width, int yBase, int z, int depth, Face faces)
		{
			PaintBarShape(pm,x,y,width,yBase,z,depth,faces,0,0);
		}

		private static void PaintBarShape(PaintMarkBase pm, int x, int y, int width, int yBase, int z, int depth, Face faces, int taperLength, int taperStart)
		{
			Point3D from=new Point3D();
			Point3D to=new Point3D();
			Flag3D flags=Flag3D.CubeExactBorder;

			if(pm.m_scaleInfo.m_bHorizontal)
			{
				from.x=y;
				to.x=yBase;
				from.y=x;
				to.y=x+width;
				flags|=Flag3D.Horizontal;
			}
			else
			{
				from.x=x;
				to.x=x+width;
				from.y=y;
				to.y=yBase;
			}
			from.z=z;
			to.z=z+depth;

			if(pm.IsFlag(AttributesFlags.InternalBorder))
				flags|=Flag3D.InternalBorder;
			faces=(Face)((int)faces|(int)pm.m_attributesThis.borderEffect);
			Brush brushClipped=(pm.m_clippedFlags!=Outside.None) ? pm.m_brushClipped : null;
			IEngine3D engine=pm.m_engine3D;

			switch(pm.m_attributesThis.barShape)
			{
				case BarShape.Cylinder:
					engine.Cylinder(pm.m_gx,from,to,pm.m_brushFill,pm.m_penBorder,brushClipped,faces,flags);
					break;

				case BarShape.Cone:
					engine.Cone(pm.m_gx,from,to,pm.m_brushFill,pm.m_penBorder,brushClipped,faces,flags,taperLength,taperStart);
					break;

				case BarShape.Pyramid:
					engine.Pyramid(pm.m_gx,from,to,pm.m_brushFill,pm.m_penBorder,brushClipped,faces,flags,taperLength,taperStart,4);
					break;

				default:
					engine.Cuboid(pm.m_gx,from,to,pm.m_brushFill,pm.m_penBorder,brushClipped,faces,flags);
					break;
			}
		}

		public override string ToString()
		{
			if(designString!=null)
				return designString;
			return "Bar";
		}
	}
}
