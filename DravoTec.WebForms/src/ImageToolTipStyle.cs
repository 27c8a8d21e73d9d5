namespace DravoTec.WebForms {
  /// <summary>
  /// Provides the style of the <see cref="ChartControl.ImageMapToolTip"/>.
  /// </summary>
  public enum ImageToolTipStyle {
    /// <summary>
    /// No <see cref="StringGridIndexer"/>, no points.
    /// </summary>
    None,
    /// <summary>
    /// As title of the knot element.
    /// </summary>
    AsTitle,
    /// <summary>
    /// As title of the knot element, visible only when the mouse is over the knot.
    /// </summary>
    WithMouse
  }
}
