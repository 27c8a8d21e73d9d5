/*
 * Draws a string inside a bordered rectangle, turned by quarter turns, and edits it in place
 * through a WinForms TextBox laid over the text area. Selecting the object creates the TextBox;
 * deselecting copies the box's text back into textContent and removes it. SizeToFit measures the
 * text with the owner collection's graphics, but with no owner it only sets sizePending, and
 * SetOwner finishes the sizing later. ResizeToPoints can swap in a scaled pixel font, and
 * RestoreBounds puts the earlier font back.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;
using System.Web;

using DravoTec.WebForms.Internal;

#endregion

namespace DravoTec.WebForms.Annotation
{
	public class AnnotationText : AnnotationObject
	{
		#region Constructors

		/// <summary>
		/// Defaults are the text "Text", word wrap on, no rotation and near alignment; the base
		/// bounds are kept as they are, with no sizing.
		/// </summary>
		public AnnotationText() : base()
		{
			editBox = null;
			m_drawStyles = DrawTextStyles.WordWrap;
			quarterTurns = 0;
			horizontalAlign = StringAlignment.Near;
			lineAlign = StringAlignment.Near;
			textContent = "Text";
			foreColor = Color.Black;
			sizePending = false;
		}

		/// <summary>
		/// Sizing is deferred through sizePending when no owner collection is set yet.
		/// </summary>
		public AnnotationText(string text) : this()
		{
			this.textContent = text;
			this.SizeToFit();
		}
        #endregion

        #region Internal members

        internal Font currentFont;
        internal Font previousFont;
		internal TextBox editBox;
		internal string textContent;
		internal int quarterTurns;
		internal Color foreColor;
		internal StringAlignment lineAlign;
		internal StringAlignment horizontalAlign;
		internal bool sizePending;
		private DrawTextStyles m_drawStyles;
		private bool previousFontSaved;

		/// <summary>
		/// The display rectangle shrunk by the border width on each side; for example, 100x40 with
		/// a 2-pixel border gives 96x36, offset by (2,2).
		/// </summary>
		protected virtual Rectangle TextRect
		{
			get
			{
				Rectangle rc = DisplayRect;
				rc.Inflate(-BorderLine.Width, -BorderLine.Width);
				return rc;
			}
		}

		/// <summary>
		/// Keeps an open edit box aligned with the new bounds.
		/// </summary>
		protected override void CommitBounds(bool reAttach)
		{
			base.CommitBounds (reAttach);
			UpdateEditor();
		}

		/// <summary>
		/// The text is drawn with gx.CurrentObject cleared, and the previous value is put back
		/// afterwards.
		/// </summary>
		protected override void IntPaint(IGraphicsEx gx,
			bool hitTest, Rectangle r)
		{
			Rectangle rc = NormalizeRect(r);
			gx.FillRectangle(FillBrush, rc.X, rc.Y, rc.Width, rc.Height);
			gx.DrawRectangle(OutlinePen, rc.X, rc.Y, rc.Width, rc.Height);

			object prevObj = gx.CurrentObject;

			if (prevObj != null)
				gx.CurrentObject = null;
			DrawContent( gx );
			if (prevObj != null)
				gx.CurrentObject = prevObj;
		}

		/// <summary>
		/// MeasureString is given no width limit, so the size is that of the unwrapped text. Odd
		/// turns swap width and height, so 50x14 text with a 1-pixel border and one turn gives a
		/// 17x53 rectangle.
		/// </summary>
		protected virtual void SizeToFit( Graphics g )
		{
			SizeF sizef = g.MeasureString (textContent,  MyFont);
			Size size = sizef.ToSize();

			if ( (quarterTurns & 1) == 1 )
			{
				int w = size.Width;

				size.Width = size.Height;
				size.Height = w;
			}

			Rectangle rc = ObjectRect;
			rc.Width = size.Width + BorderLine.Width*2 + 1;
			rc.Height = size.Height + BorderLine.Width*2 + 1;
			ObjectRect = rc;

			sizePending = false;
			CommitBounds(false);
		}

		/// <summary>
		/// Each turn maps (L,T,R,B) to (-T,L,-B,R) about the centre. For 0..100 by 0..40, the
		/// centre is (50,20), and one turn gives 30..70 by -30..70 after normalizing, which is 40
		/// wide and 100 tall.
		/// </summary>
		internal void DrawContent( IGraphicsEx gx )
		{
			Rectangle rc = TextRect;
			Point ptCen = new Point( (rc.Left+rc.Right+1)/2, 
				(rc.Top+rc.Bottom+1)/2 );

			rc.Offset( -ptCen.X, -ptCen.Y );
			for( int i = 0; i < quarterTurns; i++ )
			{
				// Rotate 
				rc = Rectangle.FromLTRB( -rc.Top, rc.Left, -rc.Bottom, rc.Right );
			}
			rc.Offset( ptCen.X, ptCen.Y ); 
			rc = NormalizeRect(rc);
		  
			DrawText dt = new DrawText(foreColor, horizontalAlign,
				lineAlign, m_drawStyles, quarterTurns * 900, true);
			dt.DrawString(gx, MyFont, textContent, ref rc);
			dt.Dispose();
		}

		/// <summary>
		/// A manual resize cancels any pending auto-size, so a later SetOwner keeps the size the
		/// user chose.
		/// </summary>
		internal override void ResizeBy(int dx, int dy, bool horz, HitFlag mode,
			bool bSizeOnly)
		{
			base.ResizeBy (dx, dy, horz, mode, bSizeOnly);
			sizePending = false;
		}

		/// <summary>
		/// Does nothing when no edit session is open; otherwise the box covers TextRect exactly.
		/// </summary>
		internal void UpdateEditor()
		{
			if (editBox == null)
				return;

			Rectangle rc = TextRect;
			editBox.Location = new Point(rc.X, rc.Y);
			editBox.Width = rc.Width;
			editBox.Height = rc.Height;
			editBox.Refresh();
		}

		/// <summary>
		/// A SecurityException from focusing or selecting is ignored, and the box is left as it is.
		/// </summary>
		internal void FocusEditor()
		{
			try
			{
				if (editBox == null)
					return;
				editBox.Focus();
				editBox.SelectAll();
			}
			catch (System.Security.SecurityException ) {}
		}

		/// <summary>
		/// Detaching, or an owner without a Container, first ends editing, which writes the box
		/// text back. A pending size is then applied once a font can be resolved.
		/// </summary>
		internal override void SetOwner(Annotations container)
		{
			if ((container == null) || (container.Container == null))
			{
				OnHighlightChanged(false);
			}
			base.SetOwner (container);
			if (sizePending && MyFont != null)
			{
				SizeToFit();
			}
		}

		/// <summary>
		/// Resolves the object's own font first, then the container default, otherwise null.
		/// </summary>
		protected Font MyFont
		{
			get
			{
				if (currentFont != null) return currentFont;
				if (Container != null) return Container.DefaultFont();
				return null;
			}
		}

		/// <summary>
		/// Checks run in order: handles first, then the text area as EditLabel when dropped and not
		/// editing, then the display rectangle grown by 3 pixels, adding Move or Modify according
		/// to the drag state.
		/// </summary>
		internal override HitFlag HitTestPixel(Point pt)
		{
			if (!IsVisible)
				return HitFlag.NoHit;

			Rectangle rcText = Rectangle.Empty;
			HitFlag flag;

			if ((flag = HitTestHandles(pt)) > 0)
				return flag;

			// Check EditLabel mode
			if ((editBox == null) && (Flags & DragState.Dropped) == DragState.Dropped)
			{
				rcText = TextRect;
				if (rcText.Contains(pt))
				{
					return HitFlag.EditLabel;
				}
			}

			rcText = DisplayRect;
			rcText.Inflate(3, 3);

			if (!rcText.Contains(pt))
				return HitFlag.NoHit;

			flag = HitFlag.Select;

			if ((Flags & DragState.Dragging) == DragState.Dragging)
			{
				flag |= HitFlag.Move;
			}

			if ((Flags & DragState.Dropped) == DragState.Dropped)
			{
				flag |= HitFlag.Modify;
			}

			return flag;
		}

		/// <summary>
		/// The two early returns ignore a select while already editing and a deselect while not
		/// editing, so repeated calls do nothing.
		/// </summary>
		internal override void OnHighlightChanged(bool bSelect)
		{
			if ((editBox != null) && bSelect)
				return;
			if ((editBox == null) && !bSelect)
				return;

			if (bSelect)
			{
				editBox = new TextBox();

				editBox.Font = MyFont;
				editBox.Location = new Point(0, 0);
				editBox.Text = textContent;
				editBox.BorderStyle = BorderStyle.None;
				editBox.AcceptsReturn = true;
				editBox.Multiline = true;

				// The box background is the fully opaque form of BackColor, or white when it is
				// transparent.
				Color clr = BackColor != Color.Transparent ? Color.FromArgb(255, BackColor) : Color.White;
				editBox.BackColor = clr;

				// Word wrap
				if ((m_drawStyles & DrawTextStyles.WordWrap) != 0)
				{
					editBox.WordWrap = true;
				}
				else
				{
					editBox.ScrollBars = ScrollBars.Both;
				}

				UpdateEditor();

				// The box is parented to the container's window, in whose coordinates UpdateEditor
				// placed it.
				editBox.Parent = (Control)Container.Window;
				editBox.Show();

				FocusEditor();
			}
			else
			{
				// The text is read back by selecting all of it and taking SelectedText.
				editBox.SelectAll();
				textContent = editBox.SelectedText;

				try
				{
					editBox.Hide();
					editBox.Parent.Controls.Remove(((Control)editBox));
				}
				catch (System.Security.SecurityException ) {}

				editBox = null;

				if (Container != null)
				{
					try
					{
						// Focus moves to the window's parent once the box is gone.
						Control window = (Control)Container.Window;
						window.Parent.Focus();
					}
					catch (System.Security.SecurityException ) {}
				}
			}

			Invalidate();
		}

		internal override void RotateBounds(bool counterClockwise, Point center)
		{
			// A clockwise turn adds 1 and a counter-clockwise turn adds 3 modulo 4, so 0 turned
			// counter-clockwise becomes 3.
			quarterTurns = (quarterTurns + (counterClockwise ? 3 : 1)) % 4;
			base.RotateBounds (counterClockwise, center);
		}

		/// <summary>
		/// Only when the base accepts the resize and drag.Y &lt; size.Y does a non-pixel font
		/// become a pixel font. Its size is the point size times 96/72 times drag.Y/size.Y, all in
		/// float: 12 pt with drag.Y 20 and size.Y 40 gives 8 px.
		/// </summary>
		internal override bool ResizeToPoints(Point drag, Point size)
		{
			bool bRet = base.ResizeToPoints (drag, size);

			if (bRet && (drag.Y < size.Y))
			{
				Font font = MyFont;

				if (font.Unit != GraphicsUnit.Pixel)
				{
					// Upsize font. We need to always have enough space for
					// all text right after the creation process

					Font newFont = new Font(font.FontFamily,
						font.SizeInPoints * 96.0f/72.0f * drag.Y/size.Y,
						font.Style, GraphicsUnit.Pixel, font.GdiCharSet,
						font.GdiVerticalFont);

					previousFont = currentFont;
					previousFontSaved = true;
					currentFont = newFont;
				}
			}

			return bRet;
		}

		/// <summary>
		/// Disposes the scaled font and restores the one saved before it; that one may be null,
		/// which falls back to the container default.
		/// </summary>
		internal override void RestoreBounds()
		{
			base.RestoreBounds ();

			// Shrink to more conservative size
			if (previousFontSaved)
			{
				currentFont.Dispose();
				currentFont = previousFont;
				previousFont = null;
				previousFontSaved = false;
			}
		}

		/// <summary>
		/// The same calls both read and write each field, with the given defaults.
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize (saving, pers);
			pers.Serialize("Orientation", ref quarterTurns, 0);
			m_drawStyles = (DrawTextStyles)pers.Serialize("TextStyle", m_drawStyles, DrawTextStyles.WordWrap);
			pers.Serialize("Text", ref textContent);
			pers.Serialize("TextColor", ref foreColor);
			pers.Serialize("Font", ref currentFont);
			horizontalAlign = (StringAlignment)pers.Serialize("Align", horizontalAlign, StringAlignment.Near);
			lineAlign = (StringAlignment)pers.Serialize("LineAlignment", lineAlign, StringAlignment.Near);
		}

		/// <summary>
		/// currentFont is disposed here even when a caller assigned it through Font.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( currentFont != null )
			{
				currentFont.Dispose();
				currentFont = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets or sets the text shown inside this object.
		/// </summary>
		public string Text
		{
			get
			{
				return this.textContent;
			}

			// Resizes at once, or marks sizing pending when there is no owner.
			set
			{
				this.textContent = value;
				this.SizeToFit();
			}
		}

		/// <summary>
		/// Gets or sets the font that this object uses to draw the text
		/// that it shows.
		/// </summary>
		public Font Font
		{
			get
			{
				return this.currentFont;
			}

			// The previous font is not disposed here.
			set
			{
				this.currentFont = value;
				this.SizeToFit();
			}
		}

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		public Color TextColor
		{
			get
			{
				return this.foreColor;
			}

			set
			{
				this.foreColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment.
		/// </summary>
		public StringAlignment Align
		{
			get
			{
				return this.horizontalAlign;
			}

			set
			{
				this.horizontalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment.
		/// </summary>
		public StringAlignment LineAlignment
		{
			get
			{
				return this.lineAlign;
			}

			set
			{
				this.lineAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the rotation angles. A value of 1 gives you
		/// 90 degrees rotation clockwise, value of 2 gives you 180 degrees,
		/// value of 3 gives you 90 degrees anti-cockwise.
		/// </summary>
		public int Orientation
		{
			get
			{
				return this.quarterTurns;
			}

			// Stored without reduction or resize; DrawContent turns the rectangle this many times,
			// so values below 1 give no turn.
			set
			{
				this.quarterTurns = value;
			}
		}

		/// <summary>
		/// Sets the size of this object so that it will show all
		/// its text content without wrapping and clipping, by an optimal
		/// size, both width and height.
		/// </summary>
		public void SizeToFit()
		{
			// Uses the owner collection's measuring graphics.
			if (OwnerCollection != null)
			{
				SizeToFit(OwnerCollection.MeasureGraphics);
			}
			else
			{
				sizePending = true;
			}
		}

		/// <summary>
		/// Changes only the style flag; no resize or repaint follows.
		/// </summary>
		public bool WordWrap
		{
			get
			{
				return (m_drawStyles & DrawTextStyles.WordWrap) != 0;
			}

			set
			{
				if (value) m_drawStyles |= DrawTextStyles.WordWrap;
				else m_drawStyles &= ~DrawTextStyles.WordWrap;
			}
		}

		/// <summary>
		/// Inverted: Clip is true when the Clip style bit is clear, and setting it false sets the
		/// bit.
		/// </summary>
		public bool Clip
		{
			get
			{
				return (m_drawStyles & DrawTextStyles.Clip) == 0;
			}

			set
			{
				if (!value) m_drawStyles |= DrawTextStyles.Clip;
				else m_drawStyles &= ~DrawTextStyles.Clip;
			}
		}
		#endregion
	}
}
