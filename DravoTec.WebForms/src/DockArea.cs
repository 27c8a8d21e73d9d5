namespace DravoTec.WebForms {
  /// <summary>
  /// Left, top, right or bottom area width dock area.
  /// </summary>
  public enum DockArea {
    /// <summary>
    /// Left.
    /// </summary>
    Left,
    /// <summary>
    /// Top.
    /// </summary>
    Top,
    /// <summary>
    /// Right.
    /// </summary>
    Right,
    /// <summary>
    /// Bottom.
    /// </summary>
    Bottom
  }
}
