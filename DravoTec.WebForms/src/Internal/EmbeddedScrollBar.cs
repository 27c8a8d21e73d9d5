using System;
using System.Text;
using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// A light-weight, *embeddable*, horizontal or vertical
	/// scrollbar implementation.
	/// </summary>
	public sealed class EmbeddedScrollBar : IUIObject
	{
		/// <summary>
		/// The sole size used by scroll bars, in pixels.
		/// </summary>
		public const int SizeInPixels = 10;
		#region ARROW DEFINITION
		/// <summary>
		/// Represents the definition of an individual arrow.
		/// </summary>
		private class ScrollPart
		{
			/// <summary>
			/// Arrow button size, one pixel over the scroll bar size.
			/// </summary>
			public const int ArrowButtonSize = SizeInPixels + 1;
			/// <summary>
			/// Button and track rectangles are fixed at construction from the bar and thumb bounds,
			/// so a new ScrollPart is needed whenever either one moves.
			/// </summary>
			private Rectangle buttonRect;
			private Rectangle trackRect;
			private ArrowDirection direction;
			/// <summary>
			/// Set by the latest HitTest call and read back through IsInTrack. It is stale until
			/// HitTest has run.
			/// </summary>
			private bool inTrack;
			/// <summary>
			/// Initializes a new arrow definition object.
			/// </summary>
			/// <param name="bounds">The bounds of the overall scroll bar.</param>
			/// <param name="thumb">The bounds of the thumb inside the scrollbar.</param>
			/// <param name="type">The arrow type to initialize.</param>
			public ScrollPart( Rectangle bounds, Rectangle thumb, ArrowDirection type )
			{
				direction = type;
				// The track rectangle spans the gap between this arrow's button and the thumb.
				// When the thumb sits against the button, the width or height comes out zero or
				// negative.
				switch( direction )
				{
					case ArrowDirection.Down:
						buttonRect = new Rectangle( bounds.X + 1, bounds.Bottom - SizeInPixels + 1, 8, 8 );
						// Example: bounds 0..100 tall with the thumb ending at 60 gives a track
						// height of 100 - 11 - 60 - 2 = 27, starting at 61.
						trackRect = new Rectangle( thumb.X, thumb.Bottom + 1, thumb.Width, bounds.Bottom - ArrowButtonSize - thumb.Bottom - 2 );
						break;
					case ArrowDirection.Up:
						buttonRect = new Rectangle( bounds.X + 1, bounds.Y + 1, 8, 8 );
						trackRect = new Rectangle( thumb.X, bounds.Y + ArrowButtonSize + 1, thumb.Width, thumb.Y - ( bounds.Y + ArrowButtonSize ) - 2 );
						break;
					case ArrowDirection.Left:
						buttonRect = new Rectangle( bounds.X + 1, bounds.Y + 1, 7, 8 );
						trackRect = new Rectangle( bounds.X + ArrowButtonSize + 1, thumb.Y, thumb.X - ( bounds.X + ArrowButtonSize ) - 2, thumb.Height );
						break;
					case ArrowDirection.Right:
						buttonRect = new Rectangle( bounds.Right - SizeInPixels + 2, bounds.Y + 1, 8, 8 );
						trackRect = new Rectangle( thumb.Right + 1, thumb.Y, bounds.Right - ArrowButtonSize - thumb.Right - 2, thumb.Height );
						break;
					default:
						break;
				}
			}
			/// <summary>
			/// Gets the type of this arrow.
			/// </summary>
			public ArrowDirection GetDirection()
			{
				return direction;
			}
			/// <summary>
			/// Gets the direction in which this arrow moves the scroll position:
			/// 1 for forward, -1 for backward.
			/// </summary>
			/// <param name="topToBottom">Whether the scroll bar origin is top to bottom.</param>
			public int GetStepSign( bool topToBottom )
			{
				// Results with topToBottom false: Up +1, Right +1, Down -1, Left -1. With
				// topToBottom true, the vertical signs flip, so Up is -1 and Down is +1.
				int sign = 1;
				if( topToBottom && ( direction == ArrowDirection.Up || direction == ArrowDirection.Down ) )
					sign = -1;
				if( direction == ArrowDirection.Left || direction == ArrowDirection.Down )
					sign = -sign;
				return sign;
			}
			/// <summary>
			/// Paints this arrow into an output <see cref="IGraphicsEx"/> object.
			/// </summary>
			/// <param name="gx">The graphical surface to paint into.</param>
			/// <param name="brush">The brush to use for painting.</param>
			public void DrawArrow( IGraphicsEx gx, Brush brush )
			{
				Point[] points = null;
				Rectangle bar = Rectangle.Empty;
				// Each case builds a three-point triangle plus a one-pixel bar on the side of the
				// button facing the track.
				switch( direction )
				{
					case ArrowDirection.Up:
						points = new Point[3];
						points[0] = new Point( ( buttonRect.X + buttonRect.Right ) / 2, buttonRect.Y );
						points[1] = new Point( buttonRect.Right, buttonRect.Bottom );
						points[2] = new Point( buttonRect.X, buttonRect.Bottom );
						bar = new Rectangle( buttonRect.X, buttonRect.Bottom + 1, SizeInPixels, 1 );
						break;
					case ArrowDirection.Down:
						points = new Point[3];
						points[0] = new Point( ( buttonRect.X + buttonRect.Right ) / 2, buttonRect.Bottom );
						points[1] = new Point( buttonRect.Right, buttonRect.Y );
						points[2] = new Point( buttonRect.X, buttonRect.Y );
						bar = new Rectangle( buttonRect.X, buttonRect.Y - 2, SizeInPixels, 1 );
						break;
					case ArrowDirection.Left:
						points = new Point[3];
						points[0] = new Point( buttonRect.X, ( buttonRect.Y + buttonRect.Bottom ) / 2 );
						points[1] = new Point( buttonRect.Right, buttonRect.Y );
						points[2] = new Point( buttonRect.Right, buttonRect.Bottom );
						bar = new Rectangle( buttonRect.Right + 1, buttonRect.Y, 1, SizeInPixels );
						break;
					case ArrowDirection.Right:
						points = new Point[3];
						points[0] = new Point( buttonRect.Right, ( buttonRect.Y + buttonRect.Bottom ) / 2 );
						points[1] = new Point( buttonRect.X, buttonRect.Y );
						points[2] = new Point( buttonRect.X, buttonRect.Bottom );
						bar = new Rectangle( buttonRect.X - 2, buttonRect.Y, 1, SizeInPixels );
						break;
				}
				// Smoothing is turned off only for the bar so it stays a crisp one-pixel line. It
				// is restored before the triangle is filled.
				SmoothFlags smooth = gx.Smooth;
				gx.Smooth = SmoothFlags.None;
				gx.FillRectangle( brush, bar );
				gx.Smooth = smooth;
				gx.FillPolygon( brush, points );
			}
			/// <summary>
			/// Determines whether the specified point is within this arrow's bounds. 
			/// Additionally specifies whether the point is also within the bounds added by this arrow.
			/// </summary>
			/// <param name="x">The X coordinate of the point being tested.</param>
			/// <param name="y">The Y coordinate of the point being tested.</param>
			/// <returns>true if the point is within the arrow or its track area.</returns>
			public bool HitTest( int x, int y )
			{
				// Cleared first so a button hit, or a miss, never leaves an earlier track hit
				// reported. A button hit takes priority over the track.
				this.inTrack = false;
				if( buttonRect.Contains( x, y ) )
					return true;
				this.inTrack = trackRect.Contains( x, y );
				return this.inTrack;
			}
			/// <summary>
			/// Gets this arrow's bounds.
			/// </summary>
			public Rectangle GetButtonRect()
			{
				return buttonRect;
			}
			/// <summary>
			/// Gets the track area next to this arrow.
			/// </summary>
			public Rectangle GetTrackRect()
			{
				return trackRect;
			}
			/// <summary>
			/// Gets a value indicating whether the most recent hit test
			/// fell within this arrow's track area.
			/// </summary>
			public bool IsInTrack()
			{
				return inTrack;
			}
		}
		#endregion
		private Rectangle box;
		private Rectangle thumb;
		private int thumbSize;
		private int scrollSize;
		private int pageSize;
		private int position;
		private Flags flags;
		private double viewPercentage;
		private IScrollBarContainer owner;
		/// <summary>
		/// The <see cref="Flags"/> enumerated values used when initializing
		/// an embedded scroll bar instance.
		/// </summary>
		[System.Flags]
		public enum Flags
		{
			/// <summary>
			/// No flags are added by default.
			/// </summary>
			None = 0x0000,
			/// <summary>
			/// The scroll bar is to be horizontally painted.
			/// </summary>
			Horz = 0x0001,
			/// <summary>
			/// The scroll bar's box should be painted as well.
			/// </summary>
			DrawBox = 0x0002,
			/// <summary>
			/// Specifies that in a vertical scroll bar, the origin
			/// is top to bottom. In a horizontal scroll bar, the
			/// origin is left to right.
			/// </summary>
			Top2Bottom = 0x0004,
			/// <summary>
			/// Specifies that the scroll bar should never be painted.
			/// </summary>
			Hidden = 0x0008,
			/// <summary>
			/// Delayed movement flag.
			/// </summary>
			DelayMove = 0x0010,
		}
		private enum ArrowDirection
		{
			Up,
			Down,
			Left,
			Right,
		}
		private void PaintScrollBar( IGraphicsEx gx, Color colorBox, Color colorThumb )
		{
			// Inactive means scrollSize is zero or less, or the bar is hidden. Returning here also
			// keeps the divisions by scrollSize below away from zero.
			if( !IsActive )
				return;
			bool horizontal = ( flags & Flags.Horz ) != 0,
				topToBottom = ( flags & Flags.Top2Bottom ) != 0;
			// This writes the field, so the 10-pixel minimum thumb size lasts until the next
			// Initialize.
			if( thumbSize < SizeInPixels )
				thumbSize = SizeInPixels;
			int offset = 12;
			if( horizontal )
			{
				int trackWidth = box.Width - 22 - 2;
				// The offset is measured from the box edge past the 12-pixel arrow area. Example:
				// box width 124, thumb 20, position 5 of 10 gives 12 + (100 - 20) * 5 / 10 = 52.
				int thumbOffset = offset + ( trackWidth - thumbSize ) * this.position / scrollSize;
				int left = box.X + thumbOffset;
				thumb = new Rectangle( left, box.Y + 2, thumbSize, 7 );
			}
			else
			{
				int trackHeight = box.Height - 22 - 2;
				int thumbOffset = offset + ( trackHeight - thumbSize ) * this.position / scrollSize;
				int top;
				// Without Top2Bottom the thumb is placed from the bottom up, so position 0 sits at
				// the bottom end.
				if( topToBottom )
					top = box.Top + thumbOffset;
				else
					top = box.Bottom - thumbSize - thumbOffset;
				thumb = new Rectangle( box.X + 2, top, 7, thumbSize );
			}
			// Smoothing is off while the box and thumb are filled so their edges land on whole
			// pixels. It is restored before the arrows are drawn.
			SmoothFlags smooth = gx.Smooth;
			gx.Smooth = SmoothFlags.None;
			if( ( flags & Flags.DrawBox ) != 0 )
			{
				using( Brush boxBrush = new SolidBrush( colorBox ) )
				{
					gx.FillRectangle( boxBrush, box.X, box.Y, box.Width, box.Height );
				}
				using( Pen pen = CreatePen( colorThumb, 1f ) )
				{
					gx.DrawRectangle( pen, box.X, box.Y, box.Width, box.Height );
				}
			}
			Brush thumbBrush = new SolidBrush( colorThumb );
			gx.FillRectangle( thumbBrush, thumb.X, thumb.Y, thumb.Width, thumb.Height );
			gx.Smooth = smooth;
			// Arrows are built after the thumb rectangle is computed because their track areas
			// depend on it.
			ScrollPart[] arrows = CreateArrows();
			for( int index = 0; index < arrows.Length; index++ )
			{
				ScrollPart arrow = arrows[ index ];
				arrow.DrawArrow( gx, thumbBrush );
				// A positive step sign maps to the forward commands and a negative one to the back
				// commands, for both the button and the track.
				int sign = arrow.GetStepSign( topToBottom );
				int buttonCommand = sign > 0 ? 29549 : 29550;
				gx.RenderToolBarCommand( buttonCommand, this, arrow.GetButtonRect() );
				// The transparent fill covers the rectangle just bound to the command without
				// painting anything visible.
				gx.FillRectangle( Brushes.Transparent, arrow.GetButtonRect() );
				// Reset so later drawing is not attributed to this scroll bar.
				gx.CurrentObject = null;
				Rectangle track = arrow.GetTrackRect();
				// Zero or negative track sizes happen when the thumb touches the arrow, and no
				// track command is rendered then.
				if( track.Width > 0 && track.Height > 0 )
				{
					int trackCommand = sign > 0 ? 29551 : 29552;
					gx.RenderToolBarCommand( trackCommand, this, track );
					gx.FillRectangle( Brushes.Transparent, track );
				}
				gx.CurrentObject = null;
			}
			thumbBrush.Dispose();
		}
		/// <summary>
		/// Paints this <see cref="EmbeddedScrollBar"/> object using the specified
		/// colors and coordinates.
		/// </summary>
		/// <param name="gx">The graphical surface the scroll bar will be painted into.</param>
		/// <param name="colorBox">The scrollbar's background.</param>
		/// <param name="colorThumb">The foreground.</param>
		/// <param name="rBox">The rectangle of space the scroll bar will paint into.</param>
		public void Paint( IGraphicsEx gx, Color colorBox, Color colorThumb, ref Rectangle rBox )
		{
			// The box is stored before painting because the thumb and arrow geometry are all
			// derived from it.
			box = rBox;
			this.PaintScrollBar( gx, colorBox, colorThumb );
		}
		/// <summary>
		/// Initializes this <see cref="EmbeddedScrollBar"/> object using the specified
		/// parametrization. This method should be called initially and whenever any of the
		/// parameters used have been changed since last being set.
		/// </summary>
		/// <param name="windowSize">The window size ( bounds ) the scroll bar is supposed to fit into.</param>
		/// <param name="viewPercentage">The view percentage between [ 0 ; 1 ]. This represents the size of the
		/// 'slider' between the two arrows.</param>
		/// <param name="scrollSize">The size of the scroll bar, meaning: its size minus
		/// its view size.</param>
		/// <param name="flags">The <see cref="Flags"/> parametrization.</param>
		public void Initialize( int windowSize, double viewPercentage, int scrollSize, Flags flags )
		{
			this.scrollSize = scrollSize;
			// Clamps an existing position that is past the new scrollSize.
			this.position = Math.Min( this.scrollSize, this.position );
			this.viewPercentage = viewPercentage;
			this.flags = flags;
			// fullSize uses the window size before the 20 pixels for the arrows are removed.
			// Example: window 120 at 0.5 gives fullSize 240 and an inner windowSize of 100.
			int fullSize = ( int )( windowSize / this.viewPercentage );
			windowSize -= 20;
			// Continuing the example with scrollSize 70: pageSize = 100 * 70 / (240 - 100) = 50,
			// and the thumb is 0.5 * 100 = 50 pixels.
			if( fullSize > windowSize )
				this.pageSize = windowSize * this.scrollSize / ( fullSize - windowSize );
			else
				this.pageSize = 0;
			// Capped so a view percentage above 1 cannot make the thumb longer than the inner
			// window.
			thumbSize = ( int )( this.viewPercentage * windowSize );
			if( thumbSize > windowSize )
				thumbSize = windowSize;
		}
		private ScrollPart[] CreateArrows()
		{
			ScrollPart[] arrows = new ScrollPart[2];
			if( ( flags & Flags.Horz ) == 0 )
			{
				arrows[0] = new ScrollPart( box, thumb, ArrowDirection.Up );
				arrows[1] = new ScrollPart( box, thumb, ArrowDirection.Down );
			}
			else
			{
				arrows[0] = new ScrollPart( box, thumb, ArrowDirection.Left );
				arrows[1] = new ScrollPart( box, thumb, ArrowDirection.Right );
			}
			return arrows;
		}
		private static Pen CreatePen( Color color, float width )
		{
			Pen pen = new Pen( color, width );
			return pen;
		}
		#region IUIObject Members

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		string IUIObject.GetString( UIString type )
		{
			switch( type )
			{
				case UIString.Name:
					// The name has the form "s,H,<owner id>" or "s,V,<owner id>", depending on
					// orientation.
					if( Horizontal )
						return "s,H" + "," + this.owner.GetOwnerId();
					return "s,V" + "," + this.owner.GetOwnerId();
			}
			return null;
		}

		object IUIObject.GetValue( UIValue type )
		{
			return null;
		}

		bool IUIObject.MouseTrack( int x, int y )
		{
			return false;
		}

		void IUIObject.OnCommandEvent( object sender, CommandsEventArgs e, ref bool handled )
		{
			CommandId nID = ( CommandId )e.nID;
			int newPosition;
			// Single steps stop at the ends, and page steps clamp to 0..Size. The position never
			// leaves that range through these commands.
			switch( nID )
			{
				case CommandId.ScrollForward:
					if( Position >= Size ) break;
					Position += 1;
					break;
				case CommandId.ScrollBack:
					if( Position <= 0 ) break;
					Position -= 1;
					break;
				case CommandId.ScrollForwardPage:
					newPosition = Position + this.pageSize;
					Position = Math.Min( newPosition, Size );
					break;
				case CommandId.ScrollBackPage:
					newPosition = Position - this.pageSize;
					Position = Math.Max( newPosition, 0 );
					break;
			}
			// The owner is notified for every command, including ids not handled above.
			this.owner.UpdateScrollPosition( this );
		}

		#endregion

		#region IUIObject Members

		public int Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		public int Size
		{
			get
			{
				return scrollSize;
			}
		}

		public double ViewPercentage
		{
			get
			{
				return this.viewPercentage;
			}
		}

		public Rectangle Box
		{
			get
			{
				return box;
			}
		}

		public bool Horizontal
		{
			get
			{
				return ( flags & Flags.Horz ) != 0x00;
			}
		}

		public bool Visible
		{
			get
			{
				return ( flags & Flags.Hidden ) == 0x00;
			}
			set
			{
				if( value ) flags &= ~Flags.Hidden;
				else flags |= Flags.Hidden;
			}
		}

		public bool IsActive
		{
			get
			{
				// Both a positive scroll range and no Hidden flag are required.
				return scrollSize > 0 && Visible;
			}
		}
		#endregion

		#region IUIObject Members
		public Flags ScrollFlags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}

		#endregion

		#region IHitTestElement Members

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.Scroller;
			}
		}

		#endregion

		public EmbeddedScrollBar( IScrollBarContainer owner )
		{
			this.owner = owner;
		}
	}
}
