namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides extra information for the outputwriter.
  /// </summary>
  public sealed class OutputInfo {
    /// <summary>
    /// The content url.
    /// </summary>
    public string contentUrlFolder;
    /// <summary>
    /// The content url name.
    /// </summary>
    public string contentUrlName;
    /// <summary>
    /// The license url.
    /// </summary>
    public string licenseUrl;
    /// <summary>
    /// The control id.
    /// </summary>
    public string controlId;
    /// <summary>
    /// The css class name.
    /// </summary>
    public string clientControlClass;
    /// <summary>
    /// Combined bit flags; change them through SetFlag so other bits are kept.
    /// </summary>
    public OutputInfoFlags flags;

    /// <summary>
    /// Sets the <see cref="OutputInfoFlags"/> value.
    /// </summary>
    /// <param name="flag">The flag.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    public void SetFlag(OutputInfoFlags flag, bool value) {
      // Set ORs the bit in and clear masks it out; a flag holding several bits changes all of
      // them.
      if (value)
        flags |= flag;
      else
        flags &= ~flag;
    }

    /// <summary>
    /// The <see cref="IImageSettings"/>.
    /// </summary>
    public IImageSettings imgSettings;
    /// <summary>
    /// The server control.
    /// </summary>
    public IServerControl serverControl;
    /// <summary>
    /// The control.
    /// </summary>
    public System.Web.UI.WebControls.WebControl control;
    /// <summary>
    /// The output flags.
    /// </summary>
    public OutputWriterFlags outputWriterFlags;
    /// <summary>
    /// The current page.
    /// </summary>
    public System.Web.UI.Page page;
    /// <summary>
    /// Extra tags. Used mainly by the dropdown menu.
    /// </summary>
    public string extraTags;
    /// <summary>
    /// The state id.
    /// </summary>
    public string stateId;

    /// <summary>
    /// Joins folder and name with a slash, e.g. "charts" and "a.png" give "charts/a.png"; with no
    /// name only the folder is returned, which may be null.
    /// </summary>
    public string ContentUrl {
      get {
        if (string.IsNullOrEmpty(contentUrlName))
          return contentUrlFolder;
        else
          return contentUrlFolder + "/" + contentUrlName;
      }
    }
  }
}
