/*
 * Holds the brushes, pens, font and spacing used to paint a command item, and carries the
 * arguments passed to an owner-draw handler for one item. CommandPaint fills a background either
 * through a painter object or with a plain brush, and its Dispose releases the brushes and pens it
 * holds. DrawItemCmdEventArgs only stores the graphics, font, bounds, index, state and extra
 * values given to its constructor and exposes them read-only.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal
	{
	public struct CommandPaint : IDisposable
		{
		public IPainter		painterBack;
		public Brush		brushBack;
		public Pen			penSeparatorDark;
		public Pen			penSeparatorLight;
		public Brush		brushText;
		public SolidBrush	brushTextDisabled;
		public Font			fontText;
		public int			xGapText;
		public CommandStyles cmdStyle;
		public int			imageGap;

		public void DrawBackground (IGraphicsEx gx, Rectangle r)
			{
			// When a painter is set it takes priority, and brushBack is not used for the fill.
			if (painterBack != null)
				painterBack.Paint (gx, r);
			else
				gx.FillRectangle (brushBack, r);
			}

		public void Dispose ()
			{
			// Releases only brushBack, the two separator pens and brushTextDisabled; painterBack,
			// brushText and fontText are left alone. Each field is set to null after disposal, so
			// a second call does nothing. Because this is a struct, the nulling affects only the
			// instance Dispose is called on, and other copies still refer to the disposed objects.
			if (brushBack != null)
				{
				brushBack.Dispose ();
				brushBack = null;
				}
			if (penSeparatorDark != null)
				{
				penSeparatorDark.Dispose ();
				penSeparatorDark = null;
				}
			if (penSeparatorLight != null)
				{
				penSeparatorLight.Dispose ();
				penSeparatorLight = null;
				}
			if (brushTextDisabled != null)
				{
				brushTextDisabled.Dispose ();
				brushTextDisabled = null;
				}
			}
		}

	public class DrawItemCmdEventArgs : System.EventArgs
		{
		private Graphics graphics;
		private int nIndex;
		private Rectangle r;
		private DrawItemCmdState nState;
		private int nSubIndex;
		private int nParam;
		private Font font;

		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_New"]/*'/>
		public DrawItemCmdEventArgs(Graphics g, Font font, Rectangle r, int nIndex, DrawItemCmdState nState, int nSubIndex, int nParam)
			{
			this.graphics = g;
			this.nIndex = nIndex;
			this.r = r;
			this.nState = nState;
			this.nSubIndex = nSubIndex;
			this.nParam = nParam;
			this.font = font;
			}

		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_Graphics"]/*'/>
		public Graphics Graphics { get { return graphics; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_Index"]/*'/>
		public int Index { get { return nIndex; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_Bounds"]/*'/>
		public Rectangle Bounds { get { return r; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_State"]/*'/>
		public DrawItemCmdState State { get { return nState; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_SubIndex"]/*'/>
		public int SubIndex { get { return nSubIndex; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_Param"]/*'/>
		public int Param { get { return nParam; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="DrawItemCmdEventArgs_Font"]/*'/>
		public Font Font { get { return font; } }
		}
	}
