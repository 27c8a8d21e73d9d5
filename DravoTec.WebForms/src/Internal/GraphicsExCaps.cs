using System;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Classifies the supported paint capabilities. Useful for nesting graphics object between Enhanced and non-enhanced metafiles.
  /// </summary>
  [Flags]
  public enum GraphicsExCaps {
    /// <summary>
    /// Nothing special supported.
    /// </summary>
    None = 0x00,
    /// <summary>
    /// Support curving mode (font rotation and tension).
    /// </summary>
    Curve = 0x01,
    /// <summary>
    /// Support curving through path (ex: tension in enhanced metafile).
    /// </summary>
    CurveAsPath = 0x02,
    // Line caps a curve gallery asks about.
    StartCap = 0x04,
    EndCap = 0x08,
  }
}
