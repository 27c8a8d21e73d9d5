/*
 * Gives the form a custom-drawn frame by handling the non-client window messages itself instead of
 * passing them to the base form. WM_NCCALCSIZE shrinks the client area to make room for an
 * optional caption strip and a one-pixel border, and WM_NCPAINT then draws them plus four layers
 * of shadow strips. WM_NCHITTEST lets the upper band drag the window when Moveable is set. The
 * abstract CaptionFont sets CaptionHeight, and all three handlers depend on it, so they stay in
 * step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using System.Drawing.Drawing2D;


using System.Runtime.InteropServices;

namespace DravoTec.Designer
{
	public abstract class ShadowedForm : Form
	{
		private const int WM_NCCALCSIZE = 0x83;
		private const int WM_NCHITTEST = 0x84;
		private const int WM_NCPAINT = 0x85;
		private const int HTCAPTION = 2;
		private const int HTBORDER = 18;

		bool m_bMoveable = false;
		bool m_bCaptionVisible = true;
		int m_iMovingHandleHeight = -1;

		public ShadowedForm() : base()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		protected bool Moveable
		{
			get
			{
				return m_bMoveable;
			}
			set
			{
				m_bMoveable = value;
			}
		}

		protected bool CaptionVisible
		{
			get
			{
				return m_bCaptionVisible;
			}
			set
			{
				m_bCaptionVisible = value;
			}
		}

		protected int MovingHandleHeight
		{
			get
			{
				return m_iMovingHandleHeight;
			}
			set
			{
				m_iMovingHandleHeight = value;
			}
		}

		protected abstract Font CaptionFont
		{
			get;
		}

		Color ColorCaption
		{
			get
			{
				return DateTimeEncoder.Blend(SystemColors.Highlight, 64);
			}
		}

		int CaptionHeight
		{
			get
			{
				// Adds 4 pixels of padding to the font height, so a 13-pixel font gives 17. A
				// hidden caption reserves nothing.
				return CaptionVisible? (CaptionFont.Height + 4): 0;
			}
		}

		public static Brush CreateBackgroundBrush(Rectangle clientArea)
		{
			const int BlendFactor = 3;

			Color clrBack = SystemColors.ButtonFace;
			// Moves each channel three quarters of the way toward 255 using integer division. For
			// example, R 240 becomes 240 + 15*3/4 = 251, giving a lighter left edge.
			Color clrFront = Color.FromArgb(clrBack.R + (255 - clrBack.R) * BlendFactor / 4, clrBack.G + (255 - clrBack.G) * BlendFactor / 4, clrBack.B + (255 - clrBack.B) * BlendFactor / 4);
			return new LinearGradientBrush(clientArea, clrFront, clrBack, LinearGradientMode.Horizontal);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Brush brush = CreateBackgroundBrush(ClientRectangle);

			// The brush spans the whole client rectangle while only the clip area is filled, so
			// the gradient stays continuous across partial repaints.
			e.Graphics.FillRectangle(brush, e.ClipRectangle);

			brush.Dispose();
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
			case WM_NCPAINT:
				{
					IntPtr hdc = DateTimeEncoder.GetWindowDC(m.HWnd);
					Graphics graphics = Graphics.FromHdc(hdc);

					Pen pen = new Pen(SystemColors.ControlDark, 1.0F);
					pen.Alignment = PenAlignment.Inset;

					Brush brushCaption = new SolidBrush(ColorCaption);

					Rectangle rect;

					rect = new Rectangle(0, 0, Width - 1, Height - 1);

					if (CaptionVisible)
					{
						// The caption is drawn into an off-screen bitmap and then copied to the
						// window in one step.
						Bitmap bitmap = new Bitmap(rect.Width, CaptionHeight + 1, graphics);
						Graphics g = Graphics.FromImage(bitmap);

						Rectangle caption = new Rectangle(1, 1, Width - 1, CaptionHeight + 1);
						g.FillRectangle(brushCaption, caption);
						g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

						StringFormat format = new StringFormat();
						format.LineAlignment = StringAlignment.Center;

						g.DrawString(Text, CaptionFont, Brushes.Black, caption, format);

						graphics.DrawImageUnscaled(bitmap, 0, 0);

						bitmap.Dispose();
						brushCaption.Dispose();

						graphics.DrawRectangle(pen, 0, 0, rect.Width, CaptionHeight + 1);
					}

					graphics.DrawRectangle(pen, 0, 0, rect.Width, rect.Height);

					pen.Dispose();

					int j;

					// Alpha drops from 115 to 83, 51 and 19 over the four passes. Each pass draws
					// one column offset right and one row offset below, moving outward by j.
					for (j = 0; j < 4; j ++)
					{
						using (Brush brush = new LinearGradientBrush(rect, Color.Transparent, Color.FromArgb(115 - j * 32, 0, 0, 0), LinearGradientMode.Vertical))
						{
							// The factor rises from 0 to full over the first 10% of the gradient,
							// so each strip fades in at its top or left end.
							Blend blend = new Blend(3);
							blend.Factors[0] = 0;
							blend.Factors[1] = 1;
							blend.Factors[2] = 1;
							blend.Positions[0] = 0;
							blend.Positions[1] = 0.1F;
							blend.Positions[2] = 1;

							((LinearGradientBrush)brush).Blend = blend;

							graphics.FillRectangle(brush, rect.Width + j + 1, 0, 1, rect.Height + j + 2);

							brush.Dispose();
						}

						using (Brush brush = new LinearGradientBrush(rect, Color.Transparent, Color.FromArgb(115 - j * 32, 0, 0, 0), LinearGradientMode.Horizontal))
						{
							Blend blend = new Blend(3);
							blend.Factors[0] = 0;
							blend.Factors[1] = 1;
							blend.Factors[2] = 1;
							blend.Positions[0] = 0;
							blend.Positions[1] = 0.1F;
							blend.Positions[2] = 1;

							((LinearGradientBrush)brush).Blend = blend;

							graphics.FillRectangle(brush, 0, rect.Height + j + 1, rect.Width + j + 1, 1);

							brush.Dispose();
						}
					}

					graphics.Dispose();
					DateTimeEncoder.ReleaseDC(m.HWnd, hdc);

					// base.WndProc is not called here, so the system never paints its own frame
					// over this one.
					m.Result = new IntPtr(0);

					break;
				}
			case WM_NCCALCSIZE:
				// The rectangle is only adjusted when wParam is nonzero. With a visible 17-pixel
				// caption, the top moves down by 19: the caption, its bottom line and the border.
				if (m.WParam != new IntPtr(0))
				{
					NcCalcParams calcSize = (NcCalcParams)Marshal.PtrToStructure(m.LParam, typeof(NcCalcParams));

					calcSize.rcClient.top += this.CaptionHeight + (CaptionVisible? 2: 1);
					calcSize.rcClient.bottom -= 1;
					calcSize.rcClient.left += 1;
					calcSize.rcClient.right -= 1;

					Marshal.StructureToPtr(calcSize, m.LParam, false);
				}

				m.Result = new IntPtr(0);
				break;
			case WM_NCHITTEST:
				// The default of -1, or any negative value, falls back to the caption height.
				int iMovingHandleHeight = MovingHandleHeight >= 0? MovingHandleHeight: CaptionHeight;

				long lParam = m.LParam.ToInt64();
				// The screen coordinates packed in lParam are cast to short so negative positions
				// on other monitors keep their sign.
				int x = (short)(lParam & 0xFFFF);
				int y = (short)((lParam >> 16) & 0xFFFF);
				Point point = this.PointToClient(new Point(x, y));

				// Reporting HTCAPTION lets the system drag the window. Every other point is
				// reported as HTBORDER.
				if (Moveable && point.Y < iMovingHandleHeight)
				{
					m.Result = (IntPtr)HTCAPTION;
					break;
				}

				m.Result = (IntPtr)HTBORDER;
				break;
			default:
				base.WndProc(ref m);
				break;
			}
		}
	}
}
