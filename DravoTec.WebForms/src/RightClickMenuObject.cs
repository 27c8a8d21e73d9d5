/*
 * Serves as a glyph hit target whose only non-null value is a link that opens a named right-click
 * menu through client script; its other members return empty or default results.
 */
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
  internal class RightClickMenuObject : IUIObject
  {
    string menuName;
    ICommand command;
    IUIObject owner;
    public RightClickMenuObject(string menuName, ICommand command, IUIObject owner)
    {
      this.command = command;
      this.menuName = menuName;
      this.owner = owner;
    }

    public HitType HitType
    {
      get { return HitType.Glyph; }
    }
    public object ContextData
    {
      get { return null; }
    }

    public string GetString(UIString so)
    {
      return null;
    }

    public object GetValue(UIValue sv)
    {
      if (sv == UIValue.Link)
      {
        Link link = new Link(owner, command.Commands.LinkHost, false);
        // Passes the menu name, the command ID and the link's key to the client script on
        // mouse-down.
        link.OnMouseDown = string.Format(System.Globalization.CultureInfo.InvariantCulture, "ELDEVEX_SetRightClickMenu(event,'{0}','{1}','{2}')", menuName, command.ID, link.GetKey());
        // Returning false from the context-menu handler suppresses the browser's own menu.
        link.OnContextMenu = "return false;";
        return link;
      }
      return null;
    }

    public int GetCommandMenu()
    {
      return -1;
    }

    public void OnCommandEvent(object o, CommandsEventArgs ceargs, ref bool handled)
    {
    }

    public bool MouseTrack(int x, int y)
    {
      return false;
    }
  }
}
