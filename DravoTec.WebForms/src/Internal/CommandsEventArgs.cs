using System;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides specific information for the <see cref="CommandEventHandler"/> handler.
  /// </summary>
  public sealed class CommandsEventArgs : EventArgs {
    /// <summary>
    /// Generic click identifier.
    /// </summary>
    public const int ClickCommandId = -1;

    /// <summary>
    /// Determines the action of the handler.
    /// </summary>
    public CommandEventNotify nNotify;
    /// <summary>
    /// The main position of the command.
    /// </summary>
    public int nPos;
    /// <summary>
    /// The main command id.
    /// </summary>
    public int nID;
    /// <summary>
    /// The secondary position of the command (= -1 if no secondary list or command).
    /// </summary>
    public int nPos2;
    /// <summary>
    /// The slave command id (= -1 if no secondary list or command).
    /// </summary>
    public int nID2;
    /// <summary>
    /// The identifier of the object emitting the click.
    /// </summary>
    public object control;
    /// <summary>
    /// Not set by either constructor, so it stays empty until a handler fills it in.
    /// </summary>
    public System.Drawing.Size size;
    /// <summary>
    /// The corresponding IUIObject.
    /// </summary>
    public IUIObject uiObject;
    /// <summary>
    /// If set to false, the event will NOT be forwarded to the client.
    /// </summary>
    public bool bContinue;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandsEventArgs"/> class. Called to process custom commands
    /// </summary>
    /// <param name="commandId">The list cell containing the command.</param>
    /// <param name="subCommandIdex">The index number of the command.</param>
    public CommandsEventArgs(int commandId, int subCommandIdex) {
      nNotify = CommandEventNotify.Click;
      nID = commandId;
      nID2 = subCommandIdex;
      // Position -1 marks a command raised by id only, with no list position.
      nPos = nPos2 = -1;
      control = null;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandsEventArgs"/> class. Called to process custom commands
    /// </summary>
    /// <param name="source">The emitting source.</param>
    /// <param name="commandPosition">The list cell containing the command.</param>
    /// <param name="commandId">The position of the command.</param>
    /// <param name="subCommandPosition">The position of the slave command.</param>
    /// <param name="subCommandId">The list cell containing the slave command.</param>
    public CommandsEventArgs(object source, int commandPosition, int commandId, int subCommandPosition, int subCommandId) {
      nNotify = CommandEventNotify.Click;
      nID = commandId;
      nID2 = subCommandId;
      nPos = commandPosition;
      nPos2 = subCommandPosition;
      control = source;
    }
  }
}
