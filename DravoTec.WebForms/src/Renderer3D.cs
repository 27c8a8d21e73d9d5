/*
 * Projects integer 3D points onto a 2D surface and draws shaded solids with them: boxes and
 * trapezoids, cylinders, cones, pyramids, spheres and pie slices, all through IGraphicsEx.
 * SelectView measures the transformed bounding box and stores the center, scale, offset and depth
 * range that Transform and Project use afterwards, so it has to run before rotated drawing.
 * SelectColor turns one base color into the per-face brushes and pens that the shape methods
 * choose between by surface orientation. EndPaint or Dispose frees them. When 3D is disabled,
 * Project keeps only x and y, and most shapes fall back to flat rectangles, polygons or pies.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    /// <summary>
    /// Implements IEngine3D and owns GDI+ brushes and pens built by SelectColor, so callers release
    /// them through EndPaint, Dispose or the next SelectColor.
    /// </summary>
    internal sealed class Renderer3D : DravoTec.WebForms.Internal.IEngine3D, System.IDisposable
    {
        /// <summary>
        /// In oblique (non-rotated) mode, depth moves a point right by z times this value. For
        /// example, z = 100 moves x by 35.
        /// </summary>
        internal const double ObliqueScaleX = 0.35355;
        /// <summary>
        /// Depth moves a point up by z times this value, so with z = 100 the y coordinate drops by
        /// 35. Because it equals ObliqueScaleX, the z adjustment in Transform cancels to zero.
        /// </summary>
        internal const double ObliqueScaleY = 0.35355;
        /// <summary>
        /// Caps the number of pyramid sides; BuildRegularPolygon clamps to it and the Pyramid
        /// vertex arrays are sized by it.
        /// </summary>
        const int MaxPolygonPoints = 32;
        Attributes3D attributes;
        /// <summary>
        /// Center of the bounds passed to SelectView; rotation and perspective work on coordinates
        /// relative to it.
        /// </summary>
        int centerX;
        int centerY;
        /// <summary>
        /// Scale factors from SelectView, at most 1, applied after rotation so the projected box
        /// fits the bounds.
        /// </summary>
        double scaleX;
        double scaleY;
        /// <summary>
        /// Pixel offsets from SelectView that center the scaled projection inside the bounds.
        /// </summary>
        int offsetX;
        int offsetY;
        /// <summary>
        /// Largest and smallest transformed z among the bounding box corners; ApplyPerspective
        /// interpolates between them.
        /// </summary>
        int maxDepth;
        int minDepth;

        /// <summary>
        /// Base color from the latest SelectColor; gradients, bevel tones and pyramid shading
        /// derive from it.
        /// </summary>
        Color color;
        /// <summary>
        /// Per-face brushes. A null topBrush tells Plane, Cylinder and Sphere that shading is off,
        /// and a null frontBrush makes front faces use the caller's brush.
        /// </summary>
        Brush frontBrush;
        Brush topBrush;
        Brush sideBrush;
        /// <summary>
        /// Bevel pens, created only when 3D is disabled and the border effect is Raised.
        /// </summary>
        Pen bevelShadowPen;
        Pen bevelHighlightPen;
        Pen borderPen;
        Pen topPen;
        Pen sidePen;
        Pen frontPen;
        /// <summary>
        /// Last projected point of MoveTo3D or LineTo3D; LineTo3D draws from it and then moves it
        /// forward.
        /// </summary>
        Point currentPoint;
        /// <summary>
        /// Three-stop blend built on first use by CreateGradientBrush and then reused for every
        /// later gradient.
        /// </summary>
        Blend gradientBlend = null;

        /// <summary>
        /// Builds a renderer whose settings are zero angles, not rotated and 3D disabled, so
        /// Project just drops z.
        /// </summary>
        internal static Renderer3D CreateDisabled()
        {
            Attributes3D settings = new Attributes3D(null);
            Renderer3D renderer = new Renderer3D(settings);
            settings.AngleX = 0;
            settings.AngleY = 0;
            settings.Rotated = false;
            settings.Enabled = false;
            return renderer;
        }

        /// <summary>
        /// Scale starts at 1 so ApplyScale leaves points unchanged until SelectView sets real
        /// factors; centers and offsets start at zero.
        /// </summary>
        public Renderer3D( Attributes3D settings )
        {
            attributes = settings;
            scaleX = 1.0;
            scaleY = 1.0;
        }

		void IDisposable.Dispose()
		{
			ReleaseResources();
		}

		/// <summary>
		/// These properties pass the attribute settings straight through to IEngine3D callers.
		/// </summary>
		int Internal.IEngine3D.AngleX
        {
            get
            {
                return attributes.AngleX;
            }
        }

		int Internal.IEngine3D.AngleY
        {
            get
            {
                return attributes.AngleY;
            }
        }

		bool Internal.IEngine3D.Rotated
        {
            get
            {
                return attributes.Rotated;
            }
        }

		Shadow Internal.IEngine3D.Shadow
        {
            get
            {
                return attributes.Shadow;
            }
        }

		/// <summary>
		/// With 3D disabled the point is flattened by discarding z, with no oblique shift.
		/// </summary>
		public Point Project( ref DravoTec.WebForms.Internal.Point3D point )
		{
			if( ! attributes.Enabled )
				return new Point( point.x, point.y );
			// Point3D is a struct, so this copy keeps Transform from changing the caller's point
			// even though it arrives by ref.
			DravoTec.WebForms.Internal.Point3D transformed = point ;
			Transform( ref transformed );
			return new Point( transformed.x, transformed.y );
		}

		/// <summary>
		/// Only the first count entries are projected, so points may be longer than count but not
		/// shorter.
		/// </summary>
		public Point[] ProjectPoints( DravoTec.WebForms.Internal.Point3D[] points, int count )
		{
			Point[] result = new Point[ count ];
			for( int index = 0;index < count;index++)
				result[ index ] = Project( ref points[ index ] );
			return result;
		}

		/// <summary>
		/// Rotated mode moves the point to center-relative coordinates with y pointing up, rotates
		/// it through attributes.a, applies perspective, moves it back, then scales and offsets it.
		/// Oblique mode shears by depth: (10, 20, 100) becomes (45, -15, 100).
		/// </summary>
		public void Transform( ref DravoTec.WebForms.Internal.Point3D point )
		{
			if( attributes.Rotated )
			{
				point.x = point.x - centerX;
				// Flipping y makes rotation work in a y-up frame; the matching flip comes after
				// the rotation.
				point.y = centerY - point.y;

				attributes.a( ref point );
				this.ApplyPerspective( ref point );

				point.x = point.x + centerX;
				point.y = centerY - point.y;
				// Scaling is about the origin, not the center, so the offsets from SelectView are
				// what put the result back inside the bounds.
				this.ApplyScale( ref point);
				point.x = point.x + offsetX;
				point.y = point.y + this.offsetY;
			}
			else
			{
				int depth = point.z;
				// The two terms cancel because the constants are equal, so z keeps its value for
				// the depth and visibility tests.
				point.z+=(int)( - point.x * ObliqueScaleY + point.x * ObliqueScaleX );
				point.x+=(int)( depth * ObliqueScaleY );
				point.y-=(int)( depth * ObliqueScaleX );
			}
		}

		public void Resize( ref DravoTec.WebForms.Internal.RECT bounds, int width, int height, int depth )
		{
		}

		/// <summary>
		/// Fits the 3D box spanned by bounds and frontZ..backZ into bounds. It transforms the eight
		/// corners, takes their x, y and z ranges, derives scale factors capped at 1, and sets
		/// offsets that center the scaled extent. The depth range it records drives later
		/// perspective.
		/// </summary>
		public void SelectView( ref DravoTec.WebForms.Internal.RECT viewport, ref DravoTec.WebForms.Internal.RECT bounds, int frontZ, int backZ )
		{
			DravoTec.WebForms.Internal.Point3D[] corners = new DravoTec.WebForms.Internal.Point3D[ 8 ];
			double xScale = 0.0;
			double yScale = 0.0;
			// Scale and offsets are reset before measuring because Transform applies them; stale
			// values from an earlier view would distort the measured extent.
			scaleY = scaleX = 1.0;
			this.offsetY = this.offsetX = 0;
			centerX = ( bounds.right + bounds.left ) / 2;
			centerY = ( bounds.top + bounds.bottom ) / 2;

			// Corners 0 to 3 form the top face: 0 is left-front, 1 left-back, 2 right-back and 3
			// right-front. Corners 4 to 7 repeat them at bounds.bottom.
			corners[ 0 ].x = corners[ 1 ].x = bounds.left;
			corners[ 0 ].y = corners[ 1 ].y = corners[ 2 ].y = corners[ 3 ].y = bounds.top;
			corners[ 0 ].z = corners[ 3 ].z = frontZ;
            corners[ 1 ].z = corners[ 2 ].z = backZ;
			corners[ 2 ].x = corners[ 3 ].x = bounds.right;

			int index;
			for( index = 4; index < 8; index++ )
			{
				corners[ index ].x = corners[ index - 4 ].x;
				corners[ index ].z = corners[ index - 4 ].z;
				corners[ index ].y = bounds.bottom;
			}

			Transform( ref corners[ 0 ] );
			// The depth range starts at corner 0 and is widened by the loop below.
			this.maxDepth = this.minDepth = corners[ 0 ].z;

			int minX, maxX, minY, maxY;
			minX = maxX = corners[ 0 ].x;
			minY = maxY = corners[ 0 ].y;
			for( index = 1; index < 8; index++ )
			{
				Transform( ref corners[ index ] );

				if( corners[ index ].x > maxX )
					maxX = corners[ index ].x;
				else if( corners[ index ].x < minX )
					minX = corners[ index ].x;

				if( corners[ index ].y > maxY )
					maxY = corners[ index ].y;
				else if( corners[ index ].y < minY )
					minY = corners[ index ].y;

				if( corners[ index ].z > this.maxDepth )
					this.maxDepth = corners[ index ].z;
				else if( corners[ index ].z < this.minDepth )
					this.minDepth = corners[ index ].z;
			}

			// Example: a bounds width of 200 over a transformed span of 250 gives 0.8. A zero span
			// leaves the factor at 0.0.
			if( minX != maxX )
				xScale = (double)bounds.Width / ( maxX - minX );
			if( minY != maxY )
				yScale = (double)bounds.Height / ( maxY - minY );

			// The cap means the view only shrinks. A span of 150 for width 200 would give 1.33,
			// which becomes 1.
			xScale = Math.Min(xScale, 1);
			yScale = Math.Min(yScale, 1);
			minX = (int)(xScale * minX);
			maxX = (int)(xScale * maxX);
			minY = (int)(yScale * minY);
			maxY = (int)(yScale * maxY);

            // Centers the scaled extent. With bounds 0..200, minX -20 and maxX 160, the offset is
            // (0 + 20 + 200 - 160) / 2 = 30, moving the extent to 10..190.
            offsetX = (bounds.left - minX + bounds.right - maxX) / 2;
			offsetY = ( bounds.bottom - maxY + bounds.top - minY ) / 2;
			scaleX = xScale;
			scaleY = yScale;
		}

        /// <summary>
        /// Rotates the vector (x, y, z) without the center, scale or offset, and reports whether
        /// its z is negative. In oblique mode z becomes z - x/2 - 3y/4, so (100, 0, 0) gives -50
        /// and returns true. SelectColor uses the z value as a light term; the cylinder and pyramid
        /// code uses the result to choose which end cap faces the viewer.
        /// </summary>
        public bool IsVisible(int x, int y, int z, out DravoTec.WebForms.Internal.Point3D result)
        {
            if (attributes.Rotated)
            {
                result.x = x;
                result.y = y;
                result.z = z;
                attributes.a(ref result);
                this.ApplyPerspective(ref result);
            }
            else
            {
                result.x = (int)(x * ObliqueScaleX);
                result.y = (int)(y * ObliqueScaleY);
                result.z = -x / 2 + z - y * 3 / 4;
            }
            return result.z < 0;
        }

		/// <summary>
		/// Transforms copies of the first three points, so at least three are needed and the
		/// caller's array is left as it was. It then computes the plane normal in projected space.
		/// The sign of normal.z depends on winding order, which is why callers list face corners in
		/// matched orders or test the opposite sign.
		/// </summary>
		public bool IsPlaneVisible( ref DravoTec.WebForms.Internal.Point3D[] points, out DravoTec.WebForms.Internal.Point3D normal )
		{
			DravoTec.WebForms.Internal.Point3D[] projected = new DravoTec.WebForms.Internal.Point3D[ 3 ];
			for(int index = 0; index < 3; index++ )
			{
				projected[ index ] = points[ index ];
				Transform( ref projected[ index ] );
			}

			normal.x = projected[ 0 ].y * ( projected[ 1 ].z - projected[ 2 ].z ) +
				projected[ 1 ].y * ( projected[ 2 ].z - projected[ 0 ].z ) +
				projected[ 2 ].y * ( projected[ 0 ].z - projected[ 1 ].z );
			normal.y = projected[ 0 ].z * ( projected[ 1 ].x - projected[ 2 ].x ) +
				projected[ 1 ].z * ( projected[ 2 ].x - projected[ 0 ].x ) +
				projected[ 2 ].z * ( projected[ 0 ].x - projected[ 1 ].x );
			normal.z = projected[ 0 ].x * ( projected[ 2 ].y - projected[ 1 ].y ) +
				projected[ 1 ].x * ( projected[ 0 ].y - projected[ 2 ].y ) +
				projected[ 2 ].x * ( projected[ 1 ].y - projected[ 0 ].y );

			return normal.z < 0;
		}

		public void BeginPaint()
		{
		}

		public void EndPaint()
		{
			ReleaseResources();
		}

		/// <summary>
		/// Releases every previous brush and pen, then builds a border pen and the shading set the
		/// current attributes need. Disabled mode only adds bevel pens for Raised. Shadow None
		/// leaves topBrush null, so shapes draw flat with the caller's brush.
		/// </summary>
		public void SelectColor( DravoTec.WebForms.Internal.IGraphicsEx graphics, Brush brush, Color color, BorderEffect effect )
		{
			this.color = color;
			ReleaseResources();

			if( brush == null )
				this.borderPen = new Pen(color);
			else
				this.borderPen = DrawingHelper.CreatePenFromBrush(brush);

			if( !attributes.Enabled )
			{
				if( effect == BorderEffect.Raised )
				{
					Color tone1, tone2, tone3, tone4;
					DrawingHelper.GetBevelColors(color, out tone1, out tone2, out tone3, out tone4);
					this.bevelShadowPen = new Pen( tone1 );
					this.bevelHighlightPen = new Pen( tone3 );
				}
				return;
			}

			if( attributes.Shadow == Shadow.None )
			{
				this.sideBrush = new SolidBrush(color);
				this.sidePen = DrawingHelper.CreatePenFromBrush(this.sideBrush);
				return;
			}

			// Rotated, non-fixed shadow lights each face by how far its axis points at the viewer.
			// Otherwise fixed top and side tones are used, and frontBrush stays null.
			if( attributes.Shadow != Shadow.Fixed && attributes.Rotated )
			{
				int red = color.R;
				int green = color.G;
				int blue = color.B;
				int alpha = color.A;
				DravoTec.WebForms.Internal.Point3D light;
				IsVisible(50, 0, 0, out light);
				// Intensity is |z| + 50 percent. For example, a z of -30 gives 80, so a red of 200
				// becomes 160.
				light.z = Math.Abs(light.z) + 50;
				this.sideBrush = new SolidBrush(DrawingHelper.ColorFromArgb(alpha, red * light.z / 100, green * light.z / 100, blue * light.z / 100));
				IsVisible(0, -50, 0, out light);
				light.z = Math.Abs(light.z) + 50;
				this.topBrush = new SolidBrush(DrawingHelper.ColorFromArgb(alpha, red * light.z / 100, green * light.z / 100, blue * light.z / 100));
				IsVisible(0, 0, -50, out light);
				light.z = Math.Abs(light.z) + 50;
				this.frontBrush = new SolidBrush(DrawingHelper.ColorFromArgb(alpha, red * light.z / 100, green * light.z / 100, blue * light.z / 100));
				this.frontPen = DrawingHelper.CreatePenFromBrush(this.frontBrush);
			}
			else
			{
				Color topColor; Color sideColor;
				DrawingHelper.GetShadowColors(color, out topColor, out sideColor);
				this.sideBrush = new SolidBrush(sideColor);
				this.topBrush = new SolidBrush(topColor);
			}

			// Both shadow branches reach this point; the None case returned earlier with only side
			// brush and pen set.
			this.sidePen = DrawingHelper.CreatePenFromBrush(this.sideBrush);
			this.topPen = DrawingHelper.CreatePenFromBrush(this.topBrush);
        }

		/// <summary>
		/// Chooses a brush by the projected normal: normal.z &gt; 0 gives the side tone, otherwise
		/// a non-negative normal.x gives the top tone, and the rest get the front tone. When the
		/// chosen brush is null, as frontBrush is with fixed shadows, the caller's brush and the
		/// border pen are used. Only the normal is used here; the visibility result is ignored.
		/// </summary>
		public void Plane( DravoTec.WebForms.Internal.IGraphicsEx graphics, DravoTec.WebForms.Internal.Point3D[] points, int count, Brush brush, Pen pen )
		{
			Brush faceBrush = null;
			Pen facePen = null;

			if( this.topBrush != null )
			{
				DravoTec.WebForms.Internal.Point3D normal;
				IsPlaneVisible(ref points, out normal);
				if( normal.z > 0 )
				{
					faceBrush = this.sideBrush;
					facePen = this.sidePen;
				}
				else if( normal.x >= 0 )
				{
					faceBrush = this.topBrush;
					facePen = this.topPen;
				}
				else
				{
					faceBrush = this.frontBrush;
					facePen = this.frontPen;
				}

				if( faceBrush == null )
				{
					faceBrush = brush;
					facePen = this.borderPen;
				}
			}
			else
			{
				faceBrush = brush;
				facePen = this.borderPen;
			}

			this.DrawFace( graphics, points, count, faceBrush, facePen, pen, DravoTec.WebForms.Internal.Face.None );
        }

		/// <summary>
		/// Projects count points and fills, outlines or both, skipping whichever of brush and pen
		/// is null.
		/// </summary>
		public void Polygon3D( DravoTec.WebForms.Internal.IGraphicsEx graphics, DravoTec.WebForms.Internal.Point3D[] points, int count, Brush brush, Pen pen )
		{
			Point[] projected = this.ProjectPoints( points, count);

			if( brush != null )
				graphics.FillPolygon( brush, projected );

			if( pen != null )
				graphics.DrawPolygonBorder(pen, projected );
		}

		/// <summary>
		/// The low 16 bits of faces carry a BorderEffect. The fill border is drawn only when bit 0
		/// of graphics.Smooth is set. Raised draws only a highlight on the first edge, shifted one
		/// pixel right and down, and only when that edge does not rise from point 0 to point 1. Any
		/// other effect outlines the whole polygon with edgePen.
		/// </summary>
		public void DrawFace(DravoTec.WebForms.Internal.IGraphicsEx graphics, DravoTec.WebForms.Internal.Point3D[] points, int count, Brush brush, Pen pen, Pen edgePen, DravoTec.WebForms.Internal.Face faces)
		{
			Point[] projected = new Point[count];
			BorderEffect effect = (BorderEffect)(((int)faces) & 0x00ffff);

			for (int index = 0; index < count; index++)
				projected[index] = Project(ref points[index]);

			if (brush != null)
			{
				graphics.FillPolygon(brush, projected);
				if (pen != null && ((int)graphics.Smooth & 1) != 0)
					graphics.DrawPolygonBorder(pen, projected);
			}

			if (effect == BorderEffect.Raised)
			{
				if (bevelHighlightPen != null)
				{
					Point[] edge = new Point[2];
					edge[0] = projected[0];
					edge[1] = projected[1];
					if (projected[0].Y >= projected[1].Y)
					{
						edge[0].Offset(1, 1);
						edge[1].Offset(1, 1);
						graphics.DrawPolygonBorder(bevelHighlightPen, edge);
					}
				}
			}
			else if (edgePen != null)
			{
				graphics.DrawPolygonBorder(edgePen, projected);
			}
		}

		public void DrawLine( DravoTec.WebForms.Internal.IGraphicsEx graphics, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2 )
		{
			Point3D start;
			start.x = x1;
			start.y = y1;
			start.z = z1;
			Point3D end;
			Point startPoint = Project( ref start );
			end.x = x2;
			end.y = y2;
			end.z = z2;
			Point endPoint = Project( ref end );
			graphics.DrawLine( pen, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y );
		}

		/// <summary>
		/// Sets the start point for the next LineTo3D; the two methods share currentPoint.
		/// </summary>
		public void MoveTo3D( DravoTec.WebForms.Internal.IGraphicsEx graphics, int x, int y, int z )
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;
			this.currentPoint = Project( ref point );
		}

		public void LineTo3D( DravoTec.WebForms.Internal.IGraphicsEx graphics, Pen pen, int x, int y, int z )
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;
			Point projected = Project( ref point );
			// Moving currentPoint to the new end lets successive LineTo3D calls draw a connected
			// polyline.
			graphics.DrawLine( pen, this.currentPoint.X, this.currentPoint.Y, projected.X, projected.Y );
			this.currentPoint = projected;
		}

		/// <summary>
		/// Draws a box as a plain 2D rectangle after ordering its corners. It adds a hatched drop
		/// shadow or raised bevel lines, or outlines it, turning the outline into a single line
		/// when the box has zero height or width.
		/// </summary>
		private void DrawFlatBox( IGraphicsEx graphics, ref Point3D from, ref Point3D to, Brush brush, Pen pen, Face faces, Flag3D flags, BorderEffect effect )
		{
			int top = from.y;
			int bottom = to.y;
			if( to.y < from.y )
				DrawingHelper.SwapInts( ref top, ref bottom );

			int left = from.x;
			int right = to.x;
			if( to.x < from.x )
				DrawingHelper.SwapInts( ref left, ref right );

			int width = right - left;
			int height = bottom - top;

			if( brush != null )
				graphics.FillRectangle( brush, left, top, width, height );

			if( effect == BorderEffect.Shadow )
				DrawBoxShadow( graphics, left, top, width, height, (flags & Flag3D.Horizontal) != 0 );

			// A transparent pen stops all border drawing here, including the bevel.
			if( pen.Color == Color.Transparent )
				return;

			if( effect == BorderEffect.Raised )
			{
				// The left bevel highlight is drawn only when faces includes Left; the top
				// highlight is drawn for any box with nonzero width and height and distinct x
				// ends.
				if( width != 0 && height != 0 && this.bevelHighlightPen != null && from.x != to.x )
				{
					if( (faces & Face.Left) != 0 )
						graphics.DrawLine( this.bevelHighlightPen, left + 1, top + 1, left + 1, bottom );
					graphics.DrawLine( this.bevelHighlightPen, left + 1, top + 1, right, top + 1 );
				}

				if( width != 0 && height != 0 && this.bevelShadowPen != null )
				{
					graphics.DrawLine( this.bevelShadowPen, right, top + 1, right, bottom );
					graphics.DrawLine( this.bevelShadowPen, left, bottom, right, bottom );
				}
				return;
			}

			// CubeExactBorder shrinks the outline by one pixel across the bar: height for
			// horizontal bars, width otherwise.
			if( (flags & Flag3D.CubeExactBorder) != 0 )
			{
				if( (flags & Flag3D.Horizontal) != 0 )
				{
					if( height != 0 )
						height--;
				}
				else if( width != 0 )
					width--;
			}

			if( pen == null )
				return;

			if( height == 0 )
				graphics.DrawLine( pen, left, top, left + width, top );
			else if( width != 0 )
				graphics.DrawRectangle( pen, left, top, width, height );
			else
				graphics.DrawLine( pen, left, top, left, top + height );
		}

		/// <summary>
		/// A cuboid is a trapezoid with no slant at either end.
		/// </summary>
		public void Cuboid( DravoTec.WebForms.Internal.IGraphicsEx graphics,  DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to,  Brush brush, Pen pen, Brush secondaryBrush, DravoTec.WebForms.Internal.Face faces, DravoTec.WebForms.Internal.Flag3D flags)
		{
			Trapezoid(graphics, from, to, brush, pen, secondaryBrush, faces, flags, 0, 0);
		}

		/// <summary>
		/// Draws a box whose top edge may slope by topOffset and bottom edge by bottomOffset.
		/// Corner order is 0 left-top, 1 right-top, 2 right-bottom, 3 left-bottom. Each face is
		/// drawn only when its flag is set and its projected normal faces the viewer. Outline edges
		/// then follow, depending on which faces were drawn.
		/// </summary>
		public void Trapezoid(DravoTec.WebForms.Internal.IGraphicsEx graphics, DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to,  Brush brush, Pen pen, Brush secondaryBrush, DravoTec.WebForms.Internal.Face faces, DravoTec.WebForms.Internal.Flag3D flags, int bottomOffset, int topOffset)
		{
			Point3D[] face = new Point3D[4];
			BorderEffect effect = (BorderEffect)(((int)faces) & 0x00ffff);
			bool raisedBorders = false;

			// For horizontal bars the flags describe the bar's own orientation. The Top and Bottom
			// bits move down two positions into Left and Right, and Left and Right move up two
			// into Top and Bottom.
			if ((flags & Flag3D.Horizontal) != 0)
			{
				faces = (Face)((int)(faces & ~(Face.Top | Face.Bottom | Face.Left | Face.Right)) |
					(((int)faces >> 2) & (int)(Face.Left | Face.Right)) |
					(((int)faces << 2) & (int)(Face.Top | Face.Bottom)));
			}

			// After these swaps from holds the smaller x and z, which the face windings below
			// depend on.
			if (from.x > to.x)
				DrawingHelper.SwapInts(ref from.x, ref to.x);
			if (from.z > to.z)
				DrawingHelper.SwapInts(ref from.z, ref to.z);

			// Orders the box vertically and keeps its four corner heights. Example: from.y 100,
			// to.y 20, bottomOffset 5 and topOffset 3 become from.y 25, to.y 103, bottomOffset -3
			// and topOffset -5. The left corners are then 25 and 100, and the right corners 20 and
			// 103.
			if (from.y > to.y + bottomOffset || from.y + topOffset > to.y)
			{
				int swap = from.y;
				from.y = to.y + bottomOffset;
				to.y = swap + topOffset;
				swap = bottomOffset;
				bottomOffset = -topOffset;
				topOffset = -swap;
			}

			// Flat rectangular boxes in disabled mode take the simpler 2D path.
			if (!attributes.Enabled && (bottomOffset | topOffset) == 0 && (faces & Face.NoSideBorders) == 0)
			{
				DrawFlatBox(graphics, ref from, ref to, brush, pen, faces, flags, effect);
				return;
			}

			// leftBottom is the y of the bottom-left corner and rightTop the y of the top-right
			// corner; from.y and to.y remain the other two.
			int leftBottom = to.y + bottomOffset;
			int rightTop = from.y + topOffset;
			Pen leftPen = pen;
			Pen rightPen = pen;

			if (!attributes.Enabled)
			{
				// In disabled mode only the front face is drawn. Raised borders switch the outline
				// pens to the bevel highlight and shadow.
				faces &= ~(Face.Top | Face.Bottom | Face.Left | Face.Right | Face.NoSideBorders);
				if (effect == BorderEffect.Raised)
				{
					leftPen = this.bevelHighlightPen;
					rightPen = this.bevelShadowPen;
				}
			}

			bool topVisible = false;
			bool bottomVisible = false;
			Brush sideFaceBrush = this.sideBrush;
			Pen sideFacePen = this.sidePen;
			Brush topFaceBrush = this.topBrush;
			Pen topFacePen = this.topPen;
			Pen secondaryPen = null;

			// secondaryBrush replaces the top face brush for vertical bars and the side face brush
			// for horizontal bars. Its pen is created here and disposed at the end.
			if (secondaryBrush != null)
			{
				secondaryPen = DrawingHelper.CreatePenFromBrush(secondaryBrush);
				if ((flags & Flag3D.Horizontal) == 0)
				{
					topFaceBrush = secondaryBrush;
					topFacePen = secondaryPen;
				}
				else
				{
					sideFaceBrush = secondaryBrush;
					sideFacePen = secondaryPen;
				}
			}

			// NoSideBorders makes face outlines transparent; the edge section further down draws
			// the borders instead.
			Pen facePen = (faces & Face.NoSideBorders) == 0 ? rightPen : Pens.Transparent;
			// The near and far depths for the edge lines swap when the back face turns out to be
			// the one facing the viewer.
			int nearZ = from.z;
			int farZ = to.z;
			Brush faceBrush;
			Pen faceBorder;
			Point3D normal;

			// front and back
			if (from.x != to.x)
			{
				if (this.frontBrush == null)
				{
					faceBrush = brush;
					faceBorder = this.borderPen;
				}
				else
				{
					faceBrush = this.frontBrush;
					faceBorder = this.frontPen;
				}

				face[0].x = face[3].x = from.x;
				face[1].x = face[2].x = to.x;
				face[0].y = from.y;
				face[1].y = rightTop;
				face[2].y = to.y;
				face[3].y = leftBottom;

				// Front and back share the same corner order, so the front counts as visible at
				// normal.z <= 0 and the back at normal.z > 0.
				if ((faces & Face.Front) != 0)
				{
					for (int index = 0; index < 4; index++)
						face[index].z = from.z;
					IsPlaneVisible(ref face, out normal);
					if (normal.z <= 0)
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
				}

				if ((faces & Face.Back) != 0)
				{
					for (int index = 0; index < 4; index++)
						face[index].z = to.z;
					IsPlaneVisible(ref face, out normal);
					if (normal.z > 0)
					{
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
						nearZ = to.z;
						farZ = from.z;
					}
				}
			}

			// upper and lower sides
			if (attributes.Enabled && from.z != to.z && (from.x != to.x || from.y != rightTop || to.y != leftBottom))
			{
				if (topFaceBrush == null)
				{
					faceBrush = brush;
					faceBorder = this.borderPen;
				}
				else
				{
					faceBrush = topFaceBrush;
					faceBorder = topFacePen;
				}

				face[0].x = face[1].x = from.x;
				face[2].x = face[3].x = to.x;

				// The bottom face lists its corners in the reverse depth order from the top face,
				// so one visibility test works for both. The flags record which one was drawn, for
				// the edge lines.
				if ((faces & Face.Top) != 0)
				{
					face[0].z = face[3].z = from.z;
					face[1].z = face[2].z = to.z;
					face[0].y = face[1].y = from.y;
					face[2].y = face[3].y = rightTop;
					if (IsPlaneVisible(ref face, out normal))
					{
						topVisible = true;
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
					}
				}

				if ((faces & Face.Bottom) != 0)
				{
					face[0].z = face[3].z = to.z;
					face[1].z = face[2].z = from.z;
					face[0].y = face[1].y = leftBottom;
					face[2].y = face[3].y = to.y;
					if (IsPlaneVisible(ref face, out normal))
					{
						bottomVisible = true;
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
					}
				}
			}

			// Side faces always use the right pen, even when NoSideBorders made the earlier faces
			// transparent.
			facePen = rightPen;

			// right and left sides
			if (attributes.Enabled && from.z != to.z)
			{
				if (sideFaceBrush == null)
				{
					faceBrush = brush;
					faceBorder = this.borderPen;
				}
				else
				{
					faceBrush = sideFaceBrush;
					faceBorder = sideFacePen;
				}

				face[0].z = face[3].z = from.z;
				face[1].z = face[2].z = to.z;

				// Drawing the right face clears RightBorder so the edge section does not draw that
				// vertical edge again. The left face does the same with LeftBorder.
				if ((faces & Face.Right) != 0)
				{
					for (int index = 0; index < 4; index++)
						face[index].x = to.x;
					face[0].y = face[1].y = rightTop;
					face[2].y = face[3].y = to.y;
					if (IsPlaneVisible(ref face, out normal))
					{
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
						faces &= ~Face.RightBorder;
					}
				}

				if ((faces & Face.Left) != 0)
				{
					for (int index = 0; index < 4; index++)
						face[index].x = from.x;
					face[0].y = face[1].y = from.y;
					face[2].y = face[3].y = leftBottom;
					// The left face uses the same corner order as the right face, so its
					// visibility is tested with the opposite sign of normal.z.
					IsPlaneVisible(ref face, out normal);
					if (normal.z > 0)
					{
						DrawFace(graphics, face, 4, faceBrush, faceBorder, facePen, faces);
						faces &= ~Face.LeftBorder;
					}
				}
			}

			// Raised borders in disabled mode force the edge section, which then draws with the
			// bevel pens chosen earlier.
			if (!attributes.Enabled && effect == BorderEffect.Raised)
			{
				faces |= Face.NoSideBorders;
				raisedBorders = true;
			}

			// edges
			if ((faces & Face.NoSideBorders) != 0)
			{
				if (rightPen != null)
				{
					if (topVisible)
					{
						MoveTo3D(graphics, to.x, rightTop, farZ);
						LineTo3D(graphics, rightPen, from.x, from.y, farZ);
					}
					MoveTo3D(graphics, to.x, rightTop, nearZ);
					LineTo3D(graphics, rightPen, from.x, from.y, nearZ);
					if (bottomVisible)
					{
						MoveTo3D(graphics, to.x, to.y, farZ);
						LineTo3D(graphics, rightPen, from.x, leftBottom, farZ);
					}
					MoveTo3D(graphics, to.x, to.y, nearZ);
					LineTo3D(graphics, rightPen, from.x, leftBottom, nearZ);
				}

				if ((faces & Face.LeftBorder) != 0 && leftPen != null)
				{
					int stepX, stepY, stepTop;
					// For raised borders the left highlight moves inward by the slope per pixel of
					// width. Example: from.y 20, rightTop 10 and width 5 give slope 2 and stepTop
					// 1. A level bottom gives stepY -1, so the line runs from (from.x + 1,
					// leftBottom - 1) up to y 19.
					if (raisedBorders && to.x != from.x)
					{
						stepX = 1;
						int slope = (from.y - rightTop) / (to.x - from.x);
						if (slope >= 0)
							stepTop = slope - 1;
						else
							stepTop = -3 + slope;

						slope = (to.y - leftBottom) / (to.x - from.x);
						if (slope < 0)
							stepY = slope / 2;
						else if (slope > 0)
							stepY = slope - 1;
						else
							stepY = -1;
					}
					else
						stepX = stepY = stepTop = 0;

					if (bottomVisible)
					{
						MoveTo3D(graphics, from.x, leftBottom, farZ);
						LineTo3D(graphics, leftPen, from.x, leftBottom, nearZ);
					}
					else
						MoveTo3D(graphics, from.x + stepX, leftBottom + stepY, nearZ);

					LineTo3D(graphics, leftPen, from.x + stepX, from.y - stepTop, nearZ);
					if (topVisible)
						LineTo3D(graphics, leftPen, from.x, from.y - stepTop, farZ);
				}

				if ((faces & Face.RightBorder) != 0 && rightPen != null)
				{
					if (bottomVisible)
					{
						MoveTo3D(graphics, to.x, to.y, farZ);
						LineTo3D(graphics, rightPen, to.x, to.y, nearZ);
					}
					else
						MoveTo3D(graphics, to.x, to.y, nearZ);

					LineTo3D(graphics, rightPen, to.x, rightTop, nearZ);
					if (topVisible)
						LineTo3D(graphics, rightPen, to.x, rightTop, farZ);
				}
			}

			if (secondaryBrush != null)
				secondaryPen.Dispose();
		}

        public void EraseBkgnd(DravoTec.WebForms.Internal.IGraphicsEx graphics, Color background)
        {
        }

		/// <summary>
		/// Rotates a point a quarter turn about the pivot in the x-y plane. With pivot (50, 50),
		/// (60, 50) becomes (50, 60). Pyramid uses it to build horizontal pyramids from vertical
		/// ones.
		/// </summary>
		static void RotatePoint( ref DravoTec.WebForms.Internal.Point3D point, int pivotX, int pivotY )
		{
			int x = point.x;
			int y = point.y;
			point.x = pivotX + ( pivotY - y );
			point.y = pivotY - ( pivotX - x );
		}

		static void RotatePoint( ref Point point, int pivotX, int pivotY )
		{
			int x = point.X;
			int y = point.Y;
			point.X = pivotX + ( pivotY - y );
			point.Y = pivotY - ( pivotX - x );
		}

		/// <summary>
		/// Shrinks center-relative x and y linearly with depth. Perspective 50 gives a factor of
		/// 0.25, so a point at maxDepth keeps 75% of its distance from the center and a point at
		/// minDepth keeps all of it. It is skipped when perspective is 0 or the depth range is
		/// empty, which would otherwise divide by zero.
		/// </summary>
		internal void ApplyPerspective( ref DravoTec.WebForms.Internal.Point3D point )
		{
			if( attributes.Perspective != 0 && maxDepth != minDepth)
			{
				double factor = attributes.Perspective / 200.0;

				double scale = 1.0 - ( point.z - minDepth ) * factor / ( maxDepth - minDepth );

				point.x = (int)(point.x * scale);
				point.y = (int)(point.y * scale);
			}
		}

        /// <summary>
        /// Truncates toward zero after scaling, so fractions of a pixel are dropped.
        /// </summary>
        internal void ApplyScale(ref DravoTec.WebForms.Internal.Point3D point)
        {
            point.x = (int)(point.x * scaleX);
            point.y = (int)(point.y * scaleY);
        }

		/// <summary>
		/// Disposes each brush and pen and sets it to null. That makes repeated calls harmless, and
		/// the null checks elsewhere then see shading as off until SelectColor runs again.
		/// </summary>
		internal void ReleaseResources()
		{
			if( frontBrush != null )
			{
				frontBrush.Dispose();
				frontBrush = null;
			}
			if( topBrush != null )
			{
				topBrush.Dispose();
				topBrush = null;
			}
			if( sideBrush != null )
			{
				sideBrush.Dispose();
				sideBrush = null;
			}
			if( bevelShadowPen != null )
			{
				bevelShadowPen.Dispose();
				bevelShadowPen = null;
			}
			if( bevelHighlightPen != null )
			{
				bevelHighlightPen.Dispose();
				bevelHighlightPen = null;
			}
			if( borderPen != null )
			{
				borderPen.Dispose();
				borderPen = null;
			}
			if( topPen != null )
			{
				topPen.Dispose();
				topPen = null;
			}
			if( sidePen != null )
			{
				sidePen.Dispose();
				sidePen = null;
			}
			if( frontPen != null )
			{
				frontPen.Dispose();
				frontPen = null;
			}
		}

		/// <summary>
		/// Clips a polygon to the band minY..maxY and writes the result to target, returning how
		/// many points were written. A polygon fully outside returns 0. Points inside are copied.
		/// Each point outside is replaced by the crossings of its two edges with the nearest limit,
		/// kept only if they fall within that edge's x and z range. target must hold up to twice
		/// count points.
		/// </summary>
		internal static int ClipPolygon( DravoTec.WebForms.Internal.Point3D[] source, DravoTec.WebForms.Internal.Point3D[] target, int minY, int maxY, int count )
		{
			bool allBelow = true;
			bool allAbove = true;
			for( int index = 0; index < count; index++ )
			{
				if( source[ index ].y >= minY )
					allBelow = false;
				if( source[ index ].y <= maxY )
					allAbove = false;
			}

			if( allBelow || allAbove )
				return 0;

			int result = 0;
			for( int index = 0; index < count; index++ )
			{
				if( source[ index ].y <= maxY && source[ index ].y >= minY )
				{
					target[ result ].x = source[ index ].x;
					target[ result ].y = source[ index ].y;
					target[ result ].z = source[ index ].z;
					result++;
					continue;
				}

				int clipY = source[ index ].y > maxY ? maxY : minY;
				int previous = index - 1;
				if( previous < 0 )
					previous = count - 1;
				int next = ( index + 1 ) % count;

				if( source[ index ].y - source[ previous ].y != 0 )
				{
					// Integer interpolation along the edge from the previous point. Example:
					// previous (0, 0, 0), current (10, 20, 10) and maxY 10 give x 5 and z 5 at y
					// 10.
					target[ result ].x = ( clipY - source[ previous ].y ) * ( source[ index ].x - source[ previous ].x ) / ( source[ index ].y - source[ previous ].y ) + source[ previous ].x;
					target[ result ].y = clipY;
					target[ result ].z = ( clipY - source[ previous ].y ) * ( source[ index ].z - source[ previous ].z ) / ( source[ index ].y - source[ previous ].y ) + source[ previous ].z;

					if( target[ result ].x >= Math.Min( source[ previous ].x, source[ index ].x ) && target[ result ].x <= Math.Max( source[ previous ].x, source[ index ].x ) &&
						target[ result ].z >= Math.Min( source[ previous ].z, source[ index ].z ) && target[ result ].z <= Math.Max( source[ previous ].z, source[ index ].z ) )
						result++;
				}

				if( source[ index ].y - source[ next ].y != 0 )
				{
					target[ result ].x = ( clipY - source[ next ].y ) * ( source[ index ].x - source[ next ].x ) / ( source[ index ].y - source[ next ].y ) + source[ next ].x;
					target[ result ].y = clipY;
					target[ result ].z = ( clipY - source[ next ].y ) * ( source[ index ].z - source[ next ].z ) / ( source[ index ].y - source[ next ].y ) + source[ next ].z;

					if( target[ result ].x >= Math.Min( source[ next ].x, source[ index ].x ) && target[ result ].x <= Math.Max( source[ next ].x, source[ index ].x ) &&
						target[ result ].z >= Math.Min( source[ next ].z, source[ index ].z ) && target[ result ].z <= Math.Max( source[ next ].z, source[ index ].z ) )
						result++;
				}
			}
			return result;
		}

        /// <summary>
        /// Paints a 3-pixel half-transparent hatched strip along the right side of a vertical box
        /// or under a horizontal one, starting 3 pixels in from the near end.
        /// </summary>
        private static void DrawBoxShadow(DravoTec.WebForms.Internal.IGraphicsEx graphics, int x, int y, int width, int height, bool horizontal)
		{
            System.Drawing.Drawing2D.HatchBrush shadow = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, Color.FromArgb(64, 0, 0, 0), System.Drawing.Color.FromArgb(128, 0, 0, 0));

			if( !horizontal )
				graphics.FillRectangle(shadow, x + width, y + 3, 3, height - 3);
			else
				graphics.FillRectangle(shadow, x, y + height, width - 3, 3);

			shadow.Dispose();
		}

		public void Cylinder( DravoTec.WebForms.Internal.IGraphicsEx graphics,  DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to,  Brush brush, Pen pen, Brush capBrush, DravoTec.WebForms.Internal.Face faces, DravoTec.WebForms.Internal.Flag3D flags )
		{
			this.DrawCylinderOrCone(graphics, from, to, brush, pen, capBrush, false, faces, flags, 0, 0);
		}

		public void Cone( DravoTec.WebForms.Internal.IGraphicsEx graphics,  DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to,  Brush brush, Pen pen, Brush capBrush, DravoTec.WebForms.Internal.Face faces, DravoTec.WebForms.Internal.Flag3D flags, int taperLength, int taperStart )
		{
			this.DrawCylinderOrCone(graphics, from, to, brush, pen, capBrush, true, faces, flags, taperLength, taperStart);
		}

		/// <summary>
		/// Builds the silhouette from a front arc and a reversed back arc, or a single apex point
		/// for pointed cones, and fills it with a gradient. It then draws the one end cap that
		/// faces the viewer. Both ends are located by projecting three corners of each end's flat
		/// ellipse frame and mapping the frame onto them with a matrix.
		/// </summary>
		private void DrawCylinderOrCone( IGraphicsEx graphics, Point3D from, Point3D to, Brush brush, Pen pen, Brush capBrush, bool isCone, Face faces, Flag3D flags, int taperLength, int taperStart )
		{
			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			Point3D[] corners = ComputeTaperPoints(ref from, ref to, taperLength, taperStart, horizontal, isCone);

			if( ! attributes.Enabled )
			{
				DrawFlatCylinder(graphics, ref from, ref to, brush, pen, horizontal, isCone, corners);
				return;
			}

			// A cone is pointed when it has no taper setting or the taper reaches exactly the far
			// end of the bar.
			bool pointed = isCone && (taperLength == 0 ||
				(horizontal ? taperLength - taperStart == to.x - from.x : taperLength - taperStart == to.y - from.y));
			bool shaded = this.topBrush != null && (faces & Face.NoShadows) == 0;

			GraphicsPath path = new GraphicsPath();
			Rectangle frontRect;
			Point[] frontPoints = ProjectTriangleFront(corners, horizontal, out frontRect);
			Rectangle backRect;
			Point[] backPoints = ProjectTriangleBack(corners, horizontal, out backRect);

			float startAngle;
			if (attributes.Rotated)
				startAngle = horizontal ? (float)attributes.CombinedAngle : -attributes.AngleY;
			else
				startAngle = horizontal ? 112.5f : -22.5f;
			startAngle = (float)GeometryMath.ResolveEllipseAngle(startAngle, frontRect.Width / 2, frontRect.Height / 2, horizontal);
			float sweepAngle = 180f;

			if (isCone)
				AdjustConeArc(from, to, taperLength, taperStart, frontPoints, horizontal, ref startAngle, ref sweepAngle);

			Point gradientStart;
			Point gradientEnd;
			Matrix frontMatrix = AddEllipseArc(path, frontRect, frontPoints, startAngle, sweepAngle, out gradientStart, out gradientEnd);
			Matrix backMatrix = null;
			// A zero-length line at the apex stands in for the back arc, so the closed figure
			// converges on that point.
			if (pointed)
				path.AddLine(backPoints[0], backPoints[0]);
			else
			{
				Point backStart;
				Point backEnd;
				// The back arc runs backwards from where the front arc ended, so the path goes
				// around the outline without crossing itself.
				backMatrix = AddEllipseArc(path, backRect, backPoints, startAngle + sweepAngle, -sweepAngle, out backStart, out backEnd);
			}
			path.CloseFigure();

			// The gradient runs across the bar. Vertical bars use the horizontal span of the front
			// arc's bounds, and oblique horizontal bars use its vertical span.
			if (!horizontal)
				gradientEnd.Y = gradientStart.Y;
			else if (!attributes.Rotated)
				gradientEnd.X = gradientStart.X;
			else
			{
				Point3D baseStart = new Point3D(from.x, from.y, from.z);
				Point3D baseEnd = new Point3D(to.x, from.y, from.z);
				Point projectedStart = Project(ref baseStart);
				Point projectedEnd = Project(ref baseEnd);
				// For rotated horizontal bars, this measures the screen angle of the projected
				// axis. The gradient start is then placed on the perpendicular through the
				// gradient end, at the original gradient length.
				startAngle = (float)Math.Atan2(-(projectedEnd.Y - projectedStart.Y), projectedEnd.X - projectedStart.X);
				double distance = Math.Sqrt((gradientEnd.Y - gradientStart.Y) * (gradientEnd.Y - gradientStart.Y) + (gradientEnd.X - gradientStart.X) * (gradientEnd.X - gradientStart.X));
				gradientStart.X = (int)(gradientEnd.X + distance * Math.Sin(-startAngle));
				gradientStart.Y = (int)(gradientEnd.Y - distance * Math.Cos(-startAngle));
			}

			if ((faces & (Face.Front | Face.Back | Face.Right | Face.Left)) != 0)
			{
				Brush fill = this.CreateGradientBrush(gradientStart, gradientEnd, brush);
				graphics.FillPath(fill, path);
				if (pen != null)
					graphics.DrawPath(pen, path);
				if (fill != brush)
					fill.Dispose();
			}
			path.Dispose();

			// reversed means the bar runs toward smaller coordinates, which swaps which cap counts
			// as top and which as bottom.
			bool reversed = horizontal ? from.x > to.x : from.y > to.y;
			Point3D normal;
			bool backVisible;
			if (horizontal)
				backVisible = IsVisible(reversed ? -100 : 100, 0, 0, out normal);
			else
				backVisible = IsVisible(0, reversed ? -100 : 100, 0, out normal);

			Face backCap = reversed ? Face.Bottom : Face.Top;
			Face frontCap = reversed ? Face.Top : Face.Bottom;

			// A zero normal.z means the axis lies flat in the screen plane, so neither cap is
			// drawn.
			if (normal.z != 0)
			{
				Brush capFill;
				if (shaded)
					capFill = capBrush != null ? capBrush : this.topBrush;
				else
					capFill = brush;

				if (backVisible)
				{
					if ((faces & backCap) != 0 && !pointed)
						DrawTransformedEllipse(graphics, backMatrix, capFill, pen, backRect);
				}
				else if ((faces & frontCap) != 0)
					DrawTransformedEllipse(graphics, frontMatrix, capFill, pen, frontRect);
			}

			if (frontMatrix != null)
				frontMatrix.Dispose();
			if (backMatrix != null)
				backMatrix.Dispose();
		}

		/// <summary>
		/// Returns the four corners of the bar's outline in the plane through its axis. For
		/// cylinders they are the box extents. For cones each end moves inward by offsets from
		/// MultiplyDivide of the taper values, and without a taper length the start end closes to a
		/// point.
		/// </summary>
		private static DravoTec.WebForms.Internal.Point3D[] ComputeTaperPoints(ref DravoTec.WebForms.Internal.Point3D from, ref DravoTec.WebForms.Internal.Point3D to, int taperLength, int taperStart, bool horizontal, bool isCone)
		{
			DravoTec.WebForms.Internal.Point3D[] corners = null;
			int startOffset = 0;
			int endOffset = 0;
			int startDepth = 0;
			int endDepth = 0;

			if (isCone)
			{
				int halfWidth = horizontal ? (to.y - from.y) / 2 : (to.x - from.x) / 2;
				int halfDepth = (to.z - from.z) / 2;
				if (taperLength != 0)
				{
					int length = horizontal ? to.x - from.x : to.y - from.y;
					startDepth = DrawingHelper.MultiplyDivide(taperStart + length, halfDepth, taperLength);
					endDepth = DrawingHelper.MultiplyDivide(taperStart, halfDepth, taperLength);
					startOffset = DrawingHelper.MultiplyDivide(taperStart + length, halfWidth, taperLength);
					endOffset = DrawingHelper.MultiplyDivide(taperStart, halfWidth, taperLength);
				}
				else
				{
					startDepth = halfDepth;
					startOffset = halfWidth;
				}
			}

			if (horizontal)
			{
				corners = new DravoTec.WebForms.Internal.Point3D[4];
				corners[0] = new DravoTec.WebForms.Internal.Point3D(from.x, from.y + endOffset, from.z + endDepth);
				corners[1] = new DravoTec.WebForms.Internal.Point3D(to.x, from.y + startOffset, to.z - startDepth);
				corners[2] = new DravoTec.WebForms.Internal.Point3D(to.x, to.y - startOffset, from.z + startDepth);
				corners[3] = new DravoTec.WebForms.Internal.Point3D(from.x, to.y - endOffset, to.z - endDepth);
			}
			else
			{
				corners = new DravoTec.WebForms.Internal.Point3D[4];
				corners[0] = new DravoTec.WebForms.Internal.Point3D(from.x + startOffset, from.y, from.z + startDepth);
				corners[1] = new DravoTec.WebForms.Internal.Point3D(to.x - startOffset, from.y, to.z - startDepth);
				corners[2] = new DravoTec.WebForms.Internal.Point3D(to.x - endOffset, to.y, from.z + endDepth);
				corners[3] = new DravoTec.WebForms.Internal.Point3D(from.x + endOffset, to.y, to.z - endDepth);
			}
			return corners;
		}

		/// <summary>
		/// Disabled mode draws a cylinder as a gradient-filled rectangle and a cone as the corner
		/// quadrilateral. Polygon3D keeps x and y unchanged here, since projection is disabled.
		/// </summary>
		private void DrawFlatCylinder(DravoTec.WebForms.Internal.IGraphicsEx graphics, ref DravoTec.WebForms.Internal.Point3D from, ref DravoTec.WebForms.Internal.Point3D to, Brush brush, Pen pen, bool horizontal, bool isCone, DravoTec.WebForms.Internal.Point3D[] corners)
		{
			Point gradientStart;
			Point gradientEnd;
			if( !horizontal )
			{
				gradientStart = new Point( from.x, from.y );
				gradientEnd = new Point( to.x, from.y );
			}
			else
			{
				gradientStart = new Point( from.x, from.y );
				gradientEnd = new Point( from.x, to.y );
			}

			Brush fill = this.CreateGradientBrush( gradientStart, gradientEnd, brush );

			if( !isCone )
			{
				Rectangle bounds = new Rectangle( Math.Min( from.x, to.x ),
					Math.Min( from.y, to.y ),
					Math.Abs(to.x - from.x),
					Math.Abs(to.y - from.y));
				graphics.FillRectangle( fill, bounds );
				if( pen != null )
					graphics.DrawRectangle( pen, bounds );
			}
			else
				Polygon3D( graphics, corners, corners.Length, fill, pen );

			if( fill != brush )
				fill.Dispose();
		}

		/// <summary>
		/// bounds is the end ellipse's flat frame, in (z, y) for horizontal bars and (x, z)
		/// otherwise. The three returned points are where the frame's upper-left, upper-right and
		/// lower-left corners land after projection, which is the order the Matrix(Rectangle,
		/// Point[]) constructor expects.
		/// </summary>
		public Point[] ProjectTriangleFront( Point3D[] corners, bool horizontal, out Rectangle bounds )
		{
			Point3D[] triangle = new Point3D[ 3 ];
			if( horizontal )
			{
				triangle[ 0 ] = new Point3D( corners[ 0 ].x, corners[ 0 ].y, corners[ 0 ].z );
				triangle[ 1 ] = new Point3D( corners[ 0 ].x, corners[ 0 ].y, corners[ 3 ].z );
				triangle[ 2 ] = new Point3D( corners[ 0 ].x, corners[ 3 ].y, corners[ 0 ].z );
				bounds = new Rectangle( corners[ 0 ].z, corners[ 0 ].y, corners[ 3 ].z - corners[ 0 ].z, corners[ 3 ].y - corners[ 0 ].y );
			}
			else
			{
				triangle[ 0 ] = new Point3D( corners[ 3 ].x, corners[ 2 ].y, corners[ 3 ].z );
				triangle[ 1 ] = new Point3D( corners[ 2 ].x, corners[ 2 ].y, corners[ 3 ].z );
				triangle[ 2 ] = new Point3D( corners[ 3 ].x, corners[ 2 ].y, corners[ 2 ].z );
				bounds = new Rectangle( corners[ 3 ].x, corners[ 2 ].z, corners[ 2 ].x - corners[ 3 ].x, corners[ 3 ].z - corners[ 2 ].z );
			}
			return this.ProjectPoints( triangle, 3 );
		}

		public Point[] ProjectTriangleBack( Point3D[] corners, bool horizontal, out Rectangle bounds )
		{
			Point3D[] triangle = new Point3D[ 3 ];
			if( horizontal )
			{
				triangle[ 0 ] = new Point3D( corners[ 1 ].x, corners[ 1 ].y, corners[ 2 ].z );
				triangle[ 1 ] = new Point3D( corners[ 1 ].x, corners[ 1 ].y, corners[ 1 ].z );
				triangle[ 2 ] = new Point3D( corners[ 1 ].x, corners[ 2 ].y, corners[ 2 ].z );
				bounds = new Rectangle( corners[ 2 ].z, corners[ 1 ].y, corners[ 1 ].z - corners[ 2 ].z, corners[ 2 ].y - corners[ 1 ].y );
			}
			else
			{
				triangle[ 0 ] = new Point3D( corners[ 0 ].x, corners[ 0 ].y, corners[ 1 ].z );
				triangle[ 1 ] = new Point3D( corners[ 1 ].x, corners[ 0 ].y, corners[ 1 ].z );
				triangle[ 2 ] = new Point3D( corners[ 0 ].x, corners[ 0 ].y, corners[ 0 ].z );
				bounds = new Rectangle( corners[ 0 ].x, corners[ 0 ].z, corners[ 1 ].x - corners[ 0 ].x + 1, Math.Abs( corners[ 1 ].z - corners[ 0 ].z ) + 1 );
			}
			return this.ProjectPoints( triangle, 3 );
		}

		/// <summary>
		/// Only in rotated mode, widens or replaces the front arc of a cone so the outline meets
		/// the lines running from the apex. Radii and the center come from the projected frame,
		/// with integer halving. An apex inside the ellipse's extent makes the whole 360 degrees
		/// the outline; a delta of 0 gives an infinite ratio, which counts as inside.
		/// </summary>
		private void AdjustConeArc( DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to, int taperLength, int taperStart, Point[] points, bool horizontal, ref float startAngle, ref float sweepAngle )
		{
			if( !attributes.Rotated )
				return;

			if( points[ 2 ].Y == points[ 0 ].Y )
				return;

			double radiusX = Math.Abs( points[ 1 ].X - points[ 2 ].X ) / 2;
			double radiusY = Math.Abs( points[ 0 ].Y - points[ 2 ].Y ) / 2;
			if( radiusX == 0.0 || radiusY == 0.0 )
				return;

			double ellipseX = ( points[ 0 ].X + points[ 1 ].X ) / 2;
			double ellipseY = ( points[ 0 ].Y + points[ 2 ].Y ) / 2;
			double deltaX;
			double deltaY;
			bool inside;
			if( ! horizontal )
			{
				DravoTec.WebForms.Internal.Point3D apex = new DravoTec.WebForms.Internal.Point3D( taperLength != 0 ? from.x + taperLength - taperStart : to.x, ( from.y + to.y ) / 2,
					( from.z + to.z ) / 2 );

				Point projected = Project( ref apex);
				deltaX = projected.X - ellipseX;
				deltaY = ellipseY - projected.Y;
				inside = radiusX * radiusX / ( deltaY * deltaY ) >= 1.0;
			}
			else
			{
				DravoTec.WebForms.Internal.Point3D apex = new DravoTec.WebForms.Internal.Point3D( ( from.x + to.x ) / 2, taperLength != 0 ? to.y - taperLength + taperStart : from.y,
					( from.z + to.z ) / 2 );

				Point projected = Project( ref apex);
				deltaY = projected.X - ellipseX;
				deltaX = ellipseY - projected.Y;
				inside = radiusY * radiusY / ( deltaX * deltaX ) >= 1.0;
			}

			if( inside )
			{
				startAngle = 0f;
				sweepAngle = 360f;
				return;
			}

			double tangentX;
			double tangentY;
			if( horizontal )
			{
				// Example for vertical bars: radiusX 40, radiusY 10 and deltaX 20 give tangentX
				// 34.64 scaled to 8.66 and tangentY 5, so atan2 gives 30 degrees before
				// ResolveEllipseAngle.
				tangentX = radiusY * Math.Sqrt( ( deltaY * deltaY - radiusX * radiusX ) / ( deltaY * deltaY ) );
				tangentY = radiusX * radiusX / deltaY;
				tangentY *= radiusX / radiusY;
			}
			else
			{
				tangentX = radiusX * Math.Sqrt( ( deltaX * deltaX - radiusY * radiusY ) / ( deltaX * deltaX ) );
				tangentY = radiusY * radiusY / deltaX;
				tangentX *= radiusY / radiusX;
			}

			double angle = GeometryMath.RadiansToDegrees( Math.Atan2( tangentY, tangentX ) );
			angle = GeometryMath.ResolveEllipseAngle( angle, radiusX, radiusY, horizontal );

			if( attributes.AngleX > 90 )
				angle = -angle;

			// The arc gains the tangent angle at each end, so a 180-degree sweep grows by twice
			// that angle.
			startAngle -= (float)angle;
			sweepAngle += (float)(angle * 2);
		}

		/// <summary>
		/// Frames larger than 2 pixels each way get a real arc mapped through the frame matrix,
		/// which is returned for cap drawing and must be disposed by the caller. Thinner frames add
		/// a straight line between the first two points instead and return null. The outputs are
		/// the corners of the whole path's bounds so far.
		/// </summary>
		private static Matrix AddEllipseArc( GraphicsPath path, Rectangle bounds, Point[] points, float startAngle, float sweepAngle, out Point topLeft, out Point bottomRight )
		{
			Matrix matrix = null;
			if ( bounds.Width > 2 && bounds.Height > 2 )
			{
				GraphicsPath arc = new GraphicsPath();
                arc.AddArc(bounds, startAngle, sweepAngle);
				matrix = new Matrix( bounds, points );
				arc.Transform( matrix );
				path.AddPath( arc, true );
				arc.Dispose();
			}
			else if( startAngle > 0 )
			{
				path.AddLine( points[ 0 ].X, points[ 0 ].Y, points[ 1 ].X, points[ 1 ].Y );
			}
			else
			{
				path.AddLine( points[ 1 ].X, points[ 1 ].Y, points[ 0 ].X, points[ 0 ].Y );
			}

			RectangleF extent = path.GetBounds();
			topLeft = new Point( (int)extent.X, (int)extent.Y );
			bottomRight = new Point( (int)extent.Right, (int)extent.Bottom );
            return matrix;
		}

		/// <summary>
		/// Returns a new gradient only when shadows are on and the points are more than 2 apart;
		/// otherwise it returns defaultBrush. Callers dispose the result only when it differs from
		/// the brush they passed. The blend goes from the light tone at both ends to the base color
		/// in the middle.
		/// </summary>
		private Brush CreateGradientBrush( Point start, Point end, Brush defaultBrush )
		{
			if( attributes.Shadow != Shadow.None && GeometryMath.DistanceBetween( start, end ) > 2 )
			{
				Color tone1;
				Color tone2;
				Color tone3;
				Color tone4;
				DrawingHelper.GetBevelColors( color, out tone1, out tone2, out tone3, out tone4 );
				if( gradientBlend == null )
				{
					gradientBlend = new Blend( 3 );
					gradientBlend.Factors[ 0 ] = 0.0f;
					gradientBlend.Factors[ 1 ] = 1.0f;
					gradientBlend.Factors[ 2 ] = 0.0f;

					gradientBlend.Positions[ 0 ] = 0.0f;
					gradientBlend.Positions[ 1 ] = 0.5f;
					gradientBlend.Positions[ 2 ] = 1.0f;
				}
				LinearGradientBrush gradient = new LinearGradientBrush( start, end, tone2, color );
				gradient.Blend = gradientBlend;
				return gradient;
			}
			return defaultBrush;
		}

        /// <summary>
        /// Draws an end cap by temporarily setting the frame matrix as the graphics transform and
        /// filling and outlining the frame's ellipse. A null matrix, from a degenerate frame, or a
        /// failure to set the transform draws nothing.
        /// </summary>
        private static void DrawTransformedEllipse(DravoTec.WebForms.Internal.IGraphicsEx graphics, System.Drawing.Drawing2D.Matrix matrix, Brush brush, Pen pen, Rectangle bounds)
        {
            if (matrix == null)
                return;

            System.Drawing.Drawing2D.Matrix saved = graphics.Transform;
            try
            {
                graphics.Transform = matrix;
            }
            catch
            {
                return;
            }

            if (brush != null)
                graphics.FillEllipse(brush, bounds.X, bounds.Y, bounds.Width, bounds.Height);

            if (pen != null)
                graphics.DrawEllipse(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);

            graphics.Transform = saved;
        }

		/// <summary>
		/// Builds a regular polygon base at to.y and either an apex or a smaller top polygon at
		/// from.y. It draws each visible side, shading it by how far its position in the drawing
		/// order is from the middle, then draws a flat outline in disabled mode or the visible cap
		/// in 3D mode. Horizontal pyramids are built upright after rotating from and to, and each
		/// face is rotated back before drawing.
		/// </summary>
		public void Pyramid( DravoTec.WebForms.Internal.IGraphicsEx graphics,  DravoTec.WebForms.Internal.Point3D from, DravoTec.WebForms.Internal.Point3D to,  Brush brush, Pen pen, Brush capBrush, DravoTec.WebForms.Internal.Face faces, DravoTec.WebForms.Internal.Flag3D flags, int taperLength, int taperStart, int sides )
		{
			BorderEffect effect = (BorderEffect)(((int)faces) & 0x00ffff);
			// The caller's corners are kept because from and to may be rotated below, and the flat
			// fallback box needs the originals.
			Point3D originalFrom = from;
			Point3D originalTo = to;

			Pen innerPen;
			if( (flags & DravoTec.WebForms.Internal.Flag3D.InternalBorder) != 0 )
			    innerPen = pen;
            else
                innerPen = null;

			Point3D[] basePoints = new Point3D[MaxPolygonPoints];
			Point3D[] topPoints = new Point3D[MaxPolygonPoints];
			Point3D[] sideFace = new Point3D[4];

			int pivotX = (from.x + to.x) / 2;
			int pivotY = (from.y + to.y) / 2;
			int pivotZ = (from.z + to.z) / 2;

			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			// An odd sum means the pivot was truncated by integer division; to.y is lowered by one
			// after the rotation in that case.
			bool oddWidth = ((from.x + to.x) & 1) != 0;

			if (horizontal)
			{
				RotatePoint(ref from, pivotX, pivotY);
				RotatePoint(ref to, pivotX, pivotY);
				if (from.x > to.x)
					DrawingHelper.SwapInts(ref from.x, ref to.x);
				if (oddWidth)
					to.y = to.y - 1;
			}

			bool reversed = from.y > to.y;
			int height = to.y - from.y;
			int width = to.x - from.x;
			int depth = to.z - from.z;
			int radiusX = width / 2;
			int radiusZ = depth / 2;
			bool pointed = true;
			Point3D[] bottom = basePoints;
			Point3D[] top = topPoints;
			int segments = sides;
			int count;
			double step;

			// With a taper, the base is inset by taperStart and the top by taperStart plus height.
			// Without one, pointed stays true and the sides meet at the apex.
			if (taperLength != 0)
			{
				int insetX = DrawingHelper.MultiplyDivide(taperStart, radiusX, taperLength);
				int insetZ = DrawingHelper.MultiplyDivide(taperStart, radiusZ, taperLength);
				count = BuildRegularPolygon(segments, pivotX, to.y, pivotZ, radiusX - insetX, radiusZ - insetZ, bottom, out step, -1);
				insetX = DrawingHelper.MultiplyDivide(taperStart + height, radiusX, taperLength);
				insetZ = DrawingHelper.MultiplyDivide(taperStart + height, radiusZ, taperLength);

				if (horizontal)
					pointed = taperLength - taperStart == to.x - from.x;
				else
					pointed = taperLength - taperStart == to.y - from.y;

				if (!pointed)
					BuildRegularPolygon(segments, pivotX, from.y, pivotZ, radiusX - insetX, radiusZ - insetZ, top, out step, -1);
			}
			else
			{
				// Passing to.x snaps the rightmost base vertices exactly onto the box's right
				// edge.
				count = BuildRegularPolygon(segments, pivotX, to.y, pivotZ, radiusX, radiusZ, bottom, out step, to.x);
				for (int index = 0; index < segments; index++)
					top[index] = bottom[index];
				for (int index = 0; index < segments; index++)
					top[index].y = from.y;
			}

			// Drawing starts at the middle vertex. Rotation adds AngleY in whole steps: with 4
			// sides, 30 degrees rounds to 0 steps (startIndex 1) and 60 degrees to 1 step
			// (startIndex 2).
			int startIndex = (count - 1) / 2;
			if (attributes.Rotated)
			{
				startIndex += (int)Math.Floor(GeometryMath.DegreesToRadians(attributes.AngleY) / step + 0.5);
				startIndex %= count;
			}

			bool shaded = attributes.Enabled && attributes.Shadow != Shadow.None && (flags & Flag3D.NoShadow) == 0;
			Color shade = this.color;
			int red, green, blue, alpha, shadeSteps;
			if (shaded)
			{
				red = shade.R;
				green = shade.G;
				blue = shade.B;
				alpha = shade.A;
				// More steps give gentler darkening: three per side for pointed or tapered
				// pyramids, two otherwise.
				shadeSteps = count * (pointed || taperLength != 0 ? 3 : 2);
			}
			else
			{
				blue = green = red = 0;
				alpha = 255;
				shadeSteps = 1;
			}

			int halfCount = count / 2;
			int faceCount = pointed ? 3 : 4;
			Point[] outline = null;

			// The flat outline uses base vertices 1 and 3, the leftmost and rightmost for the
			// polygon's vertex order, plus the apex or the matching top vertices.
			if (!attributes.Enabled && (taperLength != 0 || pointed))
			{
				outline = new Point[faceCount];
				outline[0].X = bottom[1].x;
				outline[0].Y = to.y;
				outline[1].X = bottom[3].x;
				outline[1].Y = to.y;
				outline[2].Y = from.y;
				if (pointed)
					outline[2].X = (from.x + to.x) / 2;
				else
				{
					outline[2].X = top[3].x;
					outline[3].X = top[1].x;
					outline[3].Y = from.y;
				}

				if (horizontal)
				{
					for (int index = 0; index < faceCount; index++)
						RotatePoint(ref outline[index], pivotX, pivotY);
				}
			}

			if (to.y != from.y)
			{
				int current = startIndex;
				for (int side = 0; side < count; side++)
				{
					int next = (current + 1) % count;
					// In reversed mode the swap flips the winding so the visibility test still
					// works. current then already holds the later index, so it advances without
					// the assignment at the end of the loop.
					if (reversed)
						DrawingHelper.SwapInts(ref current, ref next);

					BuildPyramidSide(pointed, sideFace, ref from, ref to, bottom, top, current, next);
					if (horizontal)
					{
						for (int index = 0; index < faceCount; index++)
							RotatePoint(ref sideFace[index], pivotX, pivotY);
					}

					Point3D normal;
					if (IsPlaneVisible(ref sideFace, out normal))
					{
						if (shaded)
						{
							// Each visible side gets its own brush and pen in the computed shade,
							// both disposed right after drawing.
							shade = GetShadeColor(side, alpha, red, green, blue, count, halfCount, shadeSteps);
							Brush faceBrush = new SolidBrush(shade);
							Pen facePen = new Pen(shade);
							this.DrawFace(graphics, sideFace, faceCount, faceBrush, facePen, innerPen, Face.None);
							facePen.Dispose();
							faceBrush.Dispose();
						}
						else
						{
							Pen outlinePen = innerPen != null ? innerPen : new Pen(brush);
							Polygon3D(graphics, sideFace, faceCount, brush, outlinePen);
							if (innerPen == null)
								outlinePen.Dispose();
						}
					}

					if (!reversed)
						current = next;
				}
			}

			// The flat outline is drawn in disabled mode unless InternalBorder is set, and only
			// when there is a border effect or a visible pen. Boxes without a taper and that are
			// not pointed use the flat box path instead.
			if (!attributes.Enabled && (flags & Flag3D.InternalBorder) == 0 &&
				(effect != BorderEffect.None || pen.Color != Color.Transparent))
			{
				if (outline == null)
					DrawFlatBox(graphics, ref originalFrom, ref originalTo, (Brush)null, pen, faces, flags, effect);
				else
				{
					Pen edgePen;
					if (effect == BorderEffect.Raised)
					{
						shade = GetShadeColor(count / 4, alpha, red, green, blue, count, halfCount, shadeSteps);
						edgePen = DrawingHelper.CreateBorderPen(pen, shade, effect);
					}
					else
						edgePen = pen;

					// The left edge and the top edge use the plain pen; the right edge and the
					// base use edgePen, which carries the raised tone when requested.
					graphics.DrawLine(pen, outline[0].X, outline[0].Y, outline[faceCount - 1].X, outline[faceCount - 1].Y);
					if ((faces & Face.Top) != 0 && !pointed)
						graphics.DrawLine(pen, outline[2].X, outline[2].Y, outline[3].X, outline[3].Y);
					graphics.DrawLine(edgePen, outline[1].X, outline[1].Y, outline[2].X, outline[2].Y);
					if ((faces & Face.Bottom) != 0)
						graphics.DrawLine(edgePen, outline[0].X, outline[0].Y, outline[1].X, outline[1].Y);

					if (effect == BorderEffect.Raised)
						edgePen.Dispose();
				}
			}

			if (!attributes.Enabled)
				return;

			Brush capFill;
			if (shaded)
				capFill = capBrush != null ? capBrush : this.topBrush;
			else
				capFill = brush;

			Face nearCap = reversed ? Face.Bottom : Face.Top;
			Face farCap = reversed ? Face.Top : Face.Bottom;

			Point3D capNormal;
			bool topVisible;
			// Only the cap about to be drawn is rotated, and it is rotated in place in its vertex
			// array.
			if (horizontal)
			{
				topVisible = IsVisible(reversed ? -100 : 100, 0, 0, out capNormal);
				Point3D[] cap = topVisible ? top : bottom;
				for (int index = 0; index < count; index++)
					RotatePoint(ref cap[index], pivotX, pivotY);
			}
			else
				topVisible = IsVisible(0, reversed ? -100 : 100, 0, out capNormal);

			if (topVisible)
			{
				if ((faces & nearCap) != 0 && !pointed)
					Polygon3D(graphics, top, count, capFill, innerPen);
			}
			else if ((faces & farCap) != 0)
				Polygon3D(graphics, bottom, count, capFill, innerPen);
		}

		/// <summary>
		/// Clamps the side count to 2..32 and places the vertices on an ellipse in the x-z plane,
		/// stepping by equal angles through sine and cosine updates. With 4 sides and radii 10, the
		/// offsets are (0, +10), (-10, 0), (0, -10) and (+10, 0). Rounding uses Math.Floor of the
		/// value plus 0.5.
		/// </summary>
		private static int BuildRegularPolygon( int sides, int originX, int y, int originZ, int radiusX, int radiusZ, Point3D[] points, out double step, int clampX )
		{
			sides = Math.Max( Math.Abs( sides ), 2 );
			sides = Math.Min( sides, MaxPolygonPoints );
			double angle = 2.0 * Math.PI / sides;
			double stepSin = Math.Sin( angle );
			double stepCos = Math.Cos( angle );
			double cosine = 1.0;
			double sine = 0.0;

			for( int index = 0; index < sides; index++ )
			{
				points[ index ].y = y;
				points[ index ].x = originX + (int)Math.Floor( radiusX * sine + 0.5 );
				points[ index ].z = originZ + (int)Math.Floor( radiusZ * cosine + 0.5 );
				double nextCosine = cosine * stepCos + sine * stepSin;
				sine = sine * stepCos - cosine * stepSin;
				cosine = nextCosine;
			}

			step = angle;
			// clampX of -1 skips the snapping below.
			if( clampX == -1 )
				return sides;

			int maxX = int.MinValue;
			int maxIndex = -1;
			for( int index = 0; index < sides; index++ )
			{
				if( points[ index ].x > maxX )
				{
					maxIndex = index;
					maxX = points[ index ].x;
				}
			}

			if( maxIndex == -1 )
				return sides;

			for( int index = 0; index < sides; index++ )
			{
				if( points[ index ].x == maxX )
					points[ index ].x = clampX;
			}
			return sides;
		}

		/// <summary>
		/// Pointed faces are triangles from the box's center apex down to the two base vertices.
		/// Otherwise the face is a quad of top second, bottom second, bottom first and top first,
		/// which keeps the winding consistent for IsPlaneVisible.
		/// </summary>
		private static void BuildPyramidSide( bool pointed, Point3D[] face, ref Point3D from, ref Point3D to, Point3D[] bottom, Point3D[] top, int first, int second )
		{
			if( pointed )
			{
				face[ 0 ].y = from.y;
				face[ 0 ].x = ( from.x + to.x ) / 2;
				face[ 0 ].z = ( from.z + to.z ) / 2;
				face[ 1 ].y = face[ 2 ].y = to.y;
				face[ 1 ].x = bottom[ second ].x;
				face[ 1 ].z = bottom[ second ].z;
				face[ 2 ].x = bottom[ first ].x;
				face[ 2 ].z = bottom[ first ].z;
				return;
			}

			face[ 0 ].y = from.y;
			face[ 1 ].y = to.y;
			face[ 2 ].y = to.y;
			face[ 3 ].y = from.y;
			face[ 0 ].x = top[ second ].x;
			face[ 1 ].x = bottom[ second ].x;
			face[ 2 ].x = bottom[ first ].x;
			face[ 3 ].x = top[ first ].x;
			face[ 0 ].z = top[ second ].z;
			face[ 1 ].z = bottom[ second ].z;
			face[ 2 ].z = bottom[ first ].z;
			face[ 3 ].z = top[ first ].z;
		}

		private static Color GetShadeColor( int index, int alpha, int red, int green, int blue, int count, int halfCount, int steps )
		{
			// Darkens by distance from the middle of the sequence. With count 4 and steps 12, a
			// red of 200 becomes 134 at distance 1 and 67 at distance 2.
			int distance = index < halfCount ? index : count - index;
			return DrawingHelper.ColorFromArgb( alpha, red - distance * red * 4 / steps, green - distance * green * 4 / steps, blue - distance * blue * 4 / steps );
		}

		/// <summary>
		/// Only the center is projected; the radius is used as pixels, with no scale or
		/// perspective. A radius of 0 draws nothing.
		/// </summary>
		public void Sphere( DravoTec.WebForms.Internal.IGraphicsEx graphics, DravoTec.WebForms.Internal.Point3D center, int radius, Brush brush, Pen pen )
		{
			if( radius == 0 )
				return;

			Point projected = Project( ref center );
			bool shaded = this.topBrush != null;
			DrawSphere( graphics, projected.X - radius, projected.Y - radius, radius * 2, radius * 2, brush, pen, shaded, this.color );
		}

		/// <summary>
		/// Shaded spheres use a path gradient with the highlight tone at one third of the height
		/// and the darker tone at the rim.
		/// </summary>
		public static void DrawSphere( DravoTec.WebForms.Internal.IGraphicsEx graphics, int x, int y, int width, int height, Brush brush, Pen pen, bool shaded, Color color )
		{
			if( !shaded )
			{
				graphics.FillEllipse( brush, x, y, width, height );
				graphics.DrawEllipse( pen, x, y, width, height );
			}
			else
			{
				GraphicsPath path = new GraphicsPath();
				path.AddEllipse( x, y, width, height );
				PathGradientBrush gradient = new PathGradientBrush( path );
				path.Dispose();

				Color tone1;
				Color tone2;
				Color tone3;
				Color tone4;
				DrawingHelper.GetBevelColors( color, out tone1, out tone2, out tone3, out tone4 );
				gradient.CenterColor = tone4;
				gradient.CenterPoint = (PointF)new Point( x + width / 2, y + height / 3 );
				gradient.SurroundColors = new Color[]{tone2};
				graphics.FillEllipse( gradient, x, y, width, height );
				graphics.DrawEllipse( pen, x, y, width, height );
				gradient.Dispose();
			}
        }

		/// <summary>
		/// Builds a ring sector, outer arc then reversed inner arc, or a plain pie, and fills it.
		/// InternalBorder outlines the whole path; otherwise only the arcs are stroked. An
		/// OutOfMemoryException while stroking is swallowed and the fill remains. The caller
		/// disposes the returned path.
		/// </summary>
		private static GraphicsPath DrawPieShape(DravoTec.WebForms.Internal.IGraphicsEx graphics, ref Rectangle bounds, double startAngle, double sweepAngle, Pen pen, Brush brush, DravoTec.WebForms.Internal.Flag3D flags, ref Rectangle innerBounds)
		{
			GraphicsPath path = new GraphicsPath();

			if( (flags & DravoTec.WebForms.Internal.Flag3D.PieHole) != 0 )
			{
				path.AddArc(bounds, (float)startAngle, (float)sweepAngle);
				path.AddArc(innerBounds, (float)(startAngle + sweepAngle), (float)(-sweepAngle));
				path.CloseFigure();
				graphics.FillPath(brush, path);

				try
				{
					if( ( flags & DravoTec.WebForms.Internal.Flag3D.InternalBorder ) != 0 )
						graphics.DrawPath(pen, path);
					else
					{
						graphics.DrawArc(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, startAngle, sweepAngle);
						graphics.DrawArc(pen, innerBounds.Left, innerBounds.Top, innerBounds.Width, innerBounds.Height, startAngle + sweepAngle, -sweepAngle);
					}
				}
				catch( OutOfMemoryException )
				{
				}
			}
			else
			{
				path.AddPie(bounds, (float)startAngle, (float)sweepAngle);
				graphics.FillPath(brush, path);

				try
				{
					if( ( flags & DravoTec.WebForms.Internal.Flag3D.InternalBorder ) != 0 )
						graphics.DrawPath( pen, path );
					else
						graphics.DrawArc(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, startAngle, sweepAngle);
				}
				catch( OutOfMemoryException )
				{
				}
			}

			return path;
		}

        /// <summary>
        /// In 3D mode, draws the visible part of the inner hole wall, then the outer wall between
        /// the top arc and a copy shifted down by thickness, then the top face. drawEdges adds the
        /// radial side walls. GDI+ angles run clockwise from the x-axis with y down, so 0..180 is
        /// the front half facing the viewer.
        /// </summary>
        public void PieSlice(DravoTec.WebForms.Internal.IGraphicsEx graphics, ref Rectangle bounds, double startAngle, double sweepAngle, Brush brush, Pen pen, DravoTec.WebForms.Internal.Flag3D flags, int thickness, ref Rectangle innerBounds, bool drawEdges, bool gradient)
		{
			Color tone1;
			Color tone2;
			Color tone3;
			Color tone4;
			DrawingHelper.GetBevelColors( this.color, out tone1, out tone2, out tone3, out tone4 );
			// This changes the caller's pen, and the change stays in effect after this call.
			pen.Alignment = PenAlignment.Inset;

			GraphicsPath path;
			Blend blend;

			if( !attributes.Enabled )
			{
				if( !gradient )
				{
					path = DrawPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, brush, flags, ref innerBounds);
					path.Dispose();
					return;
				}

				path = new GraphicsPath();
				path.AddEllipse( bounds );
				PathGradientBrush gradientBrush = new PathGradientBrush( path );
				path.Dispose();

				if( (flags & Flag3D.PieHole) == 0 )
				{
					blend = new Blend( 3 );
					blend.Factors[ 0 ] = 1.0f;
					blend.Factors[ 1 ] = 0.0f;
					blend.Factors[ 2 ] = 0.0f;
					blend.Positions[ 0 ] = 0.0f;
					blend.Positions[ 1 ] = 0.2f;
					blend.Positions[ 2 ] = 1.0f;
				}
				else
				{
					blend = new Blend( 5 );
					// The fraction of the radius that the ring covers. For example, outer width
					// 200 and inner 100 give 0.5, so the stops sit at 0, 0.2, 0.301, 0.5 and 1.
					float holeRatio = ((float)bounds.Width - (float)innerBounds.Width) / bounds.Width;
					blend.Factors[ 0 ] = 1.0f;
					blend.Factors[ 1 ] = 0.0f;
					blend.Factors[ 2 ] = 0.0f;
					blend.Factors[ 3 ] = 1.0f;
					blend.Factors[ 4 ] = 1.0f;
					blend.Positions[ 0 ] = 0f;
					blend.Positions[ 1 ] = holeRatio / 2.5f;
					blend.Positions[ 2 ] = holeRatio / 1.66f;
					blend.Positions[ 3 ] = holeRatio;
					blend.Positions[ 4 ] = 1f;
				}

				gradientBrush.Blend = blend;
				gradientBrush.CenterColor = tone2;
				gradientBrush.SurroundColors = new Color[]{ this.color };
				path = DrawPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, gradientBrush, flags, ref innerBounds);
				gradientBrush.Dispose();
				path.Dispose();
				return;
			}

			double startNormalized = startAngle;
			double endNormalized = startAngle + sweepAngle;
			GeometryMath.NormalizeAngle( ref startNormalized );
			GeometryMath.NormalizeAngle( ref endNormalized );

			LinearGradientBrush linearBrush = null;
			Brush fill;
			if( attributes.Shadow == Shadow.None )
				fill = this.sideBrush;
			else
			{
				linearBrush = new LinearGradientBrush( bounds, tone2, this.color, LinearGradientMode.Horizontal );
				fill = linearBrush;
			}

			// inner wall of the hole
			if( (flags & Flag3D.PieHole) != 0 &&
				( startNormalized > 180.0 || endNormalized > 180.0 || Math.Abs( sweepAngle ) > 180.0 ) )
			{
				if( linearBrush != null )
				{
					blend = new Blend( 3 );
					blend.Factors[ 0 ] = 1.0f;
					blend.Factors[ 1 ] = 0.0f;
					blend.Factors[ 2 ] = 1.0f;
					blend.Positions[ 0 ] = 0.0f;
					blend.Positions[ 1 ] = 0.5f;
					blend.Positions[ 2 ] = 1.0f;
					linearBrush.Blend = blend;
				}

				Rectangle innerBottom = new Rectangle( new Point( innerBounds.Left, innerBounds.Top + thickness ), innerBounds.Size );
				path = new GraphicsPath();
				path.AddArc( innerBounds.Left - 1, innerBounds.Top - 1, innerBounds.Width + 2, innerBounds.Height + 2, (float)startAngle, (float)sweepAngle );
				path.AddArc( innerBottom.Left - 1, innerBottom.Top - 1, innerBottom.Width + 2, innerBottom.Height + 2, (float)(startAngle + sweepAngle), (float)(-sweepAngle) );
				path.CloseFigure();

				if( (flags & Flag3D.InternalBorder) == 0 )
				{
					graphics.DrawArc( pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, startAngle, sweepAngle );
					graphics.DrawArc( pen, innerBounds.Left, innerBounds.Top, innerBounds.Width, innerBounds.Height, startAngle + sweepAngle, -sweepAngle );
				}
				else
					graphics.DrawPath( pen, path );

				graphics.FillPath( fill, path );
				path.Dispose();
			}

			// outer wall
			if( startNormalized < 180.0 || endNormalized < 180.0 || Math.Abs( sweepAngle ) > 180.0 )
			{
				if( linearBrush != null )
				{
					blend = new Blend( 3 );
					blend.Factors[ 0 ] = 0.0f;
					blend.Factors[ 1 ] = 1.0f;
					blend.Factors[ 2 ] = 0.0f;
					blend.Positions[ 0 ] = 0.0f;
					blend.Positions[ 1 ] = 0.5f;
					blend.Positions[ 2 ] = 1.0f;
					linearBrush.Blend = blend;
				}

				Rectangle bottomBounds = new Rectangle( new Point( bounds.Left, bounds.Top + thickness ), bounds.Size );
				int passes = 1;
				bool split = false;
				// A slice wider than half a turn with both ends in the front half shows two
				// separate front wall pieces, so the loop runs twice and each pass replaces one
				// end with 0 or 180.
				if( Math.Abs( sweepAngle ) > 180.0 && startNormalized < 180.0 && endNormalized < 180.0 )
				{
					passes = 2;
					split = true;
				}

				while( passes-- != 0 )
				{
					float arcStart = (float)startNormalized;
					float arcEnd = (float)endNormalized;

					if( split )
					{
						if( passes == 1 )
						{
							if( sweepAngle > 0 )
								arcEnd = 0f;
							else
								arcStart = 180f;
						}
						else
						{
							if( sweepAngle < 0 )
								arcEnd = 0f;
							else
								arcStart = 180f;
						}
					}

					if( arcStart > 180f )
						arcStart = sweepAngle < 0 ? 180f : 0f;
					if( arcEnd > 180f )
						arcEnd = sweepAngle < 0 ? 0f : 180f;

					path = new GraphicsPath();
					path.AddArc( bounds.Left, bounds.Top, bounds.Width, bounds.Height, arcStart, arcEnd - arcStart );
					path.AddArc( bottomBounds.Left, bottomBounds.Top, bottomBounds.Width, bottomBounds.Height, arcEnd, arcStart - arcEnd );
					path.CloseFigure();
					// Winding fill covers the wall completely even when the two arcs overlap each
					// other.
					path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
					graphics.FillPath( fill, path );

					if( (flags & Flag3D.InternalBorder) == 0 )
					{
						graphics.DrawArc( pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, arcStart, arcEnd - arcStart );
						graphics.DrawArc( pen, bottomBounds.Left, bottomBounds.Top, bounds.Width, bounds.Height, arcEnd, arcStart - arcEnd );
						int middleY = ( bounds.Y + bounds.Bottom ) / 2;

						// Short vertical lines mark the rim's rightmost or leftmost point wherever
						// the wall ends there.
						if( arcEnd == 0f || arcStart == 0f )
							graphics.DrawLine( pen, bounds.Right, middleY, bounds.Right, middleY + thickness + 1 );

						if( arcEnd == 180f || arcStart == 180f )
							graphics.DrawLine( pen, bounds.X, middleY, bounds.X, middleY + thickness + 1 );
					}
					else
						graphics.DrawPath( pen, path );

					path.Dispose();
				}
			}

			if( linearBrush != null )
				linearBrush.Dispose();

			// The top face is drawn after the walls so it covers their upper edges.
			path = DrawPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, brush, flags, ref innerBounds);

			if( drawEdges )
			{
				int cornerCount = 0;
				Point[] corners = new Point[ 4 ];
				// Collects corner points from the path types: subpath starts (0), both ends of
				// straight segments (1) and points with the close flag (128). The code below
				// treats corners 0 and 3 as one radial edge and corners 2 and 1 as the other.
				PointF[] pathPoints = path.PathPoints;
				byte[] pathTypes = path.PathTypes;

				for( int index = 0; index < pathPoints.Length; index++ )
				{
					PointF point = pathPoints[ index ];
					if( pathTypes[ index ] == 0 )
					{
						corners[ cornerCount ].X = (int)point.X;
						corners[ cornerCount++ ].Y = (int)point.Y;
					}
					else if( pathTypes[ index ] == 1 )
					{
						corners[ cornerCount ].X = (int)pathPoints[ index - 1 ].X;
						corners[ cornerCount++ ].Y = (int)pathPoints[ index - 1 ].Y;
						corners[ cornerCount ].X = (int)point.X;
						corners[ cornerCount++ ].Y = (int)point.Y;
					}
					else if( ( pathTypes[ index ] & 128 ) != 0 )
					{
						corners[ cornerCount ].X = (int)point.X;
						corners[ cornerCount++ ].Y = (int)point.Y;
					}
				}

				Point[] edge = new Point[ 4 ];
				// A radial edge gets an extruded side wall only when it runs more than one pixel
				// in the direction the sweep moves.
				if( ( sweepAngle > 0 && corners[ 0 ].X + 1 < corners[ 3 ].X ) ||
					( sweepAngle < 0 && corners[ 0 ].X > corners[ 3 ].X + 1 ) )
				{
					edge[ 0 ] = corners[ 0 ];
					edge[ 1 ] = corners[ 3 ];
					edge[ 2 ] = corners[ 3 ];
					edge[ 2 ].Y += thickness;
					edge[ 3 ] = corners[ 0 ];
					edge[ 3 ].Y += thickness;
					graphics.FillPolygon( this.sideBrush, edge );
					graphics.DrawPolygon( pen, edge );
				}

				if( ( sweepAngle > 0 && corners[ 2 ].X + 1 < corners[ 1 ].X ) ||
					( sweepAngle < 0 && corners[ 2 ].X > corners[ 1 ].X + 1 ) )
				{
					edge[ 0 ] = corners[ 1 ];
					edge[ 1 ] = corners[ 2 ];
					edge[ 2 ] = corners[ 2 ];
					edge[ 2 ].Y += thickness;
					edge[ 3 ] = corners[ 1 ];
					edge[ 3 ].Y += thickness;
					graphics.FillPolygon( this.sideBrush, edge );
					graphics.DrawPolygon( pen, edge );
				}
			}

			path.Dispose();
		}
	}
}
