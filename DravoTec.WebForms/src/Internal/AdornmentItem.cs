namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides a list of things to draw for the adornment when <see cref="IAdornment.Draw"/> is called.
  /// </summary>
  public enum AdornmentItem {
    /// <summary>
    /// The outside border.
    /// </summary>
    Border,
    /// <summary>
    /// The internal embossing (usually a 3D border).
    /// </summary>
    InternalBorder,
    /// <summary>
    /// The internal rectangle embossing.
    /// </summary>
    InternalRectBorder,
    /// <summary>
    /// The background.
    /// </summary>
    Background,
    // Names the frame and bars use: the main border, a bar's back, and the interior.
    Main = Border,
    Back = InternalBorder,
    Draw = InternalBorder,
    BackWithoutExternal = InternalRectBorder,
    Interior = Background,
  }
}
