using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// This interface describes the common properties for <see cref="ChartControl"/>'s adornments.
  /// </summary>
  public interface IAdornment : IDisposable {
    /// <summary>
    /// Draws the adornment.
    /// </summary>
    /// <param name="adornment">The adornment item.</param>
    /// <param name="gx">The <see cref="IGraphicsEx"/>.</param>
    /// <param name="r">The bounding area where to paint.</param>
    /// <param name="info">The <see cref="AdornmentInfo"/>.</param>
    /// <param name="paintInfo">The <see cref="PaintInfo"/>.</param>
    /// <returns>Returns <see cref="AdornmentFlags"/> describing some properties of the adornment.</returns>
    AdornmentFlags Draw(AdornmentItem adornment, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo);
    /// <summary>
    /// Draws the adornment.
    /// </summary>
    /// <param name="g">The <see cref="Graphics"/>.</param>
    /// <param name="r">The bounding area where to paint.</param>
    /// <param name="clrExternal">The color of the parent.</param>
    void Draw(Graphics g, Rectangle r, Color clrExternal);
    /// <summary>
    /// Recalculates the layout of this <see cref="IAdornment"/> using the given display rectangle and an extra parameter.
    /// </summary>
    /// <param name="adornment">The requested adornment kind.</param>
    /// <param name="r">The display rectangle.</param>
    /// <param name="rBack">The display rectangle for the background.</param>
    /// <param name="nParam">The extra parameter.</param>
    void RecalcLayout(AdornmentItem adornment, ref Rectangle r, ref Rectangle rBack, int nParam);
    /// <summary>
    /// Gets the internal offset from the parent.
    /// </summary>
    /// <param name="adornment">The adornment.</param>
    /// <param name="dockArea">The dock area.</param>
    /// <param name="nFrom">From.</param>
    /// <param name="nTo">To.</param>
    void GetInternalOffset(IAdornment adornment, DockArea dockArea, out int nFrom, out int nTo);

    /// <summary>
    /// Gets the associated <see cref="AdornmentFlags"/>.
    /// </summary>
    AdornmentFlags Flags { get; }
    /// <summary>
    /// The adornment color.
    /// </summary>
    Color Color { get; set; }
    /// <summary>
    /// Returns or sets the associated <see cref="IAdornmentHost"/>.
    /// </summary>
    IAdornmentHost Host { get; set; }
  }
}
