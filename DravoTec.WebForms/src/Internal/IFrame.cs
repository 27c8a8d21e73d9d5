/*
 * Lays out and paints dockable bars as a disposable frame. Bars are added, post-added and removed,
 * and RecalcLayout lays them out according to LayoutFlag options. Painting can target a graphics
 * rectangle, a Bitmap of a given size or a Metafile. It can also run in three steps: BeginPaint
 * returns two LayoutFlag values through out, DoPaint takes the first and EndPaint takes the
 * second. Border and Background are IAdornment values, and the origin, inside and outside
 * rectangles and Gaps describe the frame geometry.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections;

namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// Both delegates have the same signature with BarPaintEventArgs, but they are distinct types,
	/// so an instance of one cannot be assigned where the other is expected.
	/// </summary>
	public delegate void FrameBarPaintEventHandler(object sender, BarPaintEventArgs args);
	public delegate void FrameBarPaintDoneEventHandler(object sender, BarPaintEventArgs args);

	public interface IFrame : IDisposable {
		void RecalcLayout( IGraphicsEx gx, LayoutFlag flags );
		/// <summary>
		/// The rectangle is passed by reference, so painting can change the caller's rectangle; the
		/// returned PaintBar is separate from the one passed in.
		/// </summary>
		PaintBar Paint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase );
		IAdornment GetAdornmentInfo( ref AdornmentInfo info );
		void SendBarEvent( BarEvent barEvent, object objParam );
			
		void Add( IDockableBar bar, bool designMode );
		void PostAdd( IDockableBar bar );
		void RemoveBar( IDockableBar barImpl );
		void DeleteAll( bool disposing, object controlMain );

		Bitmap PaintToBitmap( Size size, PaintBar paintBar );
		void PaintToGraphics( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar );
		void PaintToMetafile( Metafile mf, Size size );
		void BeginPaint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset );
		void DoPaint( IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint );
		void EndPaint( IGraphicsEx gx, LayoutFlag layoutReset );

		void AddObjectToShow(object objToShow);

		PaintBar PaintInClient(IGraphicsEx gx, ref Rectangle r, PaintBar paint);

		IAdornment Border { get; set; }
		IAdornment Background { get; set; }
		bool FullBorder { get; }
		IFrameAmbient Ambient { get; }
		int IgnoreLayout { get; set; }
		bool HasSize { get; set; }
		Point Origin { get; }
		Rectangle InsideRectangle { get; }
		Rectangle OutsideRectangle { get; set; }
		RECT Gaps { get; }
		IEnumerable Bars { get; }
	}
}
