// Stand-in for the DevExpress 19.1 printing engine (DevExpress.XtraPrinting): no registry serves DevExpress and
// Mono has none, and a report renderer is not rebuilt. The reports stand-in lays a report out into these plain
// pages (texts, images and lines at their places); PageWriter draws them with System.Drawing for the image export
// and writes them as a small hand-made PDF (standard fonts, text lines, JPEG images, cell borders).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.XtraPrinting.Native
{
    /// <summary>One laid-out page; sizes and places are in report units (Dpi per inch).</summary>
    internal class PrintedPage
    {
        public float Width;
        public float Height;
        public float Dpi;
        public readonly List<PrintedItem> Items = new List<PrintedItem>();
    }

    internal abstract class PrintedItem
    {
        public RectangleF Bounds;
        public Color BackColor = Color.Empty;
        public Color BorderColor = Color.Black;
        public BorderSide Borders;
        public float BorderWidth = 1f;
    }

    internal class TextItem : PrintedItem
    {
        public string Text;
        public Font Font;
        public Color ForeColor = Color.Black;
        public TextAlignment Alignment = TextAlignment.TopLeft;
        public PaddingInfo Padding;
        public bool WordWrap = true;
    }

    internal class ImageItem : PrintedItem
    {
        public Image Image;
        public ImageSizeMode Sizing;
    }

    internal class LineItem : PrintedItem
    {
        public Color Color = Color.Black;
        public float Width = 1f;
        /// <summary>From the top left to the bottom right corner, instead of across the middle.</summary>
        public bool BackSlant;
    }

    /// <summary>Draws laid-out pages with System.Drawing and writes them as an image or a PDF.</summary>
    internal static class PageWriter
    {
        #region Text layout

        /// <summary>The lines a text takes in a width (report units): explicit breaks, then word wrapping.</summary>
        internal static List<string> WrapLines(Graphics g, string text, Font font, float width, bool wordWrap)
        {
            var lines = new List<string>();
            foreach (string paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                if (!wordWrap || width <= 0 || Measure(g, paragraph, font) <= width)
                {
                    lines.Add(paragraph);
                    continue;
                }
                string current = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && Measure(g, candidate, font) > width)
                    {
                        lines.Add(current);
                        current = word;
                    }
                    else
                    {
                        current = candidate;
                    }
                }
                lines.Add(current);
            }
            return lines;
        }

        internal static float Measure(Graphics g, string text, Font font)
        {
            return string.IsNullOrEmpty(text) ? 0 : g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width;
        }

        /// <summary>The text area of an item: its bounds less the padding.</summary>
        static RectangleF Inner(TextItem item, float dpi)
        {
            PaddingInfo p = item.Padding;
            float l = p.Scale(p.Left, dpi), r = p.Scale(p.Right, dpi), t = p.Scale(p.Top, dpi), b = p.Scale(p.Bottom, dpi);
            return new RectangleF(item.Bounds.X + l, item.Bounds.Y + t, Math.Max(0, item.Bounds.Width - l - r), Math.Max(0, item.Bounds.Height - t - b));
        }

        /// <summary>The height a text item needs for its text at its width, padding included, in report units.</summary>
        internal static float TextHeight(TextItem item, float dpi)
        {
            return TextMeasurer.With(dpi, g =>
            {
                Font font = TextMeasurer.ForDpi(item.Font, dpi);
                RectangleF inner = Inner(item, dpi);
                int lines = WrapLines(g, item.Text, font, inner.Width, item.WordWrap).Count;
                return lines * font.GetHeight(g) + item.Padding.Scale(item.Padding.Top, dpi) + item.Padding.Scale(item.Padding.Bottom, dpi) + 2;
            });
        }

        static int Column(TextAlignment a)
        {
            string s = a.ToString();
            return s.EndsWith("Center") ? 1 : s.EndsWith("Right") ? 2 : 0;
        }

        static int Row(TextAlignment a)
        {
            string s = a.ToString();
            return s.StartsWith("Middle") ? 1 : s.StartsWith("Bottom") ? 2 : 0;
        }

        /// <summary>Places each line of a text item: its text and top-left corner, in report units.</summary>
        static List<KeyValuePair<string, PointF>> PlaceLines(Graphics g, TextItem item, float dpi, out float lineHeight)
        {
            RectangleF inner = Inner(item, dpi);
            Font font = TextMeasurer.ForDpi(item.Font, dpi);
            lineHeight = font.GetHeight(g);
            List<string> lines = WrapLines(g, item.Text, font, inner.Width, item.WordWrap);
            float total = lines.Count * lineHeight;
            int row = Row(item.Alignment), col = Column(item.Alignment);
            float y = row == 0 ? inner.Y : row == 1 ? inner.Y + (inner.Height - total) / 2 : inner.Bottom - total;
            var placed = new List<KeyValuePair<string, PointF>>();
            foreach (string line in lines)
            {
                float w = Measure(g, line, font);
                float x = col == 0 ? inner.X : col == 1 ? inner.X + (inner.Width - w) / 2 : inner.Right - w;
                placed.Add(new KeyValuePair<string, PointF>(line, new PointF(x, y)));
                y += lineHeight;
            }
            return placed;
        }

        static RectangleF ImageRect(ImageItem item, float dpi)
        {
            // Stretched images fill the bounds; others keep their own size from the top left corner.
            RectangleF b = item.Bounds;
            Image img = item.Image;
            if (item.Sizing == ImageSizeMode.StretchImage) return b;
            float w = img.Width * dpi / (img.HorizontalResolution > 0 ? img.HorizontalResolution : 96f);
            float h = img.Height * dpi / (img.VerticalResolution > 0 ? img.VerticalResolution : 96f);
            return new RectangleF(b.X, b.Y, w, h);
        }

        #endregion

        #region Image

        /// <summary>Draws one page on a graphics whose page unit is the pixel of the given resolution.</summary>
        internal static void Draw(Graphics g, PrintedPage page, float resolution)
        {
            float k = resolution / page.Dpi;
            g.FillRectangle(Brushes.White, 0, 0, page.Width * k, page.Height * k);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            foreach (PrintedItem item in page.Items)
            {
                RectangleF r = new RectangleF(item.Bounds.X * k, item.Bounds.Y * k, item.Bounds.Width * k, item.Bounds.Height * k);
                if (!item.BackColor.IsEmpty && item.BackColor.A > 0)
                    using (var brush = new SolidBrush(item.BackColor)) g.FillRectangle(brush, r);
                if (item is TextItem text)
                {
                    // Lines are placed in report units by a graphics of the report's resolution, then drawn scaled.
                    var placed = TextMeasurer.With(page.Dpi, mg => { float lh; return PlaceLines(mg, text, page.Dpi, out lh); });
                    var state = g.Save();
                    g.SetClip(r);
                    Font font = TextMeasurer.ForDpi(text.Font, resolution);
                    using (var brush = new SolidBrush(text.ForeColor))
                        foreach (var line in placed)
                            g.DrawString(line.Key, font, brush, new PointF(line.Value.X * k, line.Value.Y * k), StringFormat.GenericTypographic);
                    g.Restore(state);
                }
                else if (item is ImageItem image && image.Image != null)
                {
                    RectangleF ir = ImageRect(image, page.Dpi);
                    var state = g.Save();
                    g.SetClip(r);
                    g.DrawImage(image.Image, ir.X * k, ir.Y * k, ir.Width * k, ir.Height * k);
                    g.Restore(state);
                }
                else if (item is LineItem line)
                {
                    using (var pen = new Pen(line.Color, Math.Max(1f, line.Width * resolution / 96f)))
                    {
                        if (line.BackSlant) g.DrawLine(pen, r.X, r.Y, r.Right, r.Bottom);
                        else g.DrawLine(pen, r.X, r.Y + r.Height / 2, r.Right, r.Y + r.Height / 2);
                    }
                }
                if (item.Borders != BorderSide.None)
                    using (var pen = new Pen(item.BorderColor, Math.Max(1f, item.BorderWidth * resolution / 96f)))
                    {
                        if ((item.Borders & BorderSide.Left) != 0) g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
                        if ((item.Borders & BorderSide.Top) != 0) g.DrawLine(pen, r.Left, r.Top, r.Right, r.Top);
                        if ((item.Borders & BorderSide.Right) != 0) g.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
                        if ((item.Borders & BorderSide.Bottom) != 0) g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
                    }
            }
        }

        /// <summary>Writes the pages one under the other as one image, at the options' resolution and format.</summary>
        internal static void WriteImage(IList<PrintedPage> pages, Stream stream, ImageExportOptions options)
        {
            float resolution = options.Resolution > 0 ? options.Resolution : 96;
            int width = 1, height = 0;
            foreach (PrintedPage page in pages)
            {
                width = Math.Max(width, (int)Math.Ceiling(page.Width * resolution / page.Dpi));
                height += (int)Math.Ceiling(page.Height * resolution / page.Dpi);
            }
            using (var bitmap = new Bitmap(width, Math.Max(1, height)))
            {
                bitmap.SetResolution(resolution, resolution);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.PageUnit = GraphicsUnit.Pixel;
                    g.Clear(Color.White);
                    float top = 0;
                    foreach (PrintedPage page in pages)
                    {
                        var state = g.Save();
                        g.TranslateTransform(0, top);
                        Draw(g, page, resolution);
                        g.Restore(state);
                        top += (int)Math.Ceiling(page.Height * resolution / page.Dpi);
                    }
                }
                bitmap.Save(stream, options.Format ?? ImageFormat.Png);
            }
        }

        #endregion

        #region PDF

        static readonly string[] FontNames =
        {
            "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique",
            "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
            "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique"
        };

        /// <summary>The standard PDF font nearest to a System.Drawing font: its index in FontNames.</summary>
        static int FontIndex(Font font)
        {
            string family = font == null ? string.Empty : font.FontFamily.Name;
            int baseIndex = family.IndexOf("Times", StringComparison.OrdinalIgnoreCase) >= 0 || family.IndexOf("Serif", StringComparison.OrdinalIgnoreCase) >= 0 && family.IndexOf("Sans", StringComparison.OrdinalIgnoreCase) < 0 ? 4
                : family.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0 || family.IndexOf("Mono", StringComparison.OrdinalIgnoreCase) >= 0 ? 8 : 0;
            bool bold = font != null && font.Bold, italic = font != null && font.Italic;
            return baseIndex + (bold ? 1 : 0) + (italic ? 2 : 0);
        }

        static string Num(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

        static string Rgb(Color c) { return Num(c.R / 255f) + " " + Num(c.G / 255f) + " " + Num(c.B / 255f); }

        /// <summary>A PDF string of the text in WinAnsi encoding; characters it lacks become '?'.</summary>
        static string PdfString(string text)
        {
            var sb = new StringBuilder("(");
            foreach (char c in text)
            {
                int code = c < 128 || c >= 160 && c < 256 ? c : WinAnsi(c);
                if (code == '(' || code == ')' || code == '\\') sb.Append('\\').Append((char)code);
                else if (code < 32 || code > 126) sb.Append('\\').Append(Convert.ToString(code, 8).PadLeft(3, '0'));
                else sb.Append((char)code);
            }
            return sb.Append(')').ToString();
        }

        static int WinAnsi(char c)
        {
            switch (c)
            {
                case '\u20AC': return 0x80;
                case '\u2026': return 0x85;
                case '\u2018': return 0x91;
                case '\u2019': return 0x92;
                case '\u201C': return 0x93;
                case '\u201D': return 0x94;
                case '\u2022': return 0x95;
                case '\u2013': return 0x96;
                case '\u2014': return 0x97;
                case '\u2122': return 0x99;
                case '\t': return ' ';
                default: return '?';
            }
        }

        static byte[] Jpeg(Image image, long quality, out int width, out int height)
        {
            width = Math.Max(1, image.Width);
            height = Math.Max(1, image.Height);
            using (var flat = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(flat))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, 0, 0, width, height);
                }
                using (var ms = new MemoryStream())
                using (var parameters = new EncoderParameters(1))
                {
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    if (codec != null) flat.Save(ms, codec, parameters);
                    else flat.Save(ms, ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>Writes the pages as a PDF: text in the standard fonts, images as JPEG, borders and lines as strokes.</summary>
        internal static void WritePdf(IList<PrintedPage> pages, Stream stream, PdfExportOptions options)
        {
            var objects = new List<byte[]>();
            Func<string, int> add = body => { objects.Add(Encoding.ASCII.GetBytes(body)); return objects.Count; };
            Func<int> reserve = () => { objects.Add(null); return objects.Count; };

            int catalog = reserve(), pagesId = reserve();
            var fontIds = FontNames.Select(n => add("<< /Type /Font /Subtype /Type1 /BaseFont /" + n + " /Encoding /WinAnsiEncoding >>")).ToList();
            string fontResources = "/Font << " + string.Join(" ", fontIds.Select((id, i) => "/F" + i + " " + id + " 0 R")) + " >>";
            var kids = new List<int>();

            foreach (PrintedPage page in pages)
            {
                float k = 72f / page.Dpi, pageHeight = page.Height * k;
                var content = new StringBuilder();
                var images = new List<string>();
                Func<RectangleF, string> rect = r => Num(r.X * k) + " " + Num(pageHeight - r.Bottom * k) + " " + Num(r.Width * k) + " " + Num(r.Height * k) + " re";

                TextMeasurer.With(page.Dpi, g =>
                {
                    foreach (PrintedItem item in page.Items)
                    {
                        RectangleF r = item.Bounds;
                        if (!item.BackColor.IsEmpty && item.BackColor.A > 0 && item.BackColor.ToArgb() != Color.White.ToArgb())
                            content.Append(Rgb(item.BackColor)).Append(" rg ").Append(rect(r)).Append(" f\n");
                        if (item is TextItem text && !string.IsNullOrEmpty(text.Text))
                        {
                            Font font = text.Font ?? TextMeasurer.DefaultFont;
                            float lineHeight;
                            content.Append("q ").Append(rect(r)).Append(" W n BT ").Append(Rgb(text.ForeColor)).Append(" rg /F")
                                .Append(FontIndex(font)).Append(' ').Append(Num(font.SizeInPoints)).Append(" Tf\n");
                            foreach (var line in PlaceLines(g, text, page.Dpi, out lineHeight))
                            {
                                float baseline = line.Value.Y + lineHeight * 0.8f;
                                content.Append("1 0 0 1 ").Append(Num(line.Value.X * k)).Append(' ').Append(Num(pageHeight - baseline * k))
                                    .Append(" Tm ").Append(PdfString(line.Key)).Append(" Tj\n");
                            }
                            content.Append("ET Q\n");
                        }
                        else if (item is ImageItem image && image.Image != null)
                        {
                            int w, h;
                            byte[] jpeg = Jpeg(image.Image, (long)options.ImageQuality, out w, out h);
                            var head = Encoding.ASCII.GetBytes("<< /Type /XObject /Subtype /Image /Width " + w + " /Height " + h +
                                " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n");
                            var tail = Encoding.ASCII.GetBytes("\nendstream");
                            objects.Add(head.Concat(jpeg).Concat(tail).ToArray());
                            string name = "Im" + images.Count;
                            images.Add("/" + name + " " + objects.Count + " 0 R");
                            RectangleF ir = ImageRect(image, page.Dpi);
                            content.Append("q ").Append(rect(r)).Append(" W n ").Append(Num(ir.Width * k)).Append(" 0 0 ").Append(Num(ir.Height * k))
                                .Append(' ').Append(Num(ir.X * k)).Append(' ').Append(Num(pageHeight - ir.Bottom * k)).Append(" cm /").Append(name).Append(" Do Q\n");
                        }
                        else if (item is LineItem line)
                        {
                            content.Append(Rgb(line.Color)).Append(" RG ").Append(Num(Math.Max(0.5f, line.Width * 0.75f))).Append(" w ");
                            if (line.BackSlant)
                                content.Append(Num(r.X * k)).Append(' ').Append(Num(pageHeight - r.Y * k)).Append(" m ")
                                    .Append(Num(r.Right * k)).Append(' ').Append(Num(pageHeight - r.Bottom * k)).Append(" l S\n");
                            else
                                content.Append(Num(r.X * k)).Append(' ').Append(Num(pageHeight - (r.Y + r.Height / 2) * k)).Append(" m ")
                                    .Append(Num(r.Right * k)).Append(' ').Append(Num(pageHeight - (r.Y + r.Height / 2) * k)).Append(" l S\n");
                        }
                        if (item.Borders != BorderSide.None)
                        {
                            float x0 = r.X * k, x1 = r.Right * k, y0 = pageHeight - r.Y * k, y1 = pageHeight - r.Bottom * k;
                            content.Append(Rgb(item.BorderColor)).Append(" RG ").Append(Num(Math.Max(0.5f, item.BorderWidth * 0.75f))).Append(" w ");
                            if ((item.Borders & BorderSide.Left) != 0) content.Append(Num(x0) + " " + Num(y0) + " m " + Num(x0) + " " + Num(y1) + " l ");
                            if ((item.Borders & BorderSide.Top) != 0) content.Append(Num(x0) + " " + Num(y0) + " m " + Num(x1) + " " + Num(y0) + " l ");
                            if ((item.Borders & BorderSide.Right) != 0) content.Append(Num(x1) + " " + Num(y0) + " m " + Num(x1) + " " + Num(y1) + " l ");
                            if ((item.Borders & BorderSide.Bottom) != 0) content.Append(Num(x0) + " " + Num(y1) + " m " + Num(x1) + " " + Num(y1) + " l ");
                            content.Append("S\n");
                        }
                    }
                    return 0;
                });

                byte[] data = Encoding.ASCII.GetBytes(content.ToString());
                int contentId = add("<< /Length " + data.Length + " >>\nstream\n" + content + "endstream");
                kids.Add(add("<< /Type /Page /Parent " + pagesId + " 0 R /MediaBox [0 0 " + Num(page.Width * k) + " " + Num(pageHeight) +
                    "] /Resources << " + fontResources + (images.Count > 0 ? " /XObject << " + string.Join(" ", images) + " >>" : string.Empty) +
                    " >> /Contents " + contentId + " 0 R >>"));
            }

            PdfDocumentOptions info = options.DocumentOptions;
            var entries = new List<string> { "/Producer " + PdfString("FENROBEX report stand-in") };
            if (!string.IsNullOrEmpty(info.Application)) entries.Add("/Creator " + PdfString(info.Application));
            if (!string.IsNullOrEmpty(info.Author)) entries.Add("/Author " + PdfString(info.Author));
            if (!string.IsNullOrEmpty(info.Keywords)) entries.Add("/Keywords " + PdfString(info.Keywords));
            int infoId = add("<< " + string.Join(" ", entries) + " >>");

            objects[catalog - 1] = Encoding.ASCII.GetBytes("<< /Type /Catalog /Pages " + pagesId + " 0 R >>");
            objects[pagesId - 1] = Encoding.ASCII.GetBytes("<< /Type /Pages /Kids [" + string.Join(" ", kids.Select(id => id + " 0 R")) + "] /Count " + kids.Count + " >>");

            var offsets = new List<long>();
            var output = new MemoryStream();
            Action<string> write = s => { var b = Encoding.ASCII.GetBytes(s); output.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            output.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Position);
                write((i + 1) + " 0 obj\n");
                output.Write(objects[i], 0, objects[i].Length);
                write("\nendobj\n");
            }
            long xref = output.Position;
            write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets) write(offset.ToString("D10") + " 00000 n \n");
            write("trailer\n<< /Size " + (objects.Count + 1) + " /Root " + catalog + " 0 R /Info " + infoId + " 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            output.Position = 0;
            output.CopyTo(stream);
        }

        #endregion
    }
}
