// Stand-in for DevExpress.XtraReports.UI bands and XtraReport (DevExpress 19.1): no registry serves DevExpress and
// Mono has none, and a report renderer is not rebuilt. A report keeps its bands, page settings, styles and data
// source; its exports lay it out into pages (ReportLayout) and have the printing stand-in write them as a PDF or an
// image.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { None, TopMargin, ReportHeader, PageHeader, GroupHeader, Detail, GroupFooter, PageFooter, BottomMargin }

    public enum PageBreak { None, BeforeBandExceptFirstEntry }

    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }

    public enum MultiColumnMode { None, UseColumnCount }

    /// <summary>How the detail band is set in columns; the plain layout prints one column.</summary>
    public class MultiColumn
    {
        public MultiColumnMode Mode { get; set; }
    }

    public class HierarchyPrintOptions
    {
        public float Indent { get; set; }
    }

    /// <summary>A horizontal strip of a report holding controls.</summary>
    public abstract class Band : XRControl
    {
        protected Band() { HeightF = 100f; }
        internal abstract BandKind BandKind { get; }
        public PageBreak PageBreak { get; set; }
    }

    public class DetailBand : Band
    {
        internal override BandKind BandKind { get { return BandKind.Detail; } }
        public MultiColumn MultiColumn { get; } = new MultiColumn();
        public HierarchyPrintOptions HierarchyPrintOptions { get; } = new HierarchyPrintOptions();
    }

    public class TopMarginBand : Band { internal override BandKind BandKind { get { return BandKind.TopMargin; } } }
    public class BottomMarginBand : Band { internal override BandKind BandKind { get { return BandKind.BottomMargin; } } }
    public class PageHeaderBand : Band { internal override BandKind BandKind { get { return BandKind.PageHeader; } } }
    public class PageFooterBand : Band { internal override BandKind BandKind { get { return BandKind.PageFooter; } } }
    public class ReportHeaderBand : Band { internal override BandKind BandKind { get { return BandKind.ReportHeader; } } }

    public class GroupHeaderBand : Band { internal override BandKind BandKind { get { return BandKind.GroupHeader; } } }
    public class GroupFooterBand : Band { internal override BandKind BandKind { get { return BandKind.GroupFooter; } } }

    /// <summary>The bands of a report.</summary>
    public class BandCollection : Collection<Band>
    {
        readonly XtraReport owner;
        internal BandCollection(XtraReport owner) { this.owner = owner; }

        protected override void InsertItem(int index, Band item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        public void AddRange(Band[] bands) { foreach (Band b in bands) Add(b); }
        public Band this[BandKind kind] { get { return this.FirstOrDefault(b => b.BandKind == kind); } }
    }

    public class XRControlStyleSheet : Collection<XRControlStyle>
    {
        public void AddRange(XRControlStyle[] styles) { foreach (XRControlStyle s in styles) Add(s); }
        internal XRControlStyle this[string name] { get { return this.FirstOrDefault(s => s.Name == name); } }
    }

    /// <summary>Look settings that a formatting rule applies.</summary>
    public class Formatting
    {
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
    }

    /// <summary>A condition with the look it gives the controls that use it; no control here takes a rule.</summary>
    public class FormattingRule
    {
        public string Name { get; set; }
        public string Condition { get; set; }
        public Formatting Formatting { get; } = new Formatting();
    }

    public class FormattingRuleSheet : Collection<FormattingRule>
    {
        public void AddRange(FormattingRule[] rules) { foreach (FormattingRule r in rules) Add(r); }
    }

    public class ReportComponentCollection : Collection<IComponent>
    {
        public void AddRange(IComponent[] components) { foreach (IComponent c in components) Add(c); }
    }

    /// <summary>A report: bands of controls on pages of a paper size, with margins, styles and a data source.</summary>
    public class XtraReport : Band, ISupportInitialize
    {
        Margins margins;
        bool marginsDefault;
        ReportUnit reportUnit;
        float? dpi;
        int? pageWidth, pageHeight;
        PrintingSystemBase printingSystem;
        List<PrintedPage> document;

        public XtraReport()
        {
            Bands = new BandCollection(this);
            StyleSheet = new XRControlStyleSheet();
            FormattingRuleSheet = new FormattingRuleSheet();
        }

        internal override BandKind BandKind { get { return BandKind.None; } }
        public BandCollection Bands { get; private set; }
        public XRControlStyleSheet StyleSheet { get; private set; }
        public FormattingRuleSheet FormattingRuleSheet { get; private set; }

        /// <summary>The rows the detail band prints once each.</summary>
        public object DataSource { get; set; }
        public string Version { get; set; }
        public bool Landscape { get; set; }
        public float SnapGridSize { get; set; }

        /// <summary>Components the designer keeps with the report (data sources).</summary>
        public ReportComponentCollection ComponentStorage { get; } = new ReportComponentCollection();

        /// <summary>The subreport control that shows this report inside another, while it does.</summary>
        internal XRSubreport OwnerSubreport { get; set; }

        public ReportUnit ReportUnit
        {
            get { return reportUnit; }
            set
            {
                if (value == reportUnit) return;
                reportUnit = value;
                dpi = null;
                // Margins the code has not set follow the unit, as the paper size does.
                if (marginsDefault) margins = null;
            }
        }

        /// <summary>Report units per inch: 100 for hundredths of an inch, 254 for tenths of a millimetre.</summary>
        public override float Dpi
        {
            get { return dpi ?? (reportUnit == ReportUnit.TenthsOfAMillimeter ? 254f : reportUnit == ReportUnit.Pixels ? 96f : 100f); }
            set { dpi = value; }
        }

        public Margins Margins
        {
            get
            {
                if (margins == null)
                {
                    int m = (int)Math.Round(Dpi);
                    margins = new Margins(m, m, m, m);
                    marginsDefault = true;
                }
                return margins;
            }
            set { margins = value; marginsDefault = false; }
        }

        /// <summary>The paper: Letter, 8.5 by 11 inches, in report units.</summary>
        Size PaperSize { get { return new Size((int)Math.Round(8.5f * Dpi), (int)Math.Round(11f * Dpi)); } }

        /// <summary>The page width in report units, margins included: the paper's (turned when landscape) or the one set.</summary>
        public int PageWidth
        {
            get { return pageWidth ?? (Landscape ? PaperSize.Height : PaperSize.Width); }
            set { pageWidth = value; }
        }

        public int PageHeight
        {
            get { return pageHeight ?? (Landscape ? PaperSize.Width : PaperSize.Height); }
            set { pageHeight = value; }
        }

        /// <summary>The printing system: export options, and a Graph that measures text.</summary>
        public PrintingSystemBase PrintingSystem
        {
            get
            {
                if (printingSystem == null) printingSystem = new PrintingSystemBase();
                return printingSystem;
            }
        }

        public ExportOptions ExportOptions { get { return PrintingSystem.ExportOptions; } }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        /// <summary>The report laid out into pages, made once at the first export (raising the controls' print events).</summary>
        IList<PrintedPage> Document
        {
            get
            {
                if (document == null) document = ReportLayout.Build(this);
                return document;
            }
        }

        /// <summary>Writes the report's pages to a PDF file.</summary>
        public void ExportToPdf(string path)
        {
            using (FileStream stream = File.Create(path)) ExportToPdf(stream);
        }

        public void ExportToPdf(Stream stream) { PageWriter.WritePdf(Document, stream, ExportOptions.Pdf); }

        /// <summary>Writes the report's pages, one under the other, as one image in the image export options' format.</summary>
        public void ExportToImage(Stream stream) { PageWriter.WriteImage(Document, stream, ExportOptions.Image); }
    }
}
