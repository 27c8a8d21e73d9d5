using System.Drawing;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// This interface describes the host interaction of the <see cref="IAdornment"/> interface.
  /// </summary>
  public interface IAdornmentHost {
    /// <summary>
    /// Returns the informations about a given adornment element.
    /// </summary>
    /// <param name="gx">The graphics context.</param>
    /// <param name="element">The adornment element.</param>
    /// <returns>An object containing the informations.</returns>
    object GetElementInfo(IGraphicsEx gx, AdornmentElement element);
    /// <summary>
    /// Sets the element's informations.
    /// </summary>
    /// <param name="element">The adornment element.</param>
    /// <param name="data">The informations.</param>
    void SetElementInfo(AdornmentElement element, object data);
    /// <summary>
    /// Draws a given adornment element in the given rectangle.
    /// </summary>
    /// <param name="gx">The graphics context.</param>
    /// <param name="element">The adornment element.</param>
    /// <param name="rPos">The position of the adornment element.</param>
    void DrawElement(IGraphicsEx gx, AdornmentElement element, ref Rectangle rPos);
    /// <summary>
    /// Paints the background of the adornment.
    /// </summary>
    /// <param name="paintInfo">The <see cref="PaintInfo"/> object.</param>
    /// <param name="r">The occupied area.</param>
    /// <param name="dockBorder">The border area.</param>
    void PaintBackground(ref PaintInfo paintInfo, ref Rectangle r, DockBorder dockBorder);
    /// <summary>
    /// Refreshes the host without recalculating the layout.
    /// </summary>
    void Refresh();
    /// <summary>
    /// Recalculates the layout.
    /// </summary>
    /// <param name="fullLayout">If set to <c>true</c>, the layout will be recalculated fully.</param>
    void RecalcLayout(bool fullLayout);
    /// <summary>
    /// Sets the adornment dirty.
    /// </summary>
    /// <param name="recalcLayout">If set to <c>true</c> [recalc layout].</param>
    /// <param name="fullLayout">If set to <c>true</c> [full layout].</param>
    void OnAdornmentDirty(bool recalcLayout, bool fullLayout);
    /// <summary>
    /// Returns the <see cref="IFrameAmbient"/> associated with this <see cref="IAdornmentHost"/>.
    /// </summary>
    IFrameAmbient FrameAmbient { get; }
  }
}
