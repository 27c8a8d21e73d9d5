namespace DravoTec.WebForms.Adornments {
  /// <summary>
  /// Allows to retrieve or change the border color.
  /// </summary>
  public interface IBorderAdornment {
    /// <summary>
    /// The border color.
    /// </summary>
    System.Drawing.Color Color { get; set; }
  }
}
