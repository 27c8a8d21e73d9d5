namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides a list of adornment elements.
  /// </summary>
  public enum AdornmentElement {
    /// <summary>
    /// The main title element.
    /// </summary>
    MainTitle,
    /// <summary>
    /// The back color of the adornment.
    /// </summary>
    BackColor,
    // Further elements the chart answers for.
    Border,
    BackObjectLeft,
  }
}
