namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Represents a method that handles the <see cref="ChartControl.CommandEvent"/> event of a <see cref="ChartControl"/>.
  /// </summary>
  public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
}
