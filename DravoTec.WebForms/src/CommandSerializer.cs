/*
 * Encodes and decodes the single-string command formats exchanged with the page. Marked commands
 * begin with '*' and a one-letter code, link data begins with '#' and joins its fields with '|',
 * and errors begin with '!'. ParseCommand strips the marker and code, cuts the selector off after
 * the first '|', and splits what remains on commas. ParseIndexes applies the same selector split
 * to a selector-child string. ToCommandKey builds comma-separated keys from IDs or indexes, chosen
 * by the command's style flags.
 */
using System;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
  internal static class CommandSerializer
  {
    const char FieldSeparator = '|';
    const char SelectorSeparator = '|';
    const char MenuMarker = '*';
    const char IndexSeparator = ',';
    const char LinkMarker = '#';
    const char CommandMarker = '*';
    const char ErrorMarker = '!';

    public static bool IsSelectorCommand(string data)
    {
      // Assumes data is non-empty; an empty string makes the index access throw.
      return data[0] == CommandMarker;
    }

    public static CommandId ParseCommand(string data, out string selector, out string[] selectorChild)
    {
      // Tracing "*D3,5|grid": the command is 'D', the payload "3,5|grid" yields selector "grid",
      // and the remaining "3,5" becomes selectorChild ["3","5"].
      char command = data[1];
      data = data.Substring(2);
      selector = SplitSelector(ref data);
      selectorChild = data.Split(IndexSeparator);
      switch (command)
      {
        case CommandCodes.ExportDataCode:
          return CommandId.ExportData;
        case CommandCodes.FontCode:
          return CommandId.Font;
      }
      // The message shows the payload after the selector is removed, not the original input.
      throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid Command {0}", data));
    }

    static char ToCommandCode(CommandId id)
    {
      switch (id)
      {
        case CommandId.ExportData:
          return CommandCodes.ExportDataCode;
        case CommandId.Font:
          return CommandCodes.FontCode;
      }
      // Ids without a code map to a space, which ParseCommand does not accept.
      return ' ';
    }

    internal static void ParseIndexes(string selectorChild, out int parentIndex, out int selectedIndex, out string selector)
    {
      string[] items;

      selector = SplitSelector(ref selectorChild);
      items = selectorChild.Split(IndexSeparator);
      // "4,2|sel" gives selector "sel", parentIndex 4 and selectedIndex 2, while "4" alone sets
      // both indexes to 4; non-numeric text throws FormatException.
      parentIndex = int.Parse(items[0], CultureInfo.InvariantCulture);
      selectedIndex = parentIndex;

      if (items.Length > 1)
        selectedIndex = int.Parse(items[1], CultureInfo.InvariantCulture);
    }

    private static string SplitSelector(ref string value)
    {
      string selector = null;
      // Splits at the first '|', so any later '|' stays in the selector. An empty selector becomes
      // null, and input without a separator is left unchanged.
      int separator = value.IndexOf(SelectorSeparator);
      if (separator >= 0)
      {
        selector = value.Substring(separator + 1);
        if (selector.Length == 0)
          selector = null;
        value = value.Substring(0, separator);
      }
      return selector;
    }

    public static string ToCommandKey(ICommand command)
    {
      // Flags are tested in priority order and the first match wins: a selector uses its selected
      // sub-command index, a selector child its parent's ID, and a group its head index.
      if ((command.Style & CommandStyles.Selector) != 0)
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", new object[] { command.ID, command.SubCommands.SelectedIndex });
      else if ((command.Style & CommandStyles.SelectorChild) != 0)
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", new object[] { command.Commands.GetCommandFromIndex(command.ParentIndex).ID, command.ID });
      else if ((command.Style & CommandStyles.Group) != 0)
      {
        int selectedIndex;
        int headIndex = command.Commands.GetGroupHead(command, out selectedIndex);
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", headIndex, selectedIndex);
      }
      else
        return string.Format(CultureInfo.InvariantCulture, "{0}", command.ID);
    }

    public static string BuildCommandData(string computedStyles, string href, string linkStyle, string linkClass, string data, string target)
    {
      if (data == null)
        data = string.Empty;
      // Produces "#styles|href|style|class|data|target"; string.Concat writes any null argument as
      // empty.
      return string.Concat(new object[] { LinkMarker, computedStyles, FieldSeparator, href, FieldSeparator, linkStyle, FieldSeparator, linkClass, FieldSeparator, data, FieldSeparator, target });
    }

    public static string BuildMarkedCommand(CommandId id, string argument)
    {
      // ExportData with "3,5|grid" gives "*D3,5|grid", the form ParseCommand reads back.
      return string.Concat(new object[] { CommandMarker, ToCommandCode(id), argument });
    }

    public static string BuildErrorMessage(Exception exception)
    {
      return string.Concat(new object[] { ErrorMarker, exception.Message });
    }

    static class CommandCodes
    {
      public const char ExportDataCode = 'D';
      public const char FontCode = 'F';
    }
  }
}
