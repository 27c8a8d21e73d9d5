using System;

namespace DravoTec.WebForms.Internal
{
  // Bit values so that states can be combined; there is no zero member, so no state is simply the
  // value 0.
  [Flags]
  #pragma warning disable 1591
  public enum CommandStates {
    Checked = 0x1,
    Disabled = 0x2,
    MenuTitle = 0x4,
    Dirty = 0x08,
    SelectorList = 0x10,
    DirtyList = 0x20,
    // Names the command code uses.
    fxStateNormal = 0,
    Modified = Dirty,
    ParentChanged = DirtyList,
    Command = 0x40,
    Radio = 0x80,
    // Drawn highlighted by the renderer.
    Highlighted = 0x100,
  }
  #pragma warning restore 1591
}
