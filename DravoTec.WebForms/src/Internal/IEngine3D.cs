/*
 * 3D projection and drawing engine. It exposes view angles, a rotation flag and Shadow. SelectView
 * and Resize set up the view from RECTs and z depths. Every drawing call takes an IGraphicsEx, and
 * shapes such as cuboids, cylinders, cones, pyramids, pie slices, spheres and polygons are drawn
 * with a brush and pen. Several calls also take a clip brush, a Face and a Flag3D.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface IEngine3D {
		int AngleX { get; }
		int AngleY { get; }
		bool Rotated { get; }
		Shadow Shadow { get; }
		void SelectView(ref RECT rWorld, ref RECT rScene, int z, int zf);
		/// <summary>
		/// Project returns the 2D Point, while Transform returns nothing, so any transformed
		/// coordinates reach the caller only through the ref argument.
		/// </summary>
		Point Project( ref Point3D p3D );
		void Transform( ref Point3D p3D );
		void Resize( ref RECT r, int z, int zf, int nViews );
		/// <summary>
		/// The normal is an out parameter, so it is assigned even when the method returns false.
		/// </summary>
		bool IsVisible ( int x, int y, int z, out Point3D p3DNormal );
		bool IsPlaneVisible ( ref Point3D[] pPlane, out Point3D p3DNormal );
		void BeginPaint();
		void EndPaint();
		void SelectColor(IGraphicsEx gx, Brush brush, Color clr, BorderEffect borderEffect );
		/// <summary>
		/// The point count n is passed separately from the array, so the two need not match in
		/// length.
		/// </summary>
		void Plane ( IGraphicsEx gx, Point3D[] p, int n, Brush brush, Pen pen );
		void DrawLine ( IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2 );
		void MoveTo3D( IGraphicsEx gx, int x1, int y1, int z1 );
		/// <summary>
		/// LineTo3D receives only an end point, so its start must be state held by the engine, such
		/// as the point MoveTo3D set.
		/// </summary>
		void LineTo3D( IGraphicsEx gx, Pen pen, int x2, int y2, int z2 );
		void Cuboid( IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D );
		void Trapezoid( IGraphicsEx gx, Point3D p3D1,  Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int cyLeftBottom, int cyRightTop);
		void Cylinder( IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D );
		void Cone( IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset );
		void Pyramid( IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset, int faceCount );
		void PieSlice( IGraphicsEx gx, ref Rectangle r, double dStartAngle, double dSweepAngle, Brush brush, Pen pen, Flag3D flag3D, int nThick, ref Rectangle rHole, bool bSides, bool b2DShadows );
		void EraseBkgnd( IGraphicsEx gx, Color clr );
		void Sphere ( IGraphicsEx gx, Point3D p3DCenter, int nRadius, Brush brush, Pen pen );
		void Polygon3D ( IGraphicsEx gx, Point3D[] p3D, int nPoints, Brush brush, Pen pen );
	}
}
