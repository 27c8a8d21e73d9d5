namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// A list of colors for my <see cref="AxisChart"/>.
  /// </summary>
  public enum ElementColor {
    /// <summary>
    /// The background.
    /// </summary>
    Background,
    /// <summary>
    /// The alternate background.
    /// </summary>
    AlternateBackground,
    /// <summary>
    /// The inside background.
    /// </summary>
    InsideBackground,
    /// <summary>
    /// The border.
    /// </summary>
    Border,
    /// <summary>
    /// The axes and gridlines.
    /// </summary>
    AxesAndGridlines,
    /// <summary>
    /// The axes alternate.
    /// </summary>
    AxesAlternate,
    /// <summary>
    /// The custom grid lines.
    /// </summary>
    CustomGridLines,
    /// <summary>
    /// The axis sections.
    /// </summary>
    AxisSections,
    /// <summary>
    /// The axis labels.
    /// </summary>
    AxisLabels,
    /// <summary>
    /// The point labels.
    /// </summary>
    PointLabels,
    /// <summary>
    /// The marker border.
    /// </summary>
    MarkerBorder,
    /// <summary>
    /// The titles fore.
    /// </summary>
    TitlesFore,
    /// <summary>
    /// The titles back.
    /// </summary>
    TitlesBack,
    /// <summary>
    /// The data legend text.
    /// </summary>
    LegendText,
    /// <summary>
    /// The data legend background.
    /// </summary>
    LegendBackground,
    /// <summary>
    /// The data back.
    /// </summary>
    DataBack,
    /// <summary>
    /// The data fore.
    /// </summary>
    DataFore,
    /// <summary>
    /// The data back alternate.
    /// </summary>
    DataBackAlternate,
    /// <summary>
    /// The data fore alternate.
    /// </summary>
    DataForeAlternate,
    /// <summary>
    /// The data titles back.
    /// </summary>
    DataTitlesBack,
    /// <summary>
    /// The data titles fore.
    /// </summary>
    DataTitlesFore,
    /// <summary>
    /// The data gridlines.
    /// </summary>
    DataGridlines,
    /// <summary>
    /// The data background.
    /// </summary>
    DataBackground,
    /// <summary>
    /// The highlight border.
    /// </summary>
    HighlightBorder,
    /// <summary>
    /// The highlight text.
    /// </summary>
    HighlightText,
    /// <summary>
    /// The highlight back text.
    /// </summary>
    HighlightBackText,
    /// <summary>
    /// The border light.
    /// </summary>
    BorderLight,
    /// <summary>
    /// The border vivid.
    /// </summary>
    BorderVivid,
    /// <summary>
    /// Number of colors.
    /// </summary>
    NumElements,
    // Names the chart code uses for these elements.
    Backcolor = Background,
    Frame = Background,
    TextBackground = Background,
    ToolBar = Background,
    BackgroundSecondary = AlternateBackground,
    PlotArea = InsideBackground,
    Forecolor = InsideBackground,
    DarkShadow = Border,
    Black = Border,
    Axis = AxesAndGridlines,
    AxisLine = AxesAndGridlines,
    Grid = AxesAndGridlines,
    GridLineMajor = AxesAndGridlines,
    ElementLine = AxesAndGridlines,
    SoftLines = AxesAlternate,
    Interlaced = AxesAlternate,
    CustomGridLine = CustomGridLines,
    CustomGridLineText = CustomGridLines,
    AxisSection = AxisSections,
    Text = AxisLabels,
    TextMajor = AxisLabels,
    AxisEditingBackColor = AxisLabels,
    Label = PointLabels,
    Label3D = PointLabels,
    MarkerText = PointLabels,
    TextSoftLines = PointLabels,
    GalleryBorder = MarkerBorder,
    TitleText = TitlesFore,
    TitleBack = TitlesBack,
    _LegendBoxText = LegendText,
    Legend2D = LegendText,
    _LegendBox = LegendBackground,
    Legend = LegendBackground,
    HighlightBack = HighlightBackText,
  };
}
