/*
 * Paint style bits for commands; Faded and Alpha combine to 0x03.
 */
using System;

namespace DravoTec.WebForms.Internal {
  [Flags]
  #pragma warning disable 1591
  public enum CommandPaintStyle {
    None = 0x0,
    Faded = 0x01,
    Alpha = 0x02,
  }
  #pragma warning restore 1591
}
