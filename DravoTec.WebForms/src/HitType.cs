namespace DravoTec.WebForms {
  /// <summary>
  /// Type of feature hit.
  /// </summary>
  /// <seealso cref="HitTestInfo"/>
  public enum HitType {
    /// <summary>
    /// No feature or no chart area.
    /// </summary>
    None = 0,
    /// <summary>
    /// No feature, no area but a chart area.
    /// </summary>
    Background = 1,
    /// <summary>
    /// Inside the area but not hitting any part of it.
    /// </summary>
    InsideArea = 2,
    /// <summary>
    /// Not hitting any point but inside an area / serie or legend.
    /// </summary>
    Between = 3,
    /// <summary>
    /// A point (marker).
    /// </summary>
    Point = 4,
    /// <summary>
    /// An axis.
    /// </summary>
    Axis = 5,
    /// <summary>
    /// A title.
    /// </summary>
    Title = 6,
    /// <summary>
    /// A custom gridline.
    /// </summary>
    CustomGridLine = 7,
    /// <summary>
    /// A draggable element (such as a point Y).
    /// </summary>
    Drag = 8,
    /// <summary>
    /// A crosshair (legacy only).
    /// </summary>
    Crosshair = 9,
    /// <summary>
    /// A zoom button.
    /// </summary>
    Zoom = 10,
    /// <summary>
    /// A scroll button.
    /// </summary>
    Scroll = 11,
    /// <summary>
    /// A legend box.
    /// </summary>
    LegendBox = 12,
    /// <summary>
    /// A datagrid.
    /// </summary>
    DataGrid = 13,
    /// <summary>
    /// Other feature not described in HitType.
    /// </summary>
    Other = 14,
    /// <summary>
    /// Hitting an axis section.
    /// </summary>
    AxisSection = 15,
    // Further kinds the chart's elements report.
    AxisLabel = 16,
    Custom = 17,
    Element = 18,
    Glyph = 19,
    LegendIcon = 20,
    Outline = 21,
    Pane = 22,
    PointLabel = 23,
    Scroller = 24,
    Sel_Data = 25,
    ToolBar = 26,
  };
}
