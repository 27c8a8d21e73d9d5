/*
 * Turns a single command into client-side HTML and JavaScript: a hover-icon div, a clickable link,
 * and popup menu tables for its sub-commands. GetClickScript picks which ELDEVEX_ script function
 * a click calls, based on the command's sub-commands, its custom script and whether a context
 * object is present. RenderMenu recurses through throwaway child renderers that share clientId,
 * context object, script manager and the renderedMenus list, so each command's menu is written
 * once per list. Image URLs come either from an application-relative /UserCommands folder or from
 * embedded resources through ChartScripts.GetResourceUrl.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Globalization;

namespace DravoTec.WebForms
{
	#region Internal

	/// <summary>
	/// Most IUIObject members here return fixed values: GetCommandMenu gives -1, HitType gives
	/// Custom, ContextData gives null, MouseTrack gives false, and OnCommandEvent does nothing.
	/// </summary>
	internal class CommandRenderer : DravoTec.WebForms.Internal.IUIObject
	{
		DravoTec.WebForms.Internal.ICommand command;
		DravoTec.WebForms.Internal.ICommandCollection commands;
		/// <summary>
		/// Set only by the second constructor and reset to empty by RenderIconHover; when empty,
		/// the toolbar click script falls back to the element's own style position.
		/// </summary>
		Rectangle bounds;
		string clientId;
		DravoTec.WebForms.Internal.IUIObject contextObject;
		ClientScriptManager scriptManager;
		/// <summary>
		/// Shared by every child renderer created while rendering menus, so duplicate detection
		/// spans the whole menu tree; null turns duplicate detection off.
		/// </summary>
		List<DravoTec.WebForms.Internal.ICommand> renderedMenus;

		public CommandRenderer(string clientId, DravoTec.WebForms.Internal.ICommand command, DravoTec.WebForms.Internal.IUIObject contextObject, ClientScriptManager scriptManager, List<DravoTec.WebForms.Internal.ICommand> renderedMenus)
		{
			this.command = command;
			// Cached collection used by GetImageName for reserved-id checks and image lookups.
			commands = command.Commands;
			this.clientId = clientId;
			this.contextObject = contextObject;
			this.scriptManager = scriptManager;
			this.renderedMenus = renderedMenus;
		}

		/// <summary>
		/// Adds the on-page rectangle that the mouseover and anchored toolbar scripts pass to the
		/// client.
		/// </summary>
		public CommandRenderer(string clientId, DravoTec.WebForms.Internal.ICommand command, DravoTec.WebForms.Internal.IUIObject contextObject, Rectangle bounds, ClientScriptManager scriptManager, List<DravoTec.WebForms.Internal.ICommand> renderedMenus) :
			this(clientId, command, contextObject, scriptManager, renderedMenus)
		{
			this.bounds = bounds;
		}

		/// <summary>
		/// Name gives the command text, Title gives its serialized key; any other value gives null.
		/// </summary>
		public string GetString(DravoTec.WebForms.Internal.UIString stringType)
		{
			switch (stringType)
			{
				case DravoTec.WebForms.Internal.UIString.Name:
					return command.Text;
				case DravoTec.WebForms.Internal.UIString.Title:
					return CommandSerializer.ToCommandKey(command);
			}
			return null;
		}

		public object GetValue(DravoTec.WebForms.Internal.UIValue valueType)
		{
			switch (valueType)
			{
				case DravoTec.WebForms.Internal.UIValue.Link:
					// A highlighted command gets no link at all.
					if ((command.State & DravoTec.WebForms.Internal.CommandStates.Highlighted) != 0)
						return null;
					Link link = new Link(this, command.Commands.LinkHost, false);
					// Built as a toolbar click at level 0, so a command with sub-commands opens a
					// toolbar menu instead of sending the command.
					link.OnClick = GetClickScript(true, 0, false);
					link.Url = null;
					// Bounds are written unquoted; for clientId "c1", ID 5 and bounds
					// (10,20,24,24) this yields
					// ELDEVEX_ShowIconOver('c1','5',10,20,24,24,false,this).
					link.OnMouseOver = string.Format(
						CultureInfo.InvariantCulture,
						"ELDEVEX_ShowIconOver('{0}','{1}',{2},{3},{4},{5},false,this)",
						clientId,
						command.ID,
						bounds.X,
						bounds.Y,
						bounds.Width,
						bounds.Height
					);
					return link;
				default:
					return null;
			}
		}

		public int GetCommandMenu()
		{
			return -1;
		}

		public void OnCommandEvent(
			object sender,
			DravoTec.WebForms.Internal.CommandsEventArgs e,
			ref bool handled
		)
		{
		}

		public HitType HitType
		{
			get
			{
				return HitType.Custom;
			}
		}

		public object ContextData
		{
			get
			{
				return null;
			}
		}

		public bool MouseTrack(int x, int y)
		{
			return false;
		}

		/// <summary>
		/// Resolves single-child smart lists first, then checks in order: open a menu (unless
		/// ignoreSubCommands), call the command's own Script, send the command with its context
		/// key, or send it plainly. The last two pass GeneratePostBack as a true or false literal.
		/// </summary>
		string GetClickScript(bool toolbar, int level, bool ignoreSubCommands)
		{
			DravoTec.WebForms.Internal.ICommand target = ResolveCommand(command);
			if (!ignoreSubCommands && HasSubCommands(target))
			{
				if (toolbar)
				{
					// Non-empty bounds anchor the menu to a known rectangle; otherwise the client
					// reads position and size from the clicked element's style.
					if (!bounds.IsEmpty)
					{
						return string.Format(
							CultureInfo.InvariantCulture,
							"ELDEVEX_ShowToolbarMenu('{0}','{1}',{2},{3},{4},{5},false)",
							clientId,
							target.ID,
							bounds.X,
							bounds.Y,
							bounds.Width,
							bounds.Height
						);
					}
					return string.Format(
						CultureInfo.InvariantCulture,
						"ELDEVEX_ShowToolbarMenuAbsolute('{0}',this.style.left,this.style.top,this.style.width,this.style.height)",
						target.ID
					);
				}
				// Items inside a first-level menu are rendered at level 2, so they open as
				// submenus beside the element; level 0 or 1 opens a context menu at the bounds
				// origin.
				if (level > 1) {
					return string.Format(
						CultureInfo.InvariantCulture,
						"ELDEVEX_ShowSubMenu('{0}',this)",
						target.ID
					);
				} else {
					return string.Format(
						CultureInfo.InvariantCulture,
						"ELDEVEX_ShowContextMenu('{0}','{1}',{2},false)",
						target.ID,
						bounds.X,
						bounds.Y
					);
				}
			}
			// For Script "myFn" and ID 42 the result is myFn('42').
			if (target.Script != null) {
				return string.Format(
					CultureInfo.InvariantCulture,
					"{0}('{1}')",
					target.Script,
					target.ID
				);
			}
			// The context key is built from the context object and the target's link host, so the
			// client can tie the command to that object.
			if (contextObject != null) {
				return string.Format(
					CultureInfo.InvariantCulture,
					"ELDEVEX_SendCommandContext('{0}','{1}',{2})",
					CommandSerializer.ToCommandKey(target),
					Link.BuildKey(contextObject, target.Commands.LinkHost),
					target.GeneratePostBack ? "true" : "false"
				);
			}
			return string.Format(
				CultureInfo.InvariantCulture,
				"ELDEVEX_SendCommand('{0}',{1})",
				CommandSerializer.ToCommandKey(target),
				target.GeneratePostBack ? "true" : "false"
			);
		}

		/// <summary>
		/// The temporary renderer has no bounds and uses toolbar=false, so only the submenu,
		/// context-menu or send branches can result.
		/// </summary>
		string GetClickScript(DravoTec.WebForms.Internal.ICommand target, int level, bool ignoreSubCommands)
		{
			CommandRenderer renderer = new CommandRenderer(clientId, target, this.contextObject, this.scriptManager, this.renderedMenus);
			return renderer.GetClickScript(false, level, ignoreSubCommands);
		}

		/// <summary>
		/// Ids outside 29440–30207 inclusive are user images: id 100 under application path "/app"
		/// gives "/app/UserCommands/100.png", and a root path "/" is blanked to avoid "//". Ids
		/// inside the range are resources: unreserved ids use "img." plus the CommandId name, and
		/// reserved ids use the namespace of the command's DhtmlResourcesType plus ".res." plus its
		/// ImageName. resourceType stays null except in the reserved case.
		/// </summary>
		string GetImageName(int id, out Type resourceType, out bool isResource)
		{
			resourceType = null;
			if (id < 29440 || id > 30207) {
				isResource = false;
				string appPath = HttpContext.Current.Request.ApplicationPath;
				if (appPath == "/") {
					appPath = string.Empty;
				}
				return string.Concat(appPath, "/UserCommands/", id.ToString(CultureInfo.InvariantCulture), ".png");
			}
			isResource = true;
			if (!commands.IsReserved(id)) {
				return string.Concat("img.", ((CommandId)id).ToString());
			}
			DravoTec.WebForms.Internal.ICommand imageCommand = commands[id];
			resourceType = imageCommand.DhtmlResourcesType;
			return string.Concat(resourceType.Namespace, ".res.", imageCommand.ImageName);
		}

		/// <summary>
		/// Only resource names get ".png" appended; user image paths already end in it.
		/// </summary>
		string GetImageUrl(int id)
		{
			Type resourceType;
			bool isResource;
			string name = this.GetImageName(id, out resourceType, out isResource);
			if (isResource) {
				return DravoTec.WebForms.Internal.ChartScripts.GetResourceUrl(this.scriptManager, string.Format(CultureInfo.InvariantCulture, "{0}.png", name), resourceType);
			}
			return name;
		}

		/// <summary>
		/// Resource names get "-{index}.png" (index 3 gives "name-3.png"); user image paths ignore
		/// the index.
		/// </summary>
		string GetImageUrl(int id, int index)
		{
			Type resourceType;
			bool isResource;
			string name = this.GetImageName(id, out resourceType, out isResource);
			if (isResource) {
				return DravoTec.WebForms.Internal.ChartScripts.GetResourceUrl(this.scriptManager, string.Format(CultureInfo.InvariantCulture, "{0}-{1}.png", name, index), resourceType);
			}
			return name;
		}

		/// <summary>
		/// Takes a bare name such as "arrow.png" and prefixes "img." before resolving it.
		/// </summary>
		string GetImageUrl(string name)
		{
			return DravoTec.WebForms.Internal.ChartScripts.GetResourceUrl(this.scriptManager, "img." + name);
		}

		static bool HasSubCommands(DravoTec.WebForms.Internal.ICommand target)
		{
			return target.SubCommands != null && target.SubCommands.Count > 0;
		}

		/// <summary>
		/// A SmartList command with exactly one sub-command stands in for that child, recursively.
		/// </summary>
		DravoTec.WebForms.Internal.ICommand ResolveCommand(DravoTec.WebForms.Internal.ICommand target)
		{
			if ((target.Style & CommandStyles.SmartList) != 0 && target.SubCommands.Count == 1) {
				return ResolveCommand(target.Commands[target.SubCommands[0]]);
			}
			return target;
		}

		public void RenderIconHover(DravoTec.WebForms.Internal.OutputText output)
		{
			// Cleared so that click scripts later built by this renderer use the style-based
			// toolbar form.
			bounds = Rectangle.Empty;
			int imageId = command.ID;
			// A selector that is not a virtual list shows the image of its selected sub-command;
			// an index of -1 keeps the command's own image.
			if ((command.Style & CommandStyles.Selector) != 0 && (command.Style & CommandStyles.VirtualList) == 0) {
				int selectedIndex = command.SubCommands.SelectedIndex;
				if (selectedIndex >= 0) {
					imageId = command.SubCommands[selectedIndex];
				}
			}
			output.WriteLine(
				"<div id=\"SFXdiv-{0}\" onmouseout=\"ELDEVEX_HideIconOver()\" class=\"ELDEVEXIconHover\" oncontextmenu=\"return false\">",
				command.ID
			);
			// Shows the image unless ShowTextOnly is set; without an image, text is written unless
			// OwnerDraw is set, which leaves the div empty.
			if (command.ImageIndex >= 0 && (command.Style & CommandStyles.ShowTextOnly) == 0) {
				output.WriteLine("<img src=\"{0}\" border=\"0\" class=\"ELDEVEXIconHoverImg\"/>", GetImageUrl(imageId));
			} else if ((command.Style & CommandStyles.OwnerDraw) == 0) {
				output.WriteLine("<p>{0}</p>", command.Text);
			}
			output.WriteLine("</div>");
			// The hover's menu starts at level 1, so its items open submenus.
			if (HasSubCommands(command)) {
				RenderMenu(output, 1);
			}
		}

		public void RenderMenu(DravoTec.WebForms.Internal.ICommand target, DravoTec.WebForms.Internal.OutputText output, int level)
		{
			CommandRenderer renderer = new CommandRenderer(clientId, target, this.contextObject, this.scriptManager, this.renderedMenus);
			renderer.RenderMenu(output, level);
		}

		public void RenderMenu(DravoTec.WebForms.Internal.OutputText output, int level)
		{
			// The command is recorded before anything is written, so a command reachable twice, or
			// through a cycle, is rendered only once.
			if (this.renderedMenus != null) {
				if (this.renderedMenus.Contains(command)) {
					return;
				}
				this.renderedMenus.Add(command);
			}
			DravoTec.WebForms.Internal.ICommandCollection commandCollection = command.Commands;
			output.WriteLine("<!-- Menu {0} -->", command.Text);
			output.WriteLine("<div id=\"SFXdiv-menu{0}\" class=\"ELDEVEXMenuDiv\" oncontextmenu=\"return false;\">", command.ID);
			int itemCount = 0;
			int columns = 1;
			int itemWidth = 20;
			int itemHeight = 20;
			// Owner-drawn items take their size from OnMeasureItem minus 2; other items use 20×20.
			if ((command.Style & CommandStyles.OwnerDraw) != 0) {
				DravoTec.WebForms.Internal.MeasureItemCmdEventArgs measureArgs = new DravoTec.WebForms.Internal.MeasureItemCmdEventArgs(null, null, command.ID, 0);
				commandCollection.OnMeasureItem(measureArgs);
				itemWidth = measureArgs.ItemWidth - 2;
				itemHeight = measureArgs.ItemHeight - 2;
			}
			string tableClass;
			string cellClass;
			string cellOverClass;
			string cellWidth;
			bool showText;
			// Without PreferImage, items are a single text column. With it, items form an image
			// grid whose column count is the Height of the QueryNChildren size, or else the
			// ceiling of the square root of the sub-command count: 5 sub-commands give ceil(2.236)
			// = 3.
			if ((command.Style & CommandStyles.PreferImage) == 0) {
				tableClass = "ELDEVEXMenu";
				cellClass = "ELDEVEXMenuTd";
				cellOverClass = "ELDEVEXMenuTdOver";
				showText = true;
				cellWidth = "100%";
			} else {
				DravoTec.WebForms.Internal.CommandsEventArgs queryArgs = new DravoTec.WebForms.Internal.CommandsEventArgs(command.ID, -1);
				queryArgs.nNotify = DravoTec.WebForms.Internal.CommandEventNotify.QueryNChildren;
				commandCollection.OnCommandEvent(queryArgs);
				if (!queryArgs.size.IsEmpty) {
					columns = queryArgs.size.Height;
				} else {
					int subCommandCount = command.SubCommands.Count;
					columns = (int)Math.Ceiling(Math.Sqrt(subCommandCount));
				}
				tableClass = "ELDEVEXMenuNoText";
				cellClass = "ELDEVEXMenuTdNoText";
				cellOverClass = "ELDEVEXMenuTdNoTextOver";
				showText = false;
				cellWidth = itemWidth.ToString(CultureInfo.InvariantCulture);
			}
			output.WriteLine(" <table cellspacing=\"0\" cellpadding=\"0\" class=\"{0}\">", tableClass);
			DravoTec.WebForms.Internal.ISubCommandList subCommands = command.SubCommands;
			// In a virtual list each id is a sub-index drawn by the parent command itself, not a
			// separate command.
			bool isVirtual = subCommands.VirtualCount > 0;
			DravoTec.WebForms.Internal.RenderItemCmdEventArgs renderArgs = new DravoTec.WebForms.Internal.RenderItemCmdEventArgs();
			int position = 0;
			foreach (int id in subCommands) {
				// A separator row does not advance itemCount, though position still advances.
				if (id == -1) {
					output.WriteLine("  <tr height=\"1\">");
					output.WriteLine("   <td class=\"ELDEVEXMenuTdSeparator\"/>");
					output.WriteLine("  </tr>");
				} else {
					DravoTec.WebForms.Internal.ICommand item;
					string onClick;
					string image = null;
					if (!isVirtual) {
						item = commandCollection[id];
						onClick = GetClickScript(item, level + 1, false);
						if (item.ImageIndex >= 0) {
							image = string.Format(CultureInfo.InvariantCulture, "<img src=\"{0}\"/>", GetImageUrl(id));
						}
					} else {
						item = command;
						// SelectedIndex is set to this item's position before the click script is
						// built, so the script refers to the selected item.
						subCommands.SelectedIndex = position;
						onClick = GetClickScript(item, level + 1, true);
						renderArgs.InnerHtml = null;
						renderArgs.Index = command.ID;
						renderArgs.SubIndex = id;
						// A handler can supply InnerHtml as a format string whose {0} is filled
						// with the URL for ImageName; otherwise the indexed image for this
						// sub-index is used.
						commandCollection.OnRederItem(renderArgs);
						image = renderArgs.InnerHtml;
						if (image != null) {
							image = string.Format(CultureInfo.InvariantCulture, image, GetImageUrl(renderArgs.ImageName));
						} else {
							image = string.Format(CultureInfo.InvariantCulture, "<img src=\"{0}\"/>", GetImageUrl(command.ID, id));
						}
					}
					// Resolution happens after the click script is built; GetClickScript resolves
					// again on its own.
					item = ResolveCommand(item);
					// With 3 columns, rows open before items 0, 3 and 6 and close after items 2, 5
					// and 8.
					if (itemCount % columns == 0) {
						output.WriteLine("  <tr height=\"{0}\">", itemHeight);
					}
					string rowClass = "ELDEVEXMenuRow";
					// Titles get no click handler. Parents of submenus open them on both hover and
					// click. Disabled items only change style. Ordinary items hide third-level
					// menus on hover.
					if ((item.State & DravoTec.WebForms.Internal.CommandStates.MenuTitle) != 0) {
						output.WriteLine("   <td width=\"{0}\" class=\"ELDEVEXMenuTitle\">", cellWidth);
						rowClass = "ELDEVEXMenuRowTitle";
					} else if (!isVirtual && HasSubCommands(item)) {
						output.WriteLine(
							"   <td width=\"{0}\" class=\"{1}\" onclick=\"{3}\" onmouseover=\"this.className='{2}';{3}\" onmouseout=\"this.className='{1}'\">",
							cellWidth,
							cellClass,
							cellOverClass,
							onClick
						);
					} else if (!item.Enabled) {
						output.WriteLine(
							"   <td width=\"{0}\" class=\"ELDEVEXMenuTdDisabled\" onmouseover=\"this.className='ELDEVEXMenuTdOverDisabled'\" onmouseout=\"this.className='ELDEVEXMenuTdDisabled'\">",
							cellWidth
						);
					} else {
						output.WriteLine(
							"   <td width=\"{0}\" class=\"{1}\" onclick=\"{2}\" onmouseover=\"ELDEVEX_HideThirdLevelMenuDelayed('{4}');this.className='{3}'\" onmouseout=\"this.className='{1}'\">",
							cellWidth,
							cellClass,
							onClick,
							cellOverClass,
							command.ID
						);
					}
					if (showText) {
						this.RenderMenuItem(output, image, item.Text, HasSubCommands(item), rowClass);
					} else {
						output.WriteLine("    {0}", image);
					}
					output.WriteLine("   </td>");
					itemCount++;
					if (itemCount % columns == 0) {
						output.WriteLine("  </tr>");
					}
				}
				position++;
			}
			output.WriteLine(" </table>");
			output.WriteLine("</div>");
			// Virtual items have no child menus to emit.
			if (isVirtual) {
				return;
			}
			// Child menus are written after this menu's div, one level deeper, resolving smart
			// lists first so a collapsed child's own sub-commands get a menu.
			foreach (int id in subCommands) {
				if (id >= 0) {
					DravoTec.WebForms.Internal.ICommand child = this.ResolveCommand(commandCollection[id]);
					if (HasSubCommands(child)) {
						this.RenderMenu(child, output, level + 1);
					}
				}
			}
		}

		/// <summary>
		/// Lays an item out as a 24-wide image cell, a 10-wide spacer, the text, and a 30-wide
		/// right-aligned cell holding an arrow when a submenu exists.
		/// </summary>
		void RenderMenuItem(DravoTec.WebForms.Internal.OutputText output, string image, string text, bool hasSubMenu, string rowClass)
		{
			output.WriteLine("    <table cellpadding=\"0\" cellspacing=\"0\" class=\"{0}\">", rowClass);
			output.WriteLine("     <tr>");
			output.WriteLine("      <td width=\"24\" class=\"ELDEVEXMenuTdHeader\">");
			if (image != null) {
				output.WriteLine("        {0}", image);
			}
			output.WriteLine("      </td>");
			output.WriteLine("      <td width=\"10\"/>");
			output.Write("      <td>");
			output.Write(text);
			output.WriteLine("</td>");
			output.Write("      <td width=\"30\" align=\"right\">");
			if (hasSubMenu) {
				output.Write("<img src=\"{0}\"/>", GetImageUrl("arrow.png"));
			}
			output.WriteLine("</td>");
			output.WriteLine("     </tr>");
			output.WriteLine("    </table>");
		}

		#region Object override

		/// <summary>
		/// Two renderers are equal when they hold the same command reference, and the hash code
		/// matches by using the command's hash.
		/// </summary>
		public override bool Equals(object obj)
		{
			CommandRenderer other = obj as CommandRenderer;
			return other != null && other.command == command;
		}

		public override int GetHashCode()
		{
			return command.GetHashCode();
		}
		#endregion
	}
	#endregion
}
