/*
 * Defines the shared value sets for export: extra data kinds, output formats, standard names, and
 * the element, property, border, header and footer, and style kinds of a Word layout. A member
 * without an explicit value takes the previous value plus one, so inserting or reordering members
 * changes the integers of the members after them.
 */
namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Values run 0 to 24 by position: PowerFactorDispalayMode is 2, PowerFactorDisplayMode is 19
    /// and PowerFactor_DisplayMode is 24, each a separate value.
    /// </summary>
    public enum ExportAdditionalDataType
    {
        TrendSummary,
        AngleMode,
        PowerFactorDispalayMode, 
        ChartColumnsToExport,
        EventChartHideMaskedEvent,
        EventChartSortedEvents,
        UnipedeData,
        TriggerEvents,
        // Names the server and other parts use.
        PowerFactorMode,
        EventsChartContent,
        TrendChartsSummery,
        UnipedeChartData,
        Angle,
        PowerFactor,
        VisibleColumnsEvents,
        AllEvents,
        IsHideMaskedEvents,
        AngleDataMode,
        Summary,
        PowerFactorDisplayMode,
        Acsii,
        GridData,
        ExportChartToCSVData,
        Phasor_AngleMode,
        PowerFactor_DisplayMode
    }

    /// <summary>
    /// ExportToExcell is 3 and ExportToExcel is 5, so a lookup by name maps each spelling to its
    /// own value.
    /// </summary>
    public enum ExportDataType
    {
        Excel,
        Word,
        PDF,
        // Names the server and other parts use.
        ExportToExcell,
        DOCX,
        ExportToExcel,
        Doc,
        Csv,
        CycleData
    }

    /// <summary>
    /// ViewCompareStartTime and ViewCompareEndTime are 12 and 13, placed after the widget names.
    /// </summary>
    public enum ExportStandardNames
    {
        InvestigationName,
        ViewName,
        ViewIndex,
        ViewStartTime,
        ViewEndTime,
        ChartName,
        ProgramData,
        TRANSLATE,
        WidgetName,
        WidgetResolution,
        WidgetSubResolution,
        WidgetCompareResolution,
        ViewCompareStartTime,
        ViewCompareEndTime
    }

    /// <summary>
    /// High (4) and Height (5) are separate members, so a comparison with one never matches the
    /// other.
    /// </summary>
    public enum WordElementPropertyType
    {
        Indentation,
        Content,
        Style,
        Path,
        High,
        Height,
        Width,
        WrapText,
        RowsNumber,
        HeaderTextStyle,
        BodyTextStyle,
        HeaderBackgroundColor,
        BodyBackgroundColor,
        ShowOutsideBorder,
        ShowInsideHorizontalBorder,
        ShowInsideVerticalBorder,
        ChartNumber,
        ViewNumber,
        ColSpan,
        SectionDirection,
        SectionOrientation,
        TopMargin,
        BottomMargin,
        LeftMargin,
        RightMargin,
        Mode,
        Wrapping,
        MarginFromTop,
        MarginFromBottom,
        HorizontalRelativePosition,
        ImageSizeType,
        EventTypeToFilterBy,
        DataSourseType
    }

    /// <summary>
    /// DocumentContent, ReportList and SectionContainer take 33, 34 and 35 implicitly, so any
    /// member inserted between Wrapping and them shifts their values.
    /// </summary>
    public enum WordElementType
    {
        Header = 0,
        Footer = 1,
        Text = 2,
        TextBlock = 3,
        TextBlockItem = 4,
        Image = 5,
        PageNumber = 6,
        PageBreak = 7,
        TableOfContents = 8,
        EmptyRows = 9,
        ChartLayout = 10,
        PlotLayoutSettings = 11,
        TableLayoutSettings = 12,
        TrendSummarySettings = 13,
        PhasorLayoutSettings = 14,
        Chart = 15,
        View = 16,
        ViewImage = 17,
        None = 18,
        TextBox = 19,
        Table = 20,
        HeaderRow = 21,
        Row = 22,
        Cell = 23,
        SectionBreak = 24,
        SectionMargins = 25,
        SectionDirection = 26,
        SectionOrientation = 27,
        Widget = 28,
        WidgetLayout = 29,
        Mode = 30,
        WidgetSettings = 31,
        Wrapping = 32,
        DocumentContent,
        ReportList,
        SectionContainer
    }

    /// <summary>
    /// General word border type
    /// </summary>
    public enum WordBorderType
    {
        Top,
        Bottom,
        Left,
        Right, 
        /// <summary>
        /// All is the plain value 4 and the enum has no Flags attribute, so Top | Bottom gives 0 |
        /// 1 = 1, which is Bottom and not both sides.
        /// </summary>
        All
    }

    /// <summary>
    /// Headers take 0 to 2 and footers take 3 to 5.
    /// </summary>
    public enum WordStandardID
    {
        FirstPageHeader,
        EvenPageHeader,
        DefaultPageHeader,
        FirstPageFooter,
        EvenPageFooter,
        DefaultPageFooter
    }

    /// <summary>
    /// General word style properties
    /// </summary>
    public enum WordStylePropertyType
    {
        FontSize,
        FontWeight,
        FontFamily,
        FontStyle,
        Foreground,
        Alignment,
        Border,
        RightToLeftText,
        Underline
    }
}
