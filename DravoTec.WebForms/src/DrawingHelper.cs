/*
 * Static helpers for the drawing and persistence code: HTML colour parsing, deriving bevel
 * colours, rectangle geometry for borders, alignment and squaring, placing images, encoding
 * strings, and turning persistable objects into bytes and back. The colour helpers build on each
 * other. GetShadowColors and GetHighlightColors scale each channel by fixed eighths and
 * GetBevelColors combines them. GetBorderColor, AdjustBrightness, FillAndOutlineRect and
 * CreateBorderPen then pick from those results. Painting goes through the IGraphicsEx wrapper or a
 * Graphics passed in, and brushes and image attributes made for a single draw are disposed after
 * it. No method keeps state between calls; the only shared values are constants.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Text;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal static class DrawingHelper
	{
		internal const double MaxDouble = double.MaxValue;
		internal const double MinDouble = -1.79769313486231E+308;
		internal const short LevelNone = 0;
		internal const short LevelOne = 1;
		internal const short LevelTwo = 2;
		internal const short LevelThree = 3;
		internal const short LevelFour = 4;
		internal const short LevelFive = 5;
		internal const int DefaultPadding = 8;
		internal const string DefaultFontName = "Arial";
		internal static void CopyRectangle(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}
		/// <summary>
		/// Forms the product in 64 bits before dividing, so value times multiplier may exceed the
		/// int range as long as the quotient fits. For example, 100000 * 50000 / 1000 gives
		/// 5000000, where a 32-bit product would overflow. Division truncates toward zero, and a
		/// zero divisor throws DivideByZeroException.
		/// </summary>
		internal static int MultiplyDivide(int value, int multiplier, int divisor)
		{
			long product = (long) value * (long) multiplier;
			return (int) (product / (long) divisor);
		}
		internal static void SwapInts(ref int first, ref int second)
		{
			int temp = first;
			first = second;
			second = temp;
		}
		internal static void SwapPoints(ref Point first, ref Point second)
		{
			Point temp = first;
			first = second;
			second = temp;
		}
		internal static void SwapDoubles(ref double first, ref double second)
		{
			double temp = first;
			first = second;
			second = temp;
		}
		internal static void SwapPoints3D(ref Point3D first, ref Point3D second)
		{
			Point3D temp = first;
			first = second;
			second = temp;
		}
		internal static void SwapLabelCollections(ref ILabelCollection first, ref ILabelCollection second)
		{
			ILabelCollection temp = first;
			first = second;
			second = temp;
		}
		internal static Font CreateDefaultFont()
		{
			return new Font("Arial", 8f, FontStyle.Regular);
		}
		/// <summary>
		/// Reads at most length characters from text starting at index and advances index past each
		/// digit it consumes. It stops at the first character that is not a digit in the chosen
		/// radix and leaves index on that character. For example, "1F" in hex gives 1*16+15 = 31.
		/// The caller must make sure index+length stays within text.
		/// </summary>
		internal static int ParseNumber(string text, ref int index, int length, bool hex)
		{
			int result = 0;
			int radix = hex ? 16 : 10;
			for (int count = 0; count < length; count++, index++)
			{
				char current = text[index];
				if (current >= '0' && current <= '9')
				{
					result = result * radix + (current - 48);
				}
				else if (!hex)
				{
					return result;
				}
				else if (current >= 'A' && current <= 'F')
				{
					// Upper- and lower-case hex letters both map to 10 through 15.
					result = result * radix + (current - 65 + 10);
				}
				else if (current >= 'a' && current <= 'f')
				{
					result = result * radix + (current - 97 + 10);
				}
				else
				{
					return result;
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts "#RRGGBB" (alpha 255) or "#AARRGGBB" after trimming; for example "#80FF0000"
		/// gives alpha 128, red 255, green 0, blue 0. Any other length after '#' yields
		/// Color.Black, and text without '#' is resolved as a known colour name. The trimmed text
		/// must not be empty, because its first character is read unconditionally.
		/// </summary>
		internal static Color ParseHtmlColor(string value)
		{
			int digits;
			int index;
			int alpha;
			string trimmed = value.Trim();
			if (trimmed[0] == '#')
			{
				digits = trimmed.Length - 1;
				index = 1;
				if (digits == 8)
				{
					alpha = ParseNumber(trimmed, ref index, 2, true);
				}
				else
				{
					if (digits != 6)
					{
						return Color.Black;
					}
					alpha = 255;
				}
				int red = ParseNumber(trimmed, ref index, 2, true);
				int green = ParseNumber(trimmed, ref index, 2, true);
				int blue = ParseNumber(trimmed, ref index, 2, true);
				return ColorFromArgb(alpha, red, green, blue);
			}
			return ColorFromName(trimmed);
		}
		internal static Point ParsePoint(string value)
		{
			return Point.Empty;
		}
		/// <summary>
		/// Reads or writes one bit of flags as a boolean through persist and returns flags with
		/// that bit updated. When positive is false the stored boolean is the inverse of the bit.
		/// So a stored false sets the mask bit and a stored true clears it, while with positive
		/// true the bit simply follows the boolean.
		/// </summary>
		internal static uint SerializeFlags(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool positive)
		{
			bool value = (flags & mask) != 0;
			if (!positive)
			{
				value = !value;
			}
			persist.Serialize(name, ref value, defaultValue);
			// Flipping positive here turns the combined test below into "set the bit when value
			// equals the original sense".
			if (!value)
			{
				positive = !positive;
			}
			if (positive)
			{
				return flags | mask;
			}
			else
			{
				return flags & ~mask;
			}
		}
		/// <summary>
		/// Grows target in each dimension on its own and never shrinks it, so repeated calls give
		/// the per-dimension maximum of all sizes passed.
		/// </summary>
		internal static void ExpandSize(Size source, ref Size target)
		{
			if (source.Width > target.Width)
			{
				target.Width = source.Width;
			}
			if (source.Height > target.Height)
			{
				target.Height = source.Height;
			}
		}
		/// <summary>
		/// Builds a fresh PaintInfo carrying the graphics and the adornment's host, then delegates;
		/// a null adornment gives a null host and just a solid fill.
		/// </summary>
		internal static void PaintAdornment(IGraphicsEx gx, ref Rectangle bounds, IAdornment adornment, Color color)
		{
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.gx = gx;
			paintInfo.adornmentInfo.host = (adornment == null) ? null : adornment.Host;
			PaintAdornmentInfo(ref paintInfo, ref bounds, adornment, color);
		}
		internal static void PaintAdornmentInfo(ref PaintInfo paintInfo, ref Rectangle bounds, IAdornment adornment, Color color)
		{
			// The adornment gets the first chance to draw the interior; only when the returned
			// flags include Paint is the solid fill below skipped.
			if (adornment != null && (adornment.Draw(AdornmentItem.Interior, paintInfo.gx, ref bounds, ref paintInfo.adornmentInfo, ref paintInfo) & AdornmentFlags.Paint) != 0)
			{
				return;
			}
			SolidBrush brush = new SolidBrush(color);
			paintInfo.gx.FillRectangle(brush, bounds);
			brush.Dispose();
		}
		/// <summary>
		/// Maps a border effect to one of the bevel colours derived from color; None and any
		/// unlisted effect give Transparent, and Raised and Dark both give the dark shadow.
		/// </summary>
		internal static Color GetBorderColor(BorderEffect effect, Color color)
		{
			Color shadow;
			Color darkShadow;
			Color highlight;
			Color brightHighlight;
			GetBevelColors(color, out shadow, out darkShadow, out highlight, out brightHighlight);
			switch (effect)
			{
				case BorderEffect.None:
					return Color.Transparent;
				case BorderEffect.Raised:
					return darkShadow;
				case BorderEffect.Light:
					return highlight;
				case BorderEffect.Opposite:
					// Light base colours (brightness at least 0.5) get the dark shadow and dark
					// ones the bright highlight, so the border contrasts with the fill.
					if (GetColorBrightness(color) >= 0.5)
					{
						return darkShadow;
					}
					else
					{
						return brightHighlight;
					}

				case BorderEffect.Dark:
					return darkShadow;
				default:
					return Color.Transparent;
			} 
		}
		/// <summary>
		/// Places image in bounds according to layout. Stretch scales the image to the bounds;
		/// Center and TopLeft draw it at its natural size; TopRight covers the bounds with repeated
		/// tiles; Tile draws a faded, aspect-preserving copy. Any other value draws nothing.
		/// </summary>
		internal static void DrawImageLayout(IGraphicsEx gx, ref Rectangle bounds, Image image, ImageLayout layout, Color backColor, float opacity)
		{
			switch (layout)
			{
				case ImageLayout.Stretch:
					gx.DrawImage(image, (RectangleF) bounds);
					break;
				case ImageLayout.Center:
					Size imageSize = image.Size;
					gx.DrawImage(image, bounds.X + (bounds.Width - imageSize.Width) / 2, bounds.Y + (bounds.Height - imageSize.Height) / 2);
					// The centred position is computed inside the bounds.
					break;
				// Tiles start at the top-left corner, and the last row and column may run past the
				// right and bottom edges. Each step advances by the image size, so the image needs
				// a positive width and height for the loops to finish.
				case ImageLayout.TopRight:
					Size tileSize = image.Size;
					int y = bounds.Top;
					int x;
					while (y < bounds.Bottom)
					{
						x = bounds.Left;
						while (x < bounds.Right)
						{
							gx.DrawImage(image, x, y);
							x += tileSize.Width;
						}
						y += tileSize.Height;
					}
					break;
				case ImageLayout.TopLeft:
					gx.DrawImage(image, bounds.Left, bounds.Top);
					break;
				case ImageLayout.Tile:
					DrawImageWithOpacity(gx, image, bounds, backColor, opacity);
					break;
			}
		}
		internal static object GetResourceObject(System.Resources.ResourceSet resources, string name, bool decode)
		{
			// The second argument makes the resource lookup ignore case.
			return resources.GetObject(name, true);
		}
		/// <summary>
		/// Adds 1 to each channel before taking 7/8 and 6/8, so white (255) gives 224 and 192, and
		/// black stays 0. Results never exceed 224, so no clamping is needed, and alpha is kept.
		/// </summary>
		internal static void GetShadowColors(Color color, out Color shadow, out Color darkShadow)
		{
			int red = color.R + 1;
			int green = color.G + 1;
			int blue = color.B + 1;
			shadow = ColorFromArgb(color.A, (red * 7) / 8, (green * 7) / 8, (blue * 7) / 8);
			darkShadow = ColorFromArgb(color.A, (red * 6) / 8, (green * 6) / 8, (blue * 6) / 8);
		}
		/// <summary>
		/// Scales each channel by 9/8 and 10/8 and clamps at 255. For example 200 gives 225 and
		/// 250, while 240 gives 255 for both. Black cannot be lightened this way.
		/// </summary>
		internal static void GetHighlightColors(Color color, out Color highlight, out Color brightHighlight)
		{
			int red = color.R;
			int green = color.G;
			int blue = color.B;
			highlight = ColorFromArgb(color.A, Math.Min(255, (9 * red) / 8), Math.Min(255, (9 * green) / 8), Math.Min(255, (9 * blue) / 8));
			brightHighlight = ColorFromArgb(color.A, Math.Min(255, (10 * red) / 8), Math.Min(255, (10 * green) / 8), Math.Min(255, (10 * blue) / 8));
		}
		internal static void GetBevelColors(Color color, out Color shadow, out Color darkShadow, out Color highlight, out Color brightHighlight)
		{
			GetShadowColors(color, out shadow, out darkShadow);
			GetHighlightColors(color, out highlight, out brightHighlight);
		}
		/// <summary>
		/// Repeatedly darkens a light colour (via darkShadow, about 6/8) or lightens a dark one
		/// (via brightHighlight, 10/8) for up to five steps. It stops as soon as brightness differs
		/// from the original by more than threshold. If the threshold is never passed, the fifth
		/// step's colour is returned; pure black never changes.
		/// </summary>
		internal static Color AdjustBrightness(Color color, float threshold)
		{
			float original = GetColorBrightness(color);
			Color shadow;
			Color darkShadow;
			Color highlight;
			Color brightHighlight;
			for (int step = 0; step < 5; ++step)
			{
				GetBevelColors(color, out shadow, out darkShadow, out highlight, out brightHighlight);
				if (original < 0.5)
				{
					color = brightHighlight;
				}
				else
				{
					color = darkShadow;
				}
				float current = GetColorBrightness(color);
				if (Math.Abs(current - original) > threshold)
				{
					break;
				}
			}
			return color;
		}
		/// <summary>
		/// Only a flags value equal to one of the four single cases moves or resizes bounds; any
		/// other value leaves it unchanged.
		/// </summary>
		internal static void ApplyRepaintOffset(ref Rectangle bounds, RepaintFlags flags, int offset)
		{
			switch (flags)
			{
				case RepaintFlags.repaint_x_pos:
					bounds.X += offset;
					break;
				case RepaintFlags.repaint_y_pos:
					bounds.Y += offset;
					break;
				case RepaintFlags.repaint_x_size:
					bounds.Width += offset;
					break;
				case RepaintFlags.repaint_y_size:
					bounds.Height += offset;
					break;
			} 
		}
		/// <summary>
		/// Compares the first four entries, and replaces a target entry with its source entry when
		/// the source is narrower or shorter. Both arrays need at least four elements.
		/// </summary>
		internal static void CopyLargerRectangles(Rectangle[] target, Rectangle[] source)
		{
			for (int index = 0; index < 4; ++index)
			{
				if (source[index].Width < target[index].Width || source[index].Height < target[index].Height)
				{
					target[index] = source[index];
				}
			}
		}
		/// <summary>
		/// Returns six rectangles: 0 left, 1 top, 2 right and 3 bottom strips between the outer and
		/// inner edges, 4 the outer area and 5 the inner area. Each strip leaves a one-pixel gap
		/// next to the inner edge. For example, outer edges 0..100 and inner edges 10..90 give a
		/// left strip 9 wide and a right strip starting at 91 that is 8 wide. The bottom strip is 8
		/// minus bottomOffset high.
		/// </summary>
		internal static Rectangle[] GetBorderRectangles(ref RECT outer, ref RECT inner, int bottomOffset)
		{
			Rectangle[] rectangles = new Rectangle[6];
			rectangles[4] = new Rectangle(outer.left, outer.top, outer.Width, outer.Height);
			rectangles[5] = new Rectangle(inner.left, inner.top, inner.Width, inner.Height);
			rectangles[0] = new Rectangle(outer.left, inner.top, inner.left - outer.left - 1, inner.Height);
			rectangles[1] = new Rectangle(inner.left, outer.top, inner.Width, inner.top - outer.top - 1);
			rectangles[2] = new Rectangle(inner.right + 1, inner.top, outer.right - inner.right - 2, inner.Height);
			rectangles[3] = new Rectangle(inner.left, inner.bottom + 1, inner.Width, outer.bottom - inner.bottom - 2 - bottomOffset);
			return rectangles;
		}
		internal static Rectangle[] GetBorderRectanglesFromBounds(ref Rectangle outerBounds, ref Rectangle innerBounds, int bottomOffset)
		{
			RECT outer = new RECT();
			outer.left = outerBounds.X;
			outer.top = outerBounds.Y;
			// Right and bottom are exclusive edges, X plus Width, in the same way as
			// Rectangle.Right.
			outer.right = outer.left + outerBounds.Width;
			outer.bottom = outer.top + outerBounds.Height;
			RECT inner = new RECT();
			inner.left = innerBounds.X;
			inner.top = innerBounds.Y;
			inner.right = inner.left + innerBounds.Width;
			inner.bottom = inner.top + innerBounds.Height;
			return GetBorderRectangles(ref outer, ref inner, bottomOffset);
		}
		/// <summary>
		/// Changes bounds in place. With makeSquare, it centres a square on the shorter side; then
		/// it trims both sides down to multiples of 4 before deriving radii and centre. For example
		/// (10,20,110,50) becomes X 40 and 50x50, then 48x48, giving radii 24 and centre (64,44).
		/// </summary>
		internal static void GetSquareCenter(ref Rectangle bounds, out int centerX, out int centerY, out int radiusX, out int radiusY, bool makeSquare)
		{
			int offset;
			if (makeSquare)
			{
				if (bounds.Width >= bounds.Height)
				{
					offset = (bounds.Width - bounds.Height) / 2;
					bounds.Width = bounds.Height;
					bounds.X += offset;
				}
				else
				{
					offset = (bounds.Height - bounds.Width) / 2;
					bounds.Height = bounds.Width;
					bounds.Y += offset;
				}
			}
			bounds.Width -= bounds.Width % 4;
			bounds.Height -= bounds.Height % 4;
			radiusX = bounds.Width / 2;
			radiusY = bounds.Height / 2;
			centerX = (bounds.Right + bounds.Left) / 2;
			centerY = (bounds.Top + bounds.Bottom) / 2;
		}
		/// <summary>
		/// Max is applied after min, so when min exceeds max the result is min.
		/// </summary>
		internal static double ClampValue(double value, double min, double max)
		{
			value = Math.Min(value, max);
			value = Math.Max(value, min);
			return value;
		}
		internal static void SwapSizeDimensions(ref Size size)
		{
			int temp = size.Width;
			size.Width = size.Height;
			size.Height = temp;
		}
		/// <summary>
		/// Swaps width and height while keeping the centre fixed. For example, 100x40 at (0,0)
		/// becomes 40x100 at (30,-30), and both have the centre (50,20).
		/// </summary>
		internal static void MakeSquare(ref Rectangle bounds)
		{
			bounds.X += (bounds.Width - bounds.Height) / 2;
			bounds.Y += (bounds.Height - bounds.Width) / 2;
			int temp = bounds.Width;
			bounds.Width = bounds.Height;
			bounds.Height = temp;
		}
		/// <summary>
		/// Positions a rectangle of the given size inside bounds. rightToLeft swaps the horizontal
		/// Near and Far, and flipVertical swaps the vertical ones. Center uses the midpoint minus
		/// half the size; for example bounds 0..100 and width 30 give X 35. An alignment value
		/// outside the three cases leaves that coordinate 0.
		/// </summary>
		internal static Rectangle AlignRectangle(ref Rectangle bounds, ref Size size, StringAlignment horizontal, StringAlignment vertical, bool flipVertical, bool rightToLeft)
		{
			Rectangle result = new Rectangle();
			result.Width = size.Width;
			result.Height = size.Height;
			StringAlignment horizontalAlignment = horizontal;
			switch (horizontalAlignment)
			{
				case StringAlignment.Near:
					if (rightToLeft)
					{
						result.X = bounds.Right - size.Width + 1;
					}
					else
					{
						result.X = bounds.X;
					}
					break;
				case StringAlignment.Center:
					result.X = (bounds.Left + bounds.Right) / 2 - size.Width / 2;
					break;
				case StringAlignment.Far:
					if (rightToLeft)
					{
						result.X = bounds.X;
					}
					else
					{
						result.X = bounds.Right - size.Width + 1;
					}
					break;
			} 
			StringAlignment verticalAlignment = vertical;
			switch (verticalAlignment)
			{
				case StringAlignment.Near:
					if (flipVertical)
					{
						result.Y = bounds.Bottom - size.Height + 1;
					}
					else
					{
						result.Y = bounds.Y;
					}
					break;
				case StringAlignment.Center:
					result.Y = (bounds.Top + bounds.Bottom) / 2 - size.Height / 2;
					break;
				case StringAlignment.Far:
					if (flipVertical)
					{
						result.Y = bounds.Y;
					}
					else
					{
						result.Y = bounds.Bottom - size.Height + 1;
					}
					break;
			} 
			return result;
		}
		/// <summary>
		/// Draws a preview of the named palette: the legend colour fills bounds, and a panel in the
		/// second legend colour is inset 8 by 3 logical units. Six series swatches are laid out
		/// across a further inset, and the black border is drawn last over everything.
		/// </summary>
		internal static void DrawPaletteSwatches(Graphics graphics, Rectangle bounds, string paletteName, bool drawBorder)
		{
			Palette palette = new Palette(paletteName);
			FillAndOutlineRect(graphics, palette.GetElementColor(ElementColor.Legend), bounds);
			Rectangle swatch = bounds;
			swatch.Inflate(-ScaleInfoBase.LogicalToScreen(8), -ScaleInfoBase.LogicalToScreen(3));
			FillAndOutlineRect(graphics, palette.GetElementColor(ElementColor.Legend2D), swatch);
			if (drawBorder)
			{
				swatch.Inflate(-ScaleInfoBase.LogicalToScreen(2), -ScaleInfoBase.LogicalToScreen(2));
			}
			else
			{
				swatch.Inflate(-ScaleInfoBase.LogicalToScreen(4), -ScaleInfoBase.LogicalToScreen(3));
			}
			// Splits the inner width into six equal slots, each followed by a 4-unit gap; the loop
			// below steps by slot width plus gap.
			swatch.Width = swatch.Width / 6 - ScaleInfoBase.LogicalToScreen(4) + 1;
			for (int index = 0; index < 6; ++index)
			{
				FillAndOutlineRect(graphics, palette.GetSeriesColor(index), swatch);
				swatch.X += swatch.Width + ScaleInfoBase.LogicalToScreen(4);
			}
			if (drawBorder)
			{
				graphics.DrawRectangle(Pens.Black, bounds);
			}
		}
		/// <summary>
		/// A value equal to Color.Transparent draws nothing; otherwise the fill is outlined in the
		/// 6/8 dark shadow of the same colour.
		/// </summary>
		internal static void FillAndOutlineRect(Graphics graphics, Color color, Rectangle bounds)
		{
			if (color == Color.Transparent)
			{
				return;
			}
			Brush brush;
			Pen pen;
			Color shadow;
			Color darkShadow;
			GetShadowColors(color, out shadow, out darkShadow);
			brush = new SolidBrush(color);
			pen = new Pen(darkShadow);
			graphics.FillRectangle(brush, bounds);
			graphics.DrawRectangle(pen, bounds);
			brush.Dispose();
			pen.Dispose();
		}
		internal static IGraphicsEx CreateGraphicsEx(object owner)
		{
			return new GraphicsEx(Graphics.FromHwnd(IntPtr.Zero));
		}
		internal static Font PassThroughFont(Font font, ref bool owned)
		{
			return font;
		}
		internal static void DisposeFont(ref Font font, bool owned)
		{
			if (font != null)
			{
				font.Dispose();
				font = null;
			}
		}
		/// <summary>
		/// Lets callers release a value of unknown type; null and anything not implementing
		/// IDisposable are ignored.
		/// </summary>
		internal static void DisposeIfPossible(object value)
		{
			IDisposable disposable = value as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		/// <summary>
		/// These characters are percent-encoded by EncodeInfoString under EncodeChar. The
		/// apostrophe is not among them and is handled under EncodeTag instead.
		/// </summary>
		internal static bool IsSpecialChar(char value)
		{
			switch (value)
			{
				case '&':
				case '!':
				case '|':
				case '=':
				case '%':
				case '/':
				case '$':
				case '^':
				case '+':
				case '<':
				case '>':
				case '(':
				case ')':
				case ',':
				case ';':
				case '?':
				case '{':
				case '}':
				case '[':
				case ']':
				case '#':
				case '\\':
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// Escapes text according to flags: special characters become '%' and two hex digits,
		/// '&lt;' and '&gt;' become entities, an apostrophe gets a backslash, a space becomes '+',
		/// and CR or CRLF becomes "&lt;br&gt;". Checks run in that order, so with EncodeChar set,
		/// '&lt;' is percent-encoded and never reaches the entity step.
		/// </summary>
		internal static string EncodeInfoString(System.Globalization.CultureInfo culture, string text, GetInfoStringFlag flags)
		{
			StringBuilder builder;
			int index;
			int length;
			char current = '\0';
			bool encodeWhite = (flags & GetInfoStringFlag.EncodeWhite) != 0;
			bool encodeChar = (flags & GetInfoStringFlag.EncodeChar) != 0;
			bool encodeTag = (flags & GetInfoStringFlag.EncodeTag) != 0;
			bool encodeNewLine = (flags & GetInfoStringFlag.EncodeNewLine) != 0;
			// EncodeNewLine alone does not trigger encoding; at least one of the other three flags
			// must be set.
			if ((flags & (GetInfoStringFlag.EncodeWhite | GetInfoStringFlag.EncodeChar | GetInfoStringFlag.EncodeTag)) == 0)
			{
				return text;
			}
			length = text.Length;
			// A first pass looks for any character that needs escaping, so text that needs none is
			// returned as is without building a new string.
			for (index = 0; index < length; ++index)
			{
				current = text[index];
				if (encodeChar && IsSpecialChar(current))
				{
					break;
				}
				if (encodeTag && (current == '>' || current == '<' || current == '\''))
				{
					break;
				}
				if (encodeWhite && current == ' ')
				{
					break;
				}
				if (encodeNewLine && current == '\r')
				{
					break;
				}
			}
			if (index == length)
			{
				return text;
			}
			builder = new StringBuilder(length);
			for (index = 0; index < length; ++index)
			{
				current = text[index];
				if (encodeChar && IsSpecialChar(current))
				{
					builder.AppendFormat(culture, "%{0:x2}", new object[]
					{
						(int) current
					});
					continue;
				}
				if (encodeTag)
				{
					if (current == '<' || current == '>')
					{
						// Produces "&lt;" or "&gt;".
						builder.AppendFormat(culture, "&{0}t;", new object[]
						{
							(current == '<') ? "l" : "g"
						});
						continue;
					}
					if (current == '\'')
					{
						builder.Append("\\'");
						continue;
					}
				}
				if (encodeWhite && current == ' ')
				{
					builder.Append("+");
					continue;
				}
				if (encodeNewLine && current == '\r')
				{
					builder.Append("<br>");
					// A LF directly after CR is swallowed so CRLF yields a single "<br>"; a lone
					// LF is copied unchanged.
					if (index + 1 < length && text[index + 1] == '\n')
					{
						++index;
					}
					continue;
				}
				builder.Append(current);
			}
			return builder.ToString();
		}
		/// <summary>
		/// True only for Left and Right.
		/// </summary>
		internal static bool IsRightOrBottomDock(DockArea dock)
		{
			return dock == DockArea.Left || dock == DockArea.Right;
		}
		/// <summary>
		/// True only for Bottom and Top.
		/// </summary>
		internal static bool IsLeftOrTopDock(DockArea dock)
		{
			return dock == DockArea.Bottom || dock == DockArea.Top;
		}
		/// <summary>
		/// Rebuilds target from the "Data" byte array written by SerializeObject. The FileContents
		/// and FileVersion set here must match the writer's values for the bytes to read back.
		/// target must implement IPersistable, or the cast throws.
		/// </summary>
		internal static void DeserializeObject(object target, SerializationInfo info)
		{
			byte[] data = (byte[]) info.GetValue("Data", typeof(byte[]));
			MemoryStream stream = new MemoryStream(data, false);
			BinaryPersistReader reader = new BinaryPersistReader(stream);
			reader.FileContents = -1;
			reader.FileVersion = 9;
			((IPersistable) target).Serialize(false, reader);
			reader.Dispose();
		}
		internal static void SerializeObject(object source, SerializationInfo info)
		{
			MemoryStream stream = new MemoryStream();
			BinaryPersistWriter writer = new BinaryPersistWriter(stream);
			writer.FileContents = -1;
			writer.FileVersion = 9;
			((IPersistable) source).Serialize(true, writer);
			// Copies the stream's bytes into the "Data" entry before the writer is disposed.
			byte[] data = stream.ToArray();
			info.AddValue("Data", data);
			writer.Dispose();
		}
		internal static bool IsNullOrEmptyString(string value)
		{
			return String.IsNullOrEmpty(value);
		}
		internal static bool TryParseDate(string value, string format, CultureInfo culture, out DateTime result)
		{
			return DateTime.TryParseExact(value, format, culture, DateTimeStyles.None, out result);
		}
		internal static bool TryParseBool(string value, out bool result)
		{
			return Boolean.TryParse(value, out result);
		}
		internal static bool IsRightToLeft(CultureInfo culture)
		{
			return culture.TextInfo.IsRightToLeft;
		}
		internal static byte[] ReadFileBytes(string path)
		{
			return File.ReadAllBytes(path);
		}
		internal static double ToOADateValue(DateTime value)
		{
			return value.ToOADate();
		}
		internal static DateTime FromOADateValue(double value)
		{
			return DateTime.FromOADate(value);
		}
		internal static Color ColorFromName(string name)
		{
			return Color.FromName(name);
		}
		internal static Color ColorFromArgb(int alpha, int red, int green, int blue)
		{
			return Color.FromArgb(alpha, red, green, blue);
		}
		internal static Color ColorWithAlpha(int alpha, Color color)
		{
			return Color.FromArgb(alpha, color);
		}
		internal static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}
		internal static Pen CreatePenFromBrush(Brush brush)
		{
			return new Pen(brush);
		}
		internal static Pen ClonePen(Pen pen)
		{
			return (Pen) pen.Clone();
		}
		internal static bool IsSolidPen(Pen pen)
		{
			return pen.DashStyle == DashStyle.Solid;
		}
		internal static bool IsLegacyMode()
		{
			return false;
		}
		/// <summary>
		/// Prefers the file version from the assembly's file. It falls back to the assembly name's
		/// version when reading the file is denied with SecurityException or the assembly has no
		/// Location, as with one loaded from bytes.
		/// </summary>
		internal static Version GetAssemblyVersion()
		{
			Assembly assembly = typeof(DrawingHelper).Assembly;
			Version version;
			try
			{
				version = GetFileVersion(assembly);
			}
			catch (SecurityException)
			{
				version = null;
			}
			if (version == null)
			{
				version = assembly.GetName().Version;
			}
			return version;
		}
		private static Version GetFileVersion(Assembly assembly)
		{
			if (!String.IsNullOrEmpty(assembly.Location))
			{
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
				return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			}
			return null;
		}
		/// <summary>
		/// Builds a new pen of the same width in the effect's border colour. The dash style is
		/// copied only when it is not solid, since a new pen already draws solid.
		/// </summary>
		internal static Pen CreateBorderPen(Pen pen, Color color, BorderEffect effect)
		{
			Color borderColor = GetBorderColor(effect, color);
			Pen borderPen = new Pen(borderColor, pen.Width);
			if (pen.DashStyle != DashStyle.Solid)
			{
				borderPen.DashStyle = pen.DashStyle;
			}
			return borderPen;
		}
		internal static float GetColorBrightness(Color color)
		{
			return color.GetBrightness();
		}
		/// <summary>
		/// Draws image faded and scaled to fit inside bounds with a 10% margin on the limiting
		/// axis, keeping its aspect ratio and centring it on the other axis. The colour matrix is
		/// the identity except for Matrix33, which scales alpha.
		/// </summary>
		internal static void DrawImageWithOpacity(IGraphicsEx gx, Image image, Rectangle bounds, Color backColor, float opacity)
		{
			int imageWidth;
			int imageHeight;
			int boundsWidth;
			int boundsHeight;
			Rectangle target;
			ImageAttributes attributes = new ImageAttributes();
			ColorMatrix matrix = new ColorMatrix();
			// An opacity of 0 picks an automatic alpha instead: 0.1 over a light background colour
			// and 0.075 over a dark one.
			if (opacity != 0)
			{
				matrix.Matrix33 = opacity;
			}
			else if (GetColorBrightness(backColor) >= 0.5)
			{
				matrix.Matrix33 = 0.1f;
			}
			else
			{
				matrix.Matrix33 = 0.075f;
			}
			attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			imageWidth = image.Width;
			imageHeight = image.Height;
			boundsWidth = bounds.Width;
			boundsHeight = bounds.Height;
			target = new Rectangle(0, 0, 0, 0);
			// Compares aspect ratios by cross-multiplying to avoid division. For example, bounds
			// 200x100 with a 50x50 image is height-limited: Y is offset 10, height 80, width 80,
			// and X is offset 60.
			if (boundsWidth * imageHeight > boundsHeight * imageWidth)
			{
				target.Y = bounds.Y + boundsHeight / 10;
				target.Height = boundsHeight - boundsHeight / 5;
				target.Width = target.Height * imageWidth / imageHeight;
				target.X = bounds.X + (boundsWidth - target.Width) / 2;
			}
			else
			{
				target.X = bounds.X + boundsWidth / 10;
				target.Width = boundsWidth - boundsWidth / 5;
				target.Height = target.Width * imageHeight / imageWidth;
				target.Y = bounds.Y + (boundsHeight - target.Height) / 2;
			}
			gx.Graphics.DrawImage(image, target, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, attributes);
			attributes.Dispose();
		}
		internal static double LogBase(double value, double newBase)
		{
			return Math.Log(value, newBase);
		}
		internal static int PassThroughInt(int value)
		{
			return value;
		}
		/// <summary>
		/// The DrawImageLayout cases map TopRight to repeated tiling and Tile to the faded, scaled
		/// drawing in DrawImageWithOpacity.
		/// </summary>
		internal enum ImageLayout
		{
			Stretch = 0,
			TopLeft = 1,
			TopRight = 2,
			Center = 3,
			Tile = 4
		}
	}
}
