/*
 * Keeps a marker painter's fill brush and pens in line with the current attributes, then draws
 * marker glyphs with them. UpdateFillBrush and UpdatePens compare the attributes with cached
 * values (aai, aaj, aak, aam, aal). They replace a GDI+ object only when something differs,
 * dispose the old one and set the NewBrush or NewPen flag. Both skip their work while detecting.
 * DrawMarker projects the point through the 3D engine when Show3D is set, resolves the shape with
 * GetMarkerShape and passes the cached brush and pens to the static DrawMarkerShape. DrawMarkerAt
 * reaches the same drawing code through DrawShapeWithSize.
 */
namespace DravoTec.WebForms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WebForms.Internal;

	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		/// <summary>
		/// Picks a brush for the fill mode. Solid is rebuilt only when the last mode or colour
		/// differs. Gradient is rebuilt on every call because it depends on bounds and orientation.
		/// Any other mode leaves brush null, so nothing changes.
		/// </summary>
		private void UpdateFillBrush(ref Rectangle bounds, bool horizontal)
		{
			Color color, alternateColor, selectColor;
			Brush brush;
			FillMode fillMode, currentFillMode;

			if (this.m_bDetecting)
			{
				return;
			}

			color = this.m_attributesThis.color;
			alternateColor = this.m_attributesThis.alternateColor;
			// selectColor is what the 3D engine receives; it stays the fill colour except in
			// Monochrome, where it becomes white.
			selectColor = color;
			brush = null;
			fillMode = this.m_attributesThis.fillMode;
			currentFillMode = fillMode;

			// we need a new brush only when the cached one no longer matches
			if( currentFillMode == FillMode.Solid )
			{
				if( this.aaj != FillMode.Solid || color != this.aai )
				{
					brush = new SolidBrush( color );
				}
			}
			else if( currentFillMode == FillMode.Monochrome || currentFillMode == FillMode.Pattern )
			{
				if( currentFillMode == FillMode.Monochrome )
				{
					// Monochrome ignores the attribute colours and hatches black on white.
					color = Color.Black;
					selectColor = alternateColor = Color.White;
				}

				if( this.aaj != FillMode.Pattern || color != this.aai || alternateColor != this.aak || this.m_attributesThis.pattern != this.aam )
				{
					brush = this.CreateHatchBrush( color, alternateColor );
				}
			}
			else if( currentFillMode == FillMode.Gradient )
			{
				// the gradient depends on the bounds and orientation, so it is built for every point
				brush = this.CreateGradientBrush( color, alternateColor, bounds, horizontal );
			}

			// A null brush means the cached brush still matches or the mode is not handled; the
			// current brush and flags stay as they are.
			if( brush == null )
			{
				return;
			}

			if ( this.m_engine3D != null)
			{
				// The 3D engine is given the new brush before it replaces m_brushFill.
				this.m_engine3D.SelectColor( this.m_gx, brush, selectColor, this.m_attributesThis.borderEffect );
			}

			if( this.m_brushFill != null )
			{	// discard old brush
				// The old brush is disposed only after its replacement exists, so m_brushFill
				// never refers to a disposed brush.
				this.m_brushFill.Dispose();
			}

			// set current brush
			this.m_brushFill = brush;

			// update cached brush properties
			this.aai = color;
			this.aak = alternateColor;
			this.aaj = fillMode;
			this.aam = m_attributesThis.pattern;

			this.m_flags |= PaintMarkFlags.NewBrush;
		}

		/// <summary>
		/// The border pen must be updated first: UpdateBorderPen sets m_bBorders, which
		/// UpdateMarkerPens reads.
		/// </summary>
		private void UpdatePens()
		{
			if( this.m_bDetecting )
			{
				return;
			}

			this.UpdateBorderPen();
			this.UpdateMarkerPens();
		}

		private void UpdateBorderPen()
		{
			bool needPen;		// create Pen
			Pen pen;			// the Pen created
			LineInfo lineInfo;		// Line Properties

			// Galleries flagged NeedPen take their pen from the line attributes; others take it
			// from the border attributes, and only when borders are enabled.
			needPen = ( ( this.m_dwTypeProp & GalleryProp.NeedPen ) != 0L );

			this.m_bBorders = !IsFlag( AttributesFlags.NoBorders );

			pen = null;
			if( needPen || this.m_bBorders )
			{
				if( needPen )
				{
					lineInfo = this.m_attributesThis.line;
				}
				else
				{
					lineInfo = this.m_attributesThis.border;
				}

				// For a NeedPen gallery without UseBorderForLines, the pen takes the fill colour.
				// Otherwise it takes the border colour or the colour derived from the border
				// effect.
				lineInfo.color = this.GetBorderColor( needPen && !IsFlag( AttributesFlags.UseBorderForLines ) );

				// aal holds the last line info, including its resolved colour. A pen is rebuilt
				// only when that differs or no pen exists yet.
				if( !lineInfo.Equals( ref this.aal ) || this.m_penBorder == null )
				{
					pen = lineInfo.CreatePen();

					pen.Alignment = PenAlignment.Right;

					this.aal = lineInfo;
				}
			}
			else if( ( this.m_penBorder == null ) || ( this.m_penBorder.Color.A != 0 ) )
			{
				// With neither lines nor borders, a transparent pen is made unless the current pen
				// already has alpha 0. Setting aal's colour to transparent means a later
				// non-transparent border no longer matches, so the pen is rebuilt then.
				pen = new Pen( Color.Transparent );
				this.aal.color = Color.Transparent;
			}

			if( pen != null )
			{
				if( this.m_penBorder != null )
				{
					this.m_penBorder.Dispose();
				}
				
				this.m_penBorder = pen;

				this.m_flags |= PaintMarkFlags.NewPen;
			}
		}

		/// <summary>
		/// Runs only for galleries flagged Marker. The existing pen is kept when colours do not
		/// vary per point, there is no border effect and borders are on. In every other case it is
		/// rebuilt on each call.
		/// </summary>
		private void UpdateMarkerPens()
		{
			Color borderColor;

			if( ( this.m_dwTypeProp & GalleryProp.Marker ) == 0 )
			{
				return;
			}

			if( this.m_penMarker != null
				&&
				( this.m_dwMultiMask & ( MultiFlag.Color | MultiFlag.BorderColor ) ) == 0
				&&
				( this.m_attributesThis.borderEffect == BorderEffect.None )
				&&
				this.m_bBorders
				)
			{
				return;
			}

			if( this.m_penMarker != null && !this.m_bDetecting )
			{
				this.m_penMarker.Dispose();
			}

			// Without borders, the outline uses the fill colour so it merges with the marker body.
			borderColor = this.GetBorderColor( !this.m_bBorders );

			this.m_penMarker = DrawingHelper.CreatePen( borderColor, this.m_attributesThis.border.width );

			// For Raised, the top and left edges are drawn white. Otherwise both fields refer to
			// the same pen, and DrawMarkerShape checks this by reference equality to draw a plain
			// outline.
			if( this.m_attributesThis.borderEffect != BorderEffect.Raised )
			{
				this.m_penMarkerLeft = this.m_penMarker;
			}
			else
			{
				this.m_penMarkerLeft = Pens.White;
			}
		}

		/// <summary>
		/// Monochrome fill or chart style always gives black. Otherwise the result is the fill
		/// colour when requested, else the colour derived from the border effect, else the plain
		/// border colour.
		/// </summary>
		private Color GetBorderColor(bool useFillColor)
		{
			Color rc;

			if (this.m_attributesThis.fillMode == FillMode.Monochrome || this.IsStyle(ChartStyles.Monochrome))
			{
				return Color.Black;
			}

			rc = this.m_attributesThis.border.color;
			if (useFillColor)
			{
				rc = this.m_attributesThis.color;
			}
			else if (this.m_attributesThis.borderEffect != BorderEffect.None)
			{
				rc = DrawingHelper.GetBorderColor(this.m_attributesThis.borderEffect, this.m_attributesThis.color);
			}

			return rc;
		}

		#region "public" functions for PaintMark Derived class

		/// <summary>
		/// While detecting, this returns a clone of the border pen. A null line gets a pen in the
		/// colour resolved for item. Otherwise the line builds its own pen, given black in
		/// monochrome and Color.Empty otherwise.
		/// </summary>
		public override Pen CreatePen( Line line, ElementColor item )
		{
			if (this.m_bDetecting)
			{
				return DrawingHelper.ClonePen( this.m_penBorder );
			}
			
			Color c = Color.Empty;
			if (IsStyle(ChartStyles.Monochrome))
			{
				c = Color.Black;
			}

			if (line == null)
			{
				return new Pen( this.ResolveColor( item, Color.Empty ));
			}
			
			return line.CreatePen( c );
		}

		/// <summary>
		/// The base colour is black in monochrome, otherwise the line's colour, and is then
		/// adjusted for the highlight state. A highlighted pen is also drawn one unit wider.
		/// </summary>
		public override Pen CreatePenWithDimming(Line line, HighlightState state)
		{
			Color c;
			
			Pen retVal = null;

			if( this.m_bDetecting )
			{
				return DrawingHelper.ClonePen( this.m_penBorder );
			}

			if( IsStyle( ChartStyles.Monochrome ) )
			{
				c = Color.Black;
			}
			else
			{	
				c = line.Color;
			}

			c = this.ApplyHighlightColor( c, state );

			retVal = line.CreatePen( c );

			if( state == HighlightState.Highlighted )
			{
				retVal.Width += 1f;
			}
			
			return retVal;
		}

		/// <summary>
		/// bCreated is true only for a newly allocated Pen the caller may dispose. With NoBorders
		/// the shared Pens.Transparent comes back with false; system pens cannot be disposed.
		/// </summary>
		public override Pen CreateBorderPen( Color dwColor, BorderEffect be,
			out bool bCreated )
		{
			Pen pn;

			pn = null;
			if( IsFlag( AttributesFlags.NoBorders ) )
			{
				pn = Pens.Transparent;
				bCreated = false;
			}
			else
			{
				pn = new Pen( DrawingHelper.GetBorderColor( be, dwColor ) );
				bCreated = true;
			}

			return pn;
		}

		public static void DrawMarkerShape(IGraphicsEx gx, int cx, int cy,
			int r, MarkerShape ms, Brush brushFill, Pen penMarker, Pen penLeft,
			bool bBlackPen, Font fontTxt, System.Drawing.Image img, 
			Color cLabelColor
			)
		{
			Brush brushText;
			int width;
			int x1;
			int y1;
			int x2;
			int y2;

			// Peculiar width
			width = ( 2*r ) + 1;

			// Text body brush
			if( bBlackPen )
			{
				// In monochrome the glyph body is black; otherwise it uses the fill brush.
				brushText = Brushes.Black;
			}
			else
			{
				brushText = brushFill;
			}

			// The box is 2r+1 square, starting one pixel above-left of the centre offset. Example:
			// cx=cy=10, r=3 gives width 7, x1=y1=6, x2=y2=13.
			x1 = cx - r - 1;
			y1 = cy - r - 1;
			x2 = x1 + width;
			y2 = y1 + width;

			if( ms == MarkerShape.None )
			{
			}
			else if( ms == MarkerShape.HorizontalLine )
			{
				// Long but thin bar
				gx.FillRectangle
					(
					brushText,
					x1,
					cy,
					width + 1,
					1
					);
				// The one-pixel bar along cy is surrounded by a two-pixel-high outline.
				gx.DrawRectangle
					(
					penMarker,
					x1 - 1,
					cy - 1,
					width + 2,
					2
					);
			}
			else if( ms == MarkerShape.VerticalLine )
			{
				// Wide but short bar
				gx.FillRectangle
					(
					brushText,
					cx,
					y1,
					1,
					width + 1
					);
				gx.DrawRectangle
					(
					penMarker,
					cx - 1,
					y1 - 1,
					2,
					width + 2
					);
			}
			// Basic rectangle Marker, also used when the picture is missing
			else if( ms == MarkerShape.Rect || ( ms == MarkerShape.Picture && img == null ) )
			{
				gx.FillRectangle( brushText, x1, y1, width, width );
				// Same pen means no raised effect, so a plain outline is drawn. Otherwise penLeft
				// draws the top and left edges one pixel inside, and penMarker draws the bottom
				// and right edges.
				if( penMarker == penLeft )
				{
					gx.DrawRectangle( penMarker, x1, y1, width, width );
				}
				else
				{
					gx.DrawLine( penLeft, x1 + 1, y1 + 1, x1 + 1, y2 );
					gx.DrawLine( penLeft, x1 + 1, y1 + 1, x2, y1 + 1 );
					gx.DrawLine( penMarker, x1, y2, x2, y2 );
					gx.DrawLine( penMarker, x2, y1, x2, y2 );
				}
			}
			else if( ms == MarkerShape.Circle )
			{
				gx.FillEllipse( brushText, x1, y1, width, width );
				gx.DrawEllipse( penMarker, x1, y1, width, width );
			}

			else if( ms == MarkerShape.Triangle)
			{
				Point[] pt;

				// Triangle, with apex up
				pt = new Point[ 3 ];
				// The apex is at cy-r and the base at cy+r, spanning cx-r to cx+r; penLeft
				// retraces the left side.
				pt[0].X = cx;
				pt[0].Y = cy - r;
				pt[1].X = cx - r;
				pt[1].Y = cy + r;
				pt[2].X = cx + r;
				pt[2].Y = cy + r;

				gx.FillPolygon( brushText, pt );
				gx.DrawPolygon( penMarker, pt );

				if( penMarker != penLeft )
				{
					gx.DrawLine( penLeft, pt[0].X, pt[0].Y, pt[1].X, pt[1].Y );
				}
			}

			else if( ms == MarkerShape.InvertedTriangle)
			{
				Point[] pt;

				// Triangle, with apex down
				pt = new Point[ 3 ];
				pt[0].X = cx;
				pt[0].Y = cy + r;
				// The top-left corner uses x1,y1 while the top-right uses cx+r. With cx=cy=10, r=3
				// the base runs from (6,6) to (13,6) and the apex is at (10,13).
				pt[1].X = x1;
				pt[1].Y = y1;
				pt[2].X = cx + r;
				pt[2].Y = y1;

				gx.FillPolygon( brushText, pt );
				gx.DrawPolygon( penMarker, pt );

				if( penMarker != penLeft )
				{
					gx.DrawLine( penLeft, x1 + 1, y1 + 1, pt[2].X - 1, y1 + 1 );
				}
			}

			else if( ms == MarkerShape.Diamond)
			{
				Point[] pt;

				// Points run top, right, bottom, left; penLeft redraws the upper-left edge shifted
				// one pixel inward.
				pt = new Point[ 4 ];
				pt[0].X = cx;
				pt[0].Y = cy - r;
				pt[1].X = cx + r;
				pt[1].Y = cy;
				pt[2].X = cx;
				pt[2].Y = cy + r;
				pt[3].X = cx - r;
				pt[3].Y = cy;

				gx.FillPolygon( brushText, pt );
				gx.DrawPolygon( penMarker, pt );

				if( penMarker != penLeft )
				{
					gx.DrawLine( penLeft, pt[0].X, pt[0].Y + 1, pt[3].X + 1, pt[3].Y );
				}
			}

			else if( ms == MarkerShape.Marble)
			{
				// Solid fills only: GetMarkerShape turns Marble into Circle for other fill modes.
				Renderer3D.DrawSphere( gx, x1, y1, width, width, brushText, penMarker, true, cLabelColor );
			}

			else if( ms == MarkerShape.Cross)
			{
				// Long but thin bar
				gx.DrawRectangle
					(
					penMarker,
					x1 - 1,
					cy - 1,
					width + 2,
					2
					);
				// Wide but short bar
				gx.DrawRectangle
					(
					penMarker,
					cx - 1,
					y1 - 1,
					2,
					width + 2
					);
				// The fills come after the outlines so the centre lines keep the fill colour over
				// the outlines' inner pixels.
				gx.FillRectangle
					(
					brushText,
					x1,
					cy,
					width + 1,
					1
					);
				gx.FillRectangle
					(
					brushText,
					cx,
					y1,
					1,
					width + 1
					);
			}

			else if( ms == MarkerShape.X)
			{
				Pen pSymCornerMarker;

				// Each diagonal is three parallel lines, the middle one in the fill colour, with
				// short caps at the four corners. The pen made from the brush is disposed at the
				// end.
				pSymCornerMarker = DrawingHelper.CreatePenFromBrush( brushText );

				gx.DrawLine( penMarker,           x1 - 1, y1, x2 - 1, y2 );
				gx.DrawLine( pSymCornerMarker,    x1,     y1, x2,     y2 );
				gx.DrawLine( penMarker,           x1 + 1, y1, x2 + 1, y2 );

				gx.DrawLine( penMarker,           x2 - 1, y1, x1 - 1, y2 );
				gx.DrawLine( pSymCornerMarker,    x2,     y1, x1,     y2 );
				gx.DrawLine( penMarker,           x2 + 1, y1, x1 + 1, y2 );

				gx.DrawLine( penMarker,           x1 - 1, y1, x1 + 1, y1 );
				gx.DrawLine( penMarker,           x1 - 1, y2, x1 + 1, y2 );
				gx.DrawLine( penMarker,           x2 - 1, y1, x2 + 1, y1 );
				gx.DrawLine( penMarker,           x2 - 1, y2, x2 + 1, y2 );

				pSymCornerMarker.Dispose();
			}

			else if( ms == MarkerShape.Many)
			{
				// Draws three overlapping smaller shapes (radius r-1) by recursion: gray
				// rectangle, gray circle, then a triangle in the real fill.
				DrawMarkerShape( gx, cx-1, cy-1, r-1, MarkerShape.Rect,     Brushes.Gray,  Pens.Black, penLeft, bBlackPen, fontTxt, img, cLabelColor );
				DrawMarkerShape( gx, cx+1, cy+1, r-1, MarkerShape.Circle,   Brushes.Gray,  Pens.Black, penLeft, bBlackPen, fontTxt, img, cLabelColor );
				DrawMarkerShape( gx, cx,   cy+2, r-1, MarkerShape.Triangle, brushFill, penMarker, penLeft, bBlackPen, fontTxt, img, cLabelColor );
			}

			else if( ms == MarkerShape.Picture )	// Image
			{
				// draw the image
				Rectangle rct;

				// The image is scaled into the 2r+1 square starting at cx-r, cy-r, one pixel right
				// and down of the box the other shapes use.
				rct = new Rectangle( cx - r, cy - r, (2*r) + 1, (2*r) + 1 );
				gx.DrawImage( img, rct );
				gx.FillRectangle( Brushes.Transparent, rct );
			}

			else if( (int) ms < 0 )
			{
				// A negative shape value holds a character; its absolute value becomes a single
				// char, drawn centred on cx, cy in fontTxt.
				string txt;
				StringFormat strFmt;

				// Character Marker
				txt = new string( (char) Math.Abs( (int) ms ), 1 );

				strFmt = new StringFormat();
				strFmt.Alignment = StringAlignment.Center;
				strFmt.LineAlignment = StringAlignment.Center;

				gx.DrawString( txt, fontTxt, brushText, cx, cy, strFmt );

				strFmt.Dispose();
			}
		}

		/// <summary>
		/// Uses the attributes' marker size as the radius.
		/// </summary>
		public override void DrawMarker(int cx, int cy, int depth)
		{
			this.DrawMarker(cx, cy, depth, m_attributesThis.markerSize);
		}

		public override void DrawMarker(int cx, int cy, int depth, int markerSize)
		{
			Point pt;
			Point3D p3d;
			bool f3D;

			if( m_attributesThis.markerShape == MarkerShape.None )
			{
				return;
			}

			if( this.m_bDetecting )
			{
				return;
			}

			f3D = IsFlag( AttributesFlags.Show3D );
			// Adds m_zWidth to depth when the engine reports true for (0, 0, 100). The 3D engine
			// is used here without a null check.
			if( this.m_engine3D.IsVisible( 0, 0, 100, out p3d ) )
			{
				depth += this.m_zWidth;
			}

			// With Show3D, the projected point replaces cx and cy before drawing.
			if( f3D )
			{
				p3d.x = cx;
				p3d.y = cy;
				p3d.z = depth;
				pt = this.m_engine3D.Project( ref p3d );
				cx = pt.X;
				cy = pt.Y;
			}

			MarkerShape shape = GetMarkerShape( this.m_currentSeries, m_attributesThis.markerShape, this.m_attributesThis.fillMode );
			DrawMarkerShape( this.m_gx, cx, cy, markerSize, shape, this.m_brushFill,
				this.m_penMarker, this.m_penMarkerLeft, this.IsStyle(ChartStyles.Monochrome), this.m_markerFont,
				m_attributesThis.image, m_attributesThis.color);
		}

		public void DrawMarkerAt(int cx, int cy, int r, int item, bool isItemed)
		{
			bool mono;
			Brush brush;
			MarkerShape shape;

			// "mono" is true for Marker galleries. Only then are the marker pens and the
			// monochrome black fill used; otherwise the border pen serves both roles.
			mono = ( ( this.m_dwTypeProp & GalleryProp.Marker ) != 0 );

			shape = GetMarkerShape( this.m_currentSeries, this.m_attributesThis.markerShape,	this.m_attributesThis.fillMode );

			// A transparent brush stands in before any fill brush has been built.
			brush = this.m_brushFill != null ? this.m_brushFill : Brushes.Transparent;

			DrawShapeWithSize(
				this.m_gx,
				shape,
				cx,
				cy,
				r,
				item,
				isItemed ? this.m_penBorder : null,
				brush,
				mono ? this.m_penMarker : this.m_penBorder,
				mono ? this.m_penMarkerLeft : this.m_penBorder,

				this.m_markerFont,
				mono ? this.IsStyle(ChartStyles.Monochrome) : false,
				this.m_attributesThis.image,
				this.m_attributesThis.color
				);

		}

		/// <summary>
		/// A non-zero height draws only a filled rectangle 2r wide centred on cy. For example,
		/// cx=20, cy=30, r=4, height=6 gives a rectangle at (16,27), 8 by 6.
		/// </summary>
		public static void DrawShapeWithSize(IGraphicsEx gx, MarkerShape ms, 
			int cx, int cy, int rMarker, int height, Pen penBorder,
			Brush brFill, Pen penMarker, Pen penMarkerLeft,
			Font fontTxt, bool bBlackPen, Image img,
			Color cLabelColor)
		{
			if( height != 0 )
			{
				// Primitive rectangle of the given height
				gx.FillRectangle( brFill, cx - rMarker, cy - height/2, rMarker*2, height );
				return;
			}

			// A border pen draws a line through ordinary shapes, then the radius is halved.
			// Example: r=5 gives 15/2=7, a line from cx-7 to cx+7, and a marker of radius 2.
			if( ms != MarkerShape.Picture && penBorder != null && (int) ms >= 0 )
			{
				// Line through the marker
				gx.DrawLine( penBorder, cx - rMarker*3/2, cy, cx + rMarker*3/2, cy );
				rMarker /= 2;
			}

			if( ms != MarkerShape.None )
			{
				DrawMarkerShape( gx, cx, cy, rMarker, ms, brFill, penMarker, penMarkerLeft, bBlackPen, fontTxt, img, cLabelColor );
			}
		}

		/// <summary>
		/// Many cycles by series through shape values 1 to 11; for example series 13 gives 1 + 2 =
		/// 3.
		/// </summary>
		public static MarkerShape GetMarkerShape(int series, MarkerShape shape, FillMode fillMode)
		{
			if( shape == MarkerShape.Many )
			{
				shape = (MarkerShape)( 1 + ( series % 11 ) );
			}

			if( shape == MarkerShape.Marble && fillMode != FillMode.Solid )
			{
				shape = MarkerShape.Circle;
			}

			return shape;
		}
		#endregion
	}
}
