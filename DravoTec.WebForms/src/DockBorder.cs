namespace DravoTec.WebForms {
  /// <summary>
  /// Describes the docking border in <see cref="ChartAreaCollection"/>, <see cref="SeriesCollection"/> etc...
  /// </summary>
  public enum DockBorder {
    /// <summary>
    /// No border.
    /// </summary>
    None,
    /// <summary>
    /// External border.
    /// </summary>
    External,
    /// <summary>
    /// Internal border.
    /// </summary>
    Internal,
    // Names the bars use.
    Border = External,
    Sunken = Internal,
  };
}
