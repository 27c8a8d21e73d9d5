/*
 * Paints a watermark as the chart frame's background, layered over whatever background the frame
 * had before. Attach must run before any Draw, because it saves the previous background in
 * m_oldBackground, which Draw paints first and Detach hands back to the chart. Each Draw picks
 * logo images and font sizes from the width and height it is given, then draws the logos, a scaled
 * snapshot of the chart, and two centered text lines. The snapshot is rendered once and cached in
 * m_imgLogo. The product name and link target come from key=value entries in the license's Extra
 * string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	/// <summary>
	/// This class draws the development studio watermark over the chart.
	/// </summary>
	internal sealed class WatermarkAdornment : IAdornment, IUIObject {
		private Chart m_chart;
		private IAmbient m_ambient;
		private IAdornmentHost m_host;
		private IAdornment m_oldBackground;
		private Image m_imgLogo;
		private Link m_link;

		/// <summary>
		/// Static, so every instance shares it; image loading and image drawing in Draw both happen
		/// while holding it.
		/// </summary>
		private static Mutex s_imgLoadMutex = new Mutex();
		private DockableFrame m_frame;

		/// <summary>
		/// m_frame is null when the chart's Frame is not a DockableFrame, and Attach and Draw both
		/// dereference it.
		/// </summary>
		public WatermarkAdornment(Chart chart) {
			m_chart = chart;
			m_ambient = chart;
			m_frame = chart.Frame as DockableFrame;
			m_host = chart;
		}

		/// <summary>
		/// The saved background is later drawn underneath the watermark, so this must run before
		/// the first Draw.
		/// </summary>
		internal void Attach() {
			m_oldBackground = m_frame.Background;
			m_frame.Background = this;
		}

		internal void Detach() {
			if (m_imgLogo != null) {
				m_imgLogo.Dispose();
			}
			m_chart.SetBackground(m_oldBackground);
		}

		[System.Diagnostics.Conditional("NEVER")]
		static private void RestoreLabelStyle(DockableFrame frame) { }

		[System.Diagnostics.Conditional("NEVER")]
		static private void UseOldStyle(DockableFrame frame) { }

		[System.Diagnostics.Conditional("NEVER")]
		static private void UseTransparentLabel(DockableFrame frame) { }

		[System.Diagnostics.Conditional("NEVER")]
		static private void UseTransparentShadow() { }

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rectIn, ref Rectangle rectOut, int minSideSize) {
		}

		void IAdornment.GetInternalOffset(IAdornment caller, DockArea area, out int x, out int y) {
			x = 0;
			y = 0;
		}

		AdornmentFlags IAdornment.Flags {
			get { return 0; }
		}

		IAdornmentHost IAdornment.Host {
			get { return m_host; }
			set { m_host = value; }
		}

		Color IAdornment.Color {
			get {
				return Color.Empty;
			}
			set {
			}
		}

		void IAdornment.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle r, Color color) {

		}

		/// <summary>
		/// A null path yields a null image, and Draw treats a null image as "draw nothing for this
		/// line".
		/// </summary>
		private static Image LoadEmbeddedPNG(string path) {
			if (path == null)
				return null;
			return (System.Drawing.Image)Chart.GetResourceObject(path + ".png", true);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx g, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo) {
			Point logoOff = new Point(0, 0);
			Color color = info.clrBack;
			bool useLayoutRC = true;
			Rectangle clipRect = r, layoutRect = r;

			SolidBrush backBrush = new SolidBrush(color);
			g.CurrentObject = this;
			g.FillRectangle(backBrush, r);
			g.CurrentObject = null;
			backBrush.Dispose();

			// On screen, layout uses the control rectangle; for a non-export paint, the text color
			// follows the chart back color; for an export, only offsets are set and useLayoutRC
			// turns off all logo, snapshot and text drawing.
			if ((paintInfo.paintBar & PaintBar.Screen) != 0) {
				r = layoutRect = (Rectangle)m_ambient.ScaleInfo.m_rcControl;
			} else if ((paintInfo.paintBar & PaintBar.Export) == 0) {
				color = m_chart.BackColor;
			} else {
				if ((paintInfo.paintBar & PaintBar.Printer) == 0) {
					logoOff.X = m_ambient.ScaleInfo.m_rcControl.left;
					logoOff.Y = m_ambient.ScaleInfo.m_rcControl.top;
				} else {
					logoOff.X = m_frame.Origin.X - r.Left;
					logoOff.Y = m_frame.Origin.Y - r.Top;
				}
				useLayoutRC = false;
			}

			Point logoOrigin = new Point(0, 0), textOff = new Point(0, 0);
			string szLogoLine1 = "LogoSmall", szLogoLine2 = null;
			int height = 8, useFontSize;
			// Black text on light backgrounds (brightness above 0.5) and white text otherwise.
			Color textColor = color.GetBrightness() > 0.5 ? Color.Black : Color.White;

			string szLine1, szLine2;
			szLine1 = string.Format(CultureInfo.InvariantCulture, m_ambient.GetStringFromTable("DevStudioMsg"), GetProductName(m_chart));
			szLine2 = m_ambient.GetStringFromTable("DevStudioUse");
			// ky is the wrapped height of the first line at font size 8.
			int ky = Measure(g, height, szLine1, r);

			textOff.Y = r.Top + 10 + logoOff.Y;

			// Width tiers: below 200 only the large logo (block 82, font 10); below 600 both small
			// images (block 54, font 12); otherwise font 14. A width of 400 gives LogoSmall plus
			// DevStudioSmall.
			int blockHeight = 54;
			if (r.Width < 200) {
				szLogoLine1 = "Logo";
				blockHeight = 82;
				useFontSize = 10;
			} else if (r.Width < 600) {
				szLogoLine2 = "DevStudioSmall";
				useFontSize = 12;
			} else {
				szLogoLine2 = "DevStudio";
				useFontSize = 14;
			}

			int useHeight = Measure(g, useFontSize, szLine2, r);
			int useTop = textOff.Y + blockHeight;
			int useBottom = useTop + useHeight;
			// The checks compare r.Height with positions that include r.Top. With r.Top 0, block
			// 54 and useHeight 20, useBottom is 84, which fails for a height of 80. The retry
			// drops the 10-pixel margin and the second image, giving 74, which fits; if it still
			// failed, the first image would go too.
			if (r.Height < useBottom) {
				szLogoLine1 = "LogoSmall";
				blockHeight = 54;
				textOff.Y = r.Top + logoOff.Y;
				useTop = textOff.Y + blockHeight;
				useBottom = useTop + useHeight;
				if (r.Height < useBottom) {
					szLogoLine1 = null;
					blockHeight = 0;
					useTop = textOff.Y;
					useBottom = useTop + useHeight;
				}
				szLogoLine2 = null;
			}

			ImageAttributes imageAttr = null;
			// Only the image sizes are read here; drawing happens later under the same mutex.
			s_imgLoadMutex.WaitOne();
			Image imgLine1 = LoadEmbeddedPNG(szLogoLine1), imgLine2 = LoadEmbeddedPNG(szLogoLine2);
			int logoWidth = imgLine1 != null ? imgLine1.Width : 0;
			Size logoSize = imgLine2 != null ? imgLine2.Size : Size.Empty;
			s_imgLoadMutex.ReleaseMutex();

			if (imgLine2 == null) {
				textOff.X = (r.Left + r.Right - logoWidth) / 2;
			} else {
				// The color matrix scales each channel of the second image toward textColor; for
				// white text, no matrix is set.
				imageAttr = new ImageAttributes();
				if (textColor != Color.White) {
					ColorMatrix cm = new ColorMatrix();
					cm.Matrix00 = textColor.R / 255f;
					cm.Matrix11 = textColor.G / 255f;
					cm.Matrix22 = textColor.B / 255f;
					imageAttr.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}
				// Both images sit side by side and are centered as a unit; the second image is
				// vertically centered within the block.
				int textWidth = logoWidth + logoSize.Width;
				textOff.X = r.Left + (r.Width - textWidth) / 2 + logoOff.X;
				logoOrigin.X = textOff.X + logoWidth;
				logoOrigin.Y = textOff.Y + (blockHeight - logoSize.Height) / 2;
			}

			Graphics graf = g.Graphics;
			graf.SetClip(clipRect);
			// The previous background is painted inside the clip, under everything else.
			m_oldBackground.Draw(graf, clipRect, Color.Empty);

			if (useLayoutRC) {
				// Zeroing height makes the later DrawCenteredText call skip the first line.
				if (r.Height < useBottom + ky) {
					ky = 0;
					height = 0;
				}

				Size snapshotSize = Size.Empty;
				// The snapshot is as wide as both images together, with height 3/5 of that. For a
				// width of 300 it is 300x180; with only 150 pixels free, the height shrinks to 140
				// and the width to 233. With 80 pixels or less it is dropped.
				if (imgLine2 != null && r.Width > 200) {
					snapshotSize.Width = logoWidth + logoSize.Width;
					snapshotSize.Height = snapshotSize.Width * 3 / 5;
					int nSpace = r.Height - (useBottom + ky);
					if (nSpace - snapshotSize.Height < 0) {
						if (nSpace <= 80) {
							snapshotSize = Size.Empty;
						} else {
							snapshotSize.Height = nSpace - 10;
							snapshotSize.Width = snapshotSize.Height * 5 / 3;
						}
					}
					// Half of the leftover space moves the whole block down, centering it
					// vertically: (150-140)/2 shifts everything by 5.
					if (!snapshotSize.IsEmpty) {
						nSpace -= snapshotSize.Height;
						nSpace /= 2;
						textOff.Y += nSpace;
						logoOrigin.Y += nSpace;
						useTop += nSpace;
						useBottom += nSpace;
					}
				}

				s_imgLoadMutex.WaitOne();
				if (imgLine1 != null)
					g.DrawImage(imgLine1, textOff.X, textOff.Y);
				if (imgLine2 != null) {
					if (imageAttr != null) {
						Rectangle logoRC = new Rectangle(logoOrigin, logoSize);
						g.DrawImage(imgLine2, logoRC, 0, 0, logoSize.Width, logoSize.Height, GraphicsUnit.Pixel, imageAttr);
						imageAttr.Dispose();
					} else
						g.DrawImage(imgLine2, logoOrigin.X, logoOrigin.Y);
				}
				s_imgLoadMutex.ReleaseMutex();

				if (!snapshotSize.IsEmpty) {
					IAdornment oldBorder = null;
					Color oldBackColor = Color.Empty;
					bool restoreFrame = false;
					// On the first use, the frame's background and border are cleared so the
					// capture holds only chart content, rendered at 4x size. If a
					// SecurityException occurs, SaveSnapshot is used at 2x instead.
					if (m_imgLogo == null) {
						restoreFrame = true;
						oldBorder = m_frame.Border;
						// The back color is restored afterwards only if it was explicitly set, so
						// a default color is not written back as an explicit value.
						if (m_chart.ShouldSerializeBackColor())
							oldBackColor = m_chart.BackColor;
						m_frame.Background = null;
						m_frame.Border = null;
						m_chart.License.l();
						try {
							m_chart.IgnoreBackground = true;
							m_chart.ExportImageSize = new System.Drawing.Size(snapshotSize.Width * 4, snapshotSize.Height * 4);
							m_imgLogo = m_chart.BufferBitmap(null);
						} catch (System.Security.SecurityException) {
							m_chart.ExportImageSize = new System.Drawing.Size(snapshotSize.Width * 2, snapshotSize.Height * 2);
							m_imgLogo = m_chart.SaveSnapshot(null);
						}
						m_chart.IgnoreBackground = false;
						m_chart.License.n();
					}

					// The snapshot is centered under the images, with its top at the bottom of the
					// second text line.
					int snapshotX = textOff.X + (logoWidth + logoSize.Width - snapshotSize.Width) / 2;
					g.DrawImage(m_imgLogo, new RectangleF(snapshotX, useBottom, snapshotSize.Width, snapshotSize.Height));

					// Restores the frame and clears ExportImageSize, then relayouts so the chart
					// returns to its normal state.
					if (restoreFrame) {
						m_frame.Background = this;
						m_frame.Border = oldBorder;
						if (!oldBackColor.IsEmpty)
							m_chart.BackColor = oldBackColor;
						m_chart.ExportImageSize = Size.Empty;
						m_frame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
					}
				}

				// The second line is drawn at useTop; the first line is passed lineY -1, which
				// bottom-aligns it in layoutRect.
				DrawCenteredText(g, layoutRect, useTop, useFontSize, szLine2, textColor);
				DrawCenteredText(g, layoutRect, -1, height, szLine1, textColor);
			}

			graf.ResetClip();
			return AdornmentFlags.None;
		}

		/// <summary>
		/// Nulling the cached image makes a later Draw render the snapshot again.
		/// </summary>
		void IDisposable.Dispose() {
			if (m_imgLogo != null) {
				m_imgLogo.Dispose();
				m_imgLogo = null;
			}
		}

		HitType IHitTestElement.HitType {
			get { return HitType.None; }
		}

		object IHitTestElement.ContextData { get { return null; } }

		int IUIObject.GetCommandMenu() {
			return -1;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool consumed) { }

		/// <summary>
		/// Answers only UIValue.Link; the link is created once, on first request, and then reused.
		/// </summary>
		object IUIObject.GetValue(UIValue type) {
			if (type != UIValue.Link)
				return null;
			if (m_link == null) {
				m_link = new Link();
				m_link.Url = "http://" + GetUpgradeUrl(m_chart);
			}
			return m_link;
		}

		bool IUIObject.MouseTrack(int x, int y) {
			return false;
		}

		string IUIObject.GetString(UIString stringType) {
			return null;
		}

		/// <summary>
		/// Returns the text after "entry=" up to the next ';' or the end of Extra. It returns szDef
		/// when Extra is null or has no such entry. For example, "A=1;DSN=Foo;B=2" with DSN gives
		/// "Foo".
		/// </summary>
		static private string GetConnectionEntry(Chart chart, string szEntry, string szDef) {
			string szConnect = ((ILicense)chart.License).Extra;
			string szConf = String.Format(CultureInfo.InvariantCulture, "{0}=", szEntry);
			int lenConf = szConf.Length;
			int nStart = szConnect == null ? -1 : szConnect.IndexOf(szConf);
			if (nStart == -1)
				return szDef;

			nStart += lenConf;
			int nEnd = szConnect.IndexOf(';', nStart);
			if (nEnd == -1)
				nEnd = szConnect.Length;
			return szConnect.Substring(nStart, nEnd - nStart);
		}

		static internal string GetUpgradeUrl(Chart chart) {
			return GetConnectionEntry(chart, "DSU", "www.vendor.example/upgradedevstudio/");
		}

		static internal string GetProductName(Chart chart) {
			return GetConnectionEntry(chart, "DSN", "Example Vendor");
		}

		/// <summary>
		/// Size 0 returns 0. Null text gives one line height of the font; otherwise the result is
		/// the height of the text wrapped to the bounds width.
		/// </summary>
		static private int Measure(IGraphicsEx g, int size, string text, Rectangle bounds) {
			Font font;
			int height;

			if (size == 0)
				return 0;

			font = new Font("Verdana", size);
			if (text == null) {
				height = (int) font.GetHeight(g.Graphics);
			} else {
				SizeF line = g.Graphics.MeasureString(text, font, bounds.Width);

				height = (int) line.Height;
			}

			font.Dispose();
			return height;
		}

		/// <summary>
		/// Font size 0 draws nothing. A negative lineY bottom-aligns the text within bounds;
		/// otherwise bounds moves down to lineY, and text wider than bounds switches from centered
		/// to near alignment.
		/// </summary>
		static internal void DrawCenteredText(IGraphicsEx g, Rectangle bounds, int lineY, int fontSize, string text, Color color) {
			Font font;
			Brush brush;
			StringFormat format;
			Size line = new Size();

			if (fontSize == 0)
				return;

			font = new Font("Verdana", fontSize);
			brush = new SolidBrush(color);
			format = new StringFormat();

			SizeF lineSize = g.MeasureString(text, font);
			line = lineSize.ToSize();

			format.Alignment = StringAlignment.Center;
			if (lineY < 0)
				format.LineAlignment = StringAlignment.Far;
			else {
				bounds.Y = lineY;
				if (line.Width > bounds.Width)
					format.Alignment = StringAlignment.Near;
			}

			g.DrawString(text, font, brush, bounds, format);
			format.Dispose();
			brush.Dispose();
			font.Dispose();
		}


	}
}
