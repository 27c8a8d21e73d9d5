using System.Drawing;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Allows to pass up to 4 border around an <see cref="IAdornment"/>.
  /// </summary>
  public struct AdornmentInfo {
    /// <summary>
    /// The host.
    /// </summary>
    public IAdornmentHost host;
    /// <summary>
    /// External border.
    /// </summary>
    public IAdornment adornmentOutside;
    /// <summary>
    /// Internal border.
    /// </summary>
    public IAdornment adornmentBack;
    /// <summary>
    /// Extra paramater.
    /// </summary>
    public int nParam;
    /// <summary>
    /// The background color of the adornment.
    /// </summary>
    public Color clrBack;
    /// <summary>
    /// The color of the adornment.
    /// </summary>
    public Color clrExternal;
    /// <summary>
    /// The display rectangle of the background.
    /// </summary>
    public Rectangle rBack;
    /// <summary>
    /// Flags read by adornment drawing code; both default to false in a new struct.
    /// </summary>
    public bool bNoBack;
    public bool bNoAdornment;
    /// <summary>
    /// The position of the adornment.
    /// </summary>
    public Point ptOffset;
    /// <summary>
    /// The <see cref="DockBorder"/>.
    /// </summary>
    public DockBorder dockBorder;
  };
}
