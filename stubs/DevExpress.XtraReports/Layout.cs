// Stand-in for the DevExpress 19.1 report document engine (DevExpress.XtraReports): no registry serves DevExpress
// and Mono has none, and a report renderer is not rebuilt. This plain layout puts a report's bands on pages in
// order (margins, page header and footer on every page; report header, group headers, the detail band once or once
// per data row, group footers), stacks each band's controls by their places, grows labels, tables and
// subreports to their content and pushes what lies below them down, starts a new page where the content runs out or a
// page break stands, and raises the controls' BeforePrint and PrintOnPage events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.UI
{
    internal class ReportLayout
    {
        /// <summary>A laid-out item of a band, its top relative to the band, or a page break.</summary>
        class Entry
        {
            public PrintedItem Item;
            public float Y;
            public float Height;
            public bool Break;
            public Action<int> OnPage;
        }

        readonly XtraReport report;
        readonly float dpi;
        readonly List<PrintedPage> pages = new List<PrintedPage>();
        readonly List<Action<int>> afterPaging = new List<Action<int>>();
        PrintedPage page;
        float cursor, contentTop, contentBottom;

        ReportLayout(XtraReport report)
        {
            this.report = report;
            dpi = report.Dpi;
        }

        /// <summary>Lays a report out into pages.</summary>
        internal static List<PrintedPage> Build(XtraReport report)
        {
            var layout = new ReportLayout(report);
            layout.Run();
            return layout.pages;
        }

        void Run()
        {
            NewPage();
            bool first = true;
            foreach (var step in BodySteps(report))
            {
                Band band = step.Key;
                if (!band.Visible) continue;
                if (step.Value != null) ApplyBindings(band, step.Value);
                band.OnBeforePrint();
                if (!band.Visible) continue;
                var entries = new List<Entry>();
                float height = Math.Max(band.HeightF, LayoutChildren(band, report.Margins.Left, 0, entries));
                if (band.PageBreak == PageBreak.BeforeBandExceptFirstEntry && !first) NewPage();
                Flow(entries, height);
                first = false;
            }
            int count = pages.Count;
            foreach (Action<int> action in afterPaging) action(count);
        }

        /// <summary>The body bands in print order, each with the data row it prints (null without a data source).</summary>
        static IEnumerable<KeyValuePair<Band, object>> BodySteps(XtraReport report)
        {
            var bands = report.Bands;
            foreach (Band b in bands.OfType<ReportHeaderBand>()) yield return new KeyValuePair<Band, object>(b, null);
            foreach (Band b in bands.OfType<GroupHeaderBand>()) yield return new KeyValuePair<Band, object>(b, null);
            foreach (Band b in bands.OfType<DetailBand>())
            {
                List<object> rows = Rows(report.DataSource);
                if (rows == null) yield return new KeyValuePair<Band, object>(b, null);
                else foreach (object row in rows) yield return new KeyValuePair<Band, object>(b, row);
            }
            foreach (Band b in bands.OfType<GroupFooterBand>()) yield return new KeyValuePair<Band, object>(b, null);
        }

        static List<object> Rows(object dataSource)
        {
            if (dataSource == null) return null;
            if (dataSource is DataTable table) return table.Rows.Cast<object>().ToList();
            if (dataSource is DataSet set) return set.Tables.Count > 0 ? set.Tables[0].Rows.Cast<object>().ToList() : new List<object>();
            if (dataSource is IListSource source) return source.GetList().Cast<object>().ToList();
            if (dataSource is IEnumerable items && !(dataSource is string)) return items.Cast<object>().ToList();
            return new List<object> { dataSource };
        }

        /// <summary>Sets the bound properties of a control and its children from a data row.</summary>
        static void ApplyBindings(XRControl control, object row)
        {
            foreach (XRBinding binding in control.DataBindings)
            {
                string member = binding.DataMember ?? string.Empty;
                if (member.Contains('.')) member = member.Substring(member.LastIndexOf('.') + 1);
                object value;
                if (row is DataRow dataRow) value = dataRow.Table.Columns.Contains(member) ? dataRow[member] : null;
                else
                {
                    PropertyDescriptor property = TypeDescriptor.GetProperties(row)[member];
                    value = property == null ? null : property.GetValue(row);
                }
                if (value is DBNull) value = null;
                var target = control.GetType().GetProperty(binding.PropertyName);
                if (target == null || !target.CanWrite) continue;
                if (target.PropertyType == typeof(string))
                    target.SetValue(control, Convert.ToString(value, CultureInfo.CurrentCulture));
                else if (value == null || target.PropertyType.IsInstanceOfType(value)) target.SetValue(control, value);
                else target.SetValue(control, Convert.ChangeType(value, target.PropertyType, CultureInfo.CurrentCulture));
            }
            foreach (XRControl child in control.Controls) ApplyBindings(child, row);
        }

        #region Pages

        void NewPage()
        {
            var margins = report.Margins;
            page = new PrintedPage { Width = report.PageWidth, Height = report.PageHeight, Dpi = dpi };
            pages.Add(page);
            contentTop = margins.Top;
            contentBottom = report.PageHeight - margins.Bottom;
            PlaceStatic(report.Bands[BandKind.TopMargin], 0);
            PlaceStatic(report.Bands[BandKind.BottomMargin], contentBottom);
            Band footer = report.Bands[BandKind.PageFooter];
            if (footer != null && footer.Visible)
            {
                var entries = new List<Entry>();
                float height = Math.Max(footer.HeightF, LayoutChildren(footer, margins.Left, 0, entries));
                contentBottom -= height;
                Put(entries, contentBottom);
            }
            Band header = report.Bands[BandKind.PageHeader];
            if (header != null && header.Visible) contentTop += PlaceStatic(header, contentTop);
            cursor = contentTop;
        }

        /// <summary>Places a band that prints on every page at a fixed height of the page.</summary>
        float PlaceStatic(Band band, float top)
        {
            if (band == null || !band.Visible) return 0;
            band.OnBeforePrint();
            var entries = new List<Entry>();
            float height = Math.Max(band.HeightF, LayoutChildren(band, report.Margins.Left, 0, entries));
            Put(entries, top);
            return height;
        }

        void Put(List<Entry> entries, float top)
        {
            int index = pages.Count - 1;
            foreach (Entry e in entries.Where(e => !e.Break))
            {
                e.Item.Bounds.Y = top + e.Y;
                page.Items.Add(e.Item);
                e.OnPage?.Invoke(index);
            }
        }

        /// <summary>Puts a band's entries below the cursor, starting new pages where they run past the content area.</summary>
        void Flow(List<Entry> entries, float bandHeight)
        {
            float shift = cursor;
            float lastY = float.NaN;
            foreach (Entry e in entries.OrderBy(e => e.Y))
            {
                if (e.Break)
                {
                    NewPage();
                    shift = contentTop - e.Y;
                    lastY = float.NaN;
                    continue;
                }
                float top = e.Y + shift;
                bool sameRow = Math.Abs(e.Y - lastY) < 0.01f;
                if (!sameRow && top + e.Height > contentBottom + 0.5f && top > contentTop + 0.5f)
                {
                    NewPage();
                    shift = contentTop - e.Y;
                    top = contentTop;
                }
                e.Item.Bounds.Y = top;
                page.Items.Add(e.Item);
                e.OnPage?.Invoke(pages.Count - 1);
                lastY = e.Y;
            }
            cursor = Math.Max(cursor, bandHeight + shift);
        }

        #endregion

        #region Controls

        /// <summary>
        /// Lays out a container's children below originY; returns the bottom they reach, relative to originY. A control
        /// that grows pushes down the controls below it; a subreport pushes down every control that starts below its top,
        /// as the task reports stack subreports and page breaks one unit apart.
        /// </summary>
        float LayoutChildren(XRControl container, float originX, float originY, List<Entry> entries)
        {
            var growths = new List<Tuple<float, float, float>>();
            float bottom = 0;
            foreach (XRControl c in container.Controls.OrderBy(c => c.TopF).ToList())
            {
                if (c is XRTableRow) continue;
                c.OnBeforePrint();
                if (!c.Visible) continue;
                float top = c.TopF;
                float shift = growths.Where(g => g.Item2 <= top + 0.01f || float.IsNaN(g.Item2) && g.Item1 < top).Sum(g => g.Item3);
                float height = LayoutControl(c, originX + c.LeftF, originY + top + shift, entries);
                growths.Add(Tuple.Create(top, c is XRSubreport ? float.NaN : top + c.HeightF, height - c.HeightF));
                bottom = Math.Max(bottom, top + shift + height);
            }
            return bottom;
        }

        /// <summary>Lays out one control at a place; returns the height it takes.</summary>
        float LayoutControl(XRControl c, float x, float y, List<Entry> entries)
        {
            if (c is XRPageBreak)
            {
                entries.Add(new Entry { Y = y, Break = true });
                return 0;
            }
            if (c is XRSubreport subreport)
            {
                XtraReport source = subreport.ReportSource;
                if (source == null) return subreport.HeightF;
                float height = LayoutBody(source, x, y, entries);
                return subreport.CanShrink ? height : Math.Max(subreport.HeightF, height);
            }
            if (c is XRTable table) return LayoutTable(table, x, y, entries);
            if (c is XRChart chart)
            {
                // Drawn at the screen size of the control (96 pixels an inch), twice as fine.
                float pixels = 96f / dpi;
                Image image = chart.Chart.ToImage((int)Math.Ceiling(c.WidthF * pixels), (int)Math.Ceiling(c.HeightF * pixels), 2f);
                Add(entries, c, new ImageItem { Image = image, Sizing = ImageSizeMode.StretchImage }, x, y, c.HeightF);
                return c.HeightF;
            }
            if (c is XRPictureBox picture)
            {
                Add(entries, c, new ImageItem { Image = picture.ImageToShow, Sizing = picture.Sizing }, x, y, c.HeightF);
                return c.HeightF;
            }
            if (c is XRLine line)
            {
                Add(entries, c, new LineItem { Color = line.ForeColor, Width = line.LineWidth, BackSlant = line.LineDirection == LineDirection.BackSlant }, x, y, c.HeightF);
                return c.HeightF;
            }
            if (c.Controls.Count > 0 && string.IsNullOrEmpty(c.Text))
            {
                // A panel (or cell) of controls: its own frame, then its children inside it.
                PrintedItem frame = new TextItem { Text = string.Empty };
                Entry entry = Add(entries, c, frame, x, y, c.HeightF);
                float height = Math.Max(c.HeightF, LayoutChildren(c, x, y, entries));
                frame.Bounds.Height = entry.Height = height;
                return height;
            }
            return LayoutText(c, x, y, c.WidthF, c.HeightF, entries);
        }

        /// <summary>A text control: it grows to its text when it may, and shrinks when it may.</summary>
        float LayoutText(XRControl c, float x, float y, float width, float height, List<Entry> entries)
        {
            var item = new TextItem
            {
                Text = c.Text,
                Font = c.Font,
                ForeColor = c.ForeColor,
                Alignment = c.TextAlignment,
                Padding = c.Padding,
                WordWrap = c.WordWrap || c.Multiline
            };
            item.Bounds = new RectangleF(x, 0, width, height);
            float needed = string.IsNullOrEmpty(item.Text) ? 0 : PageWriter.TextHeight(item, dpi);
            if (c.CanGrow && needed > height) height = needed;
            if (c.CanShrink && needed < height) height = needed;
            Entry entry = Add(entries, c, item, x, y, height);
            entry.Item.Bounds.Width = width;
            if (c is XRPageInfo info)
            {
                int pageIndex = 0;
                entry.OnPage = index => pageIndex = index;
                afterPaging.Add(count => item.Text = info.TextOn(pageIndex, count));
            }
            return height;
        }

        /// <summary>A table: each row as tall as its tallest cell, each cell at its share of the width.</summary>
        float LayoutTable(XRTable table, float x, float y, List<Entry> entries)
        {
            float top = y;
            if (table.BackColor.A > 0 && table.BackColor != Color.White)
                Add(entries, table, new TextItem { Text = string.Empty }, x, y, table.HeightF).Item.Borders = BorderSide.None;
            foreach (XRTableRow row in table.Rows)
            {
                row.OnBeforePrint();
                if (!row.Visible) continue;
                float[] widths = TableLayout.CellWidths(row);
                var cells = row.Cells.ToList();
                float rowHeight = row.HeightF;
                var rowEntries = new List<Entry>();
                var texts = new List<KeyValuePair<XRTableCell, Entry>>();
                float left = x;
                for (int i = 0; i < cells.Count; i++)
                {
                    XRTableCell cell = cells[i];
                    cell.OnBeforePrint();
                    if (cell.Visible)
                    {
                        var cellEntries = new List<Entry>();
                        LayoutText(cell, left, top, widths[i], row.HeightF, cellEntries);
                        Entry own = cellEntries[0];
                        float height = own.Height;
                        if (cell.Controls.Count > 0) height = Math.Max(height, LayoutChildren(cell, left, top, cellEntries));
                        rowHeight = Math.Max(rowHeight, height);
                        texts.Add(new KeyValuePair<XRTableCell, Entry>(cell, own));
                        rowEntries.AddRange(cellEntries);
                    }
                    left += widths[i];
                }
                // Every cell of a row takes the row's height, and the row's items share its top.
                foreach (var text in texts) text.Value.Height = text.Value.Item.Bounds.Height = rowHeight;
                foreach (Entry e in rowEntries) if (Math.Abs(e.Y - top) < 0.01f) e.Height = Math.Max(e.Height, rowHeight);
                entries.AddRange(rowEntries);
                top += rowHeight;
            }
            return Math.Max(top - y, table.Rows.Count == 0 ? table.HeightF : 0);
        }

        /// <summary>Lays out the body bands of a report shown by a subreport; returns their height.</summary>
        float LayoutBody(XtraReport source, float x, float y, List<Entry> entries)
        {
            float top = y;
            bool first = true;
            foreach (var step in BodySteps(source))
            {
                Band band = step.Key;
                if (!band.Visible) continue;
                if (step.Value != null) ApplyBindings(band, step.Value);
                band.OnBeforePrint();
                if (!band.Visible) continue;
                if (band.PageBreak == PageBreak.BeforeBandExceptFirstEntry && !first) entries.Add(new Entry { Y = top, Break = true });
                top += Math.Max(band.HeightF, LayoutChildren(band, x, top, entries));
                first = false;
            }
            return top - y;
        }

        /// <summary>Adds an item for a control with the control's look; PrintOnPage handlers run once the pages are counted.</summary>
        Entry Add(List<Entry> entries, XRControl c, PrintedItem item, float x, float y, float height)
        {
            item.Bounds = new RectangleF(x, 0, c.WidthF, height);
            if (item.BackColor.IsEmpty) item.BackColor = c.BackColor;
            item.BorderColor = c.BorderColor;
            item.Borders = c.Borders;
            item.BorderWidth = c.BorderWidth;
            var entry = new Entry { Item = item, Y = y, Height = height };
            if (c.HasPrintOnPage && item is TextItem text)
            {
                int pageIndex = 0;
                entry.OnPage = index => pageIndex = index;
                afterPaging.Add(count => { c.OnPrintOnPage(pageIndex); text.Text = c.Text; });
            }
            entries.Add(entry);
            return entry;
        }

        #endregion
    }
}
