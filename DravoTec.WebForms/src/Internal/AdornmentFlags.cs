using System;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides a list of flags to describe an <see cref="IAdornment"/>.
  /// </summary>
  [Flags]
  public enum AdornmentFlags {
    /// <summary>
    /// Paint also the background.
    /// </summary>
    Paint = 0x01,
    /// <summary>
    /// Advanced DIB madeup.
    /// </summary>
    AdvancedDIB = 0x02,
    /// <summary>
    /// Full border.
    /// </summary>
    FullBorder = 0x04,
    /// <summary>
    /// Internal line.
    /// </summary>
    InternalLine = 0x08,
    /// <summary>
    /// Double buffered.
    /// </summary>
    DoubleBuffer = 0x10,
    /// <summary>
    /// Printable.
    /// </summary>
    Printable = 0x20,
    // No flag.
    None = 0,
    // When the frame asks an adornment to lay itself out again.
    RecalcOnReset = 0x40,
    RecalcOnPaint = 0x80,
  };
}
