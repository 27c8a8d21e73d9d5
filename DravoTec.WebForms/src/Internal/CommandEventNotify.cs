namespace DravoTec.WebForms.Internal {
  /// <summary>
  ///  The type of action for the <see cref="CommandEventHandler"/> handler.
  /// </summary>
  public enum CommandEventNotify {
    /// <summary>
    /// A click event has occurred.
    /// </summary>
    Click,
    /// <summary>
    /// Requests layout information.
    /// </summary>
    GetSelectorLayout,
    /// <summary>
    /// Requests count information.
    /// </summary>
    GetItemsCount,
    // Names the command code uses.
    Clicked = Click,
    RenderSize = GetSelectorLayout,
    ItemCount = GetItemsCount,
    QueryNChildren = GetItemsCount,
    Enquire2,
  }
}
