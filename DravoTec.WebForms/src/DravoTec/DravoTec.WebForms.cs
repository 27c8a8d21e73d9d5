/*
 * Keeps a chart's command collection in step with the chart and carries out the commands users
 * pick. AttachChart wires the handler to the chart's command events. UpdateCommandStates reads the
 * chart's state and sets each command's Checked and Enabled flags for the parts named by the
 * repaint flags. On a command event, RouteCommand first offers the command to the chart's own
 * handlers, then ExecuteCommand changes the chart. OnMeasureItem and OnRenderItem size and draw
 * single items such as palette and color cells.
 */
namespace DravoTec {
	namespace WebForms {
		/// <summary>
		/// Commands are looked up by index, and an index is the command ID minus FirstCommandId, so
		/// ID 29440 is index 0 and 30207 is index 767.
		/// </summary>
		internal class ChartCommandHandler {
			internal const CommandId FirstSpecialCommand = (CommandId)29951;
			internal const CommandId SecondSpecialCommand = (CommandId)29952;
			private const int RotationStep = 15;
			private const int FirstCommandId = 29440;
			private const int LastCommandId = 30207;
			private const int LastBuiltInGallery = 20;
			private const int GalleryCommandBase = 29481;
			/// <summary>
			/// Stays null until AttachChart runs, so every other instance method needs AttachChart
			/// to be called first.
			/// </summary>
			private DravoTec.WebForms.Chart chart = null;
			private DravoTec.WebForms.Internal.IAmbient ambient;
			/// <summary>
			/// Compaction choices, picked by sub index. Index 0 means no compaction, and the other
			/// entries are the amounts passed to Data.Compact.
			/// </summary>
			private double[] compactSteps = {0, 1, 7, 30, 90, 365};
			internal ChartCommandHandler() {
			}
 			/// <summary>
 			/// Stores the owner both as the chart and as its IAmbient view, then subscribes to the
 			/// command, measure and render events of the chart's command collection.
 			/// </summary>
 			internal void AttachChart(DravoTec.WebForms.Chart owner) {
				chart = owner;
				this.ambient = owner;
				DravoTec.WebForms.Internal.ICommandCollection commands = chart.Commands;
				commands.CommandEvent += new DravoTec.WebForms.Internal.CommandEventHandler(this.OnCommandEvent2);
				commands.MeasureItem += new DravoTec.WebForms.Internal.MeasureItemCmdEventHandler(this.OnMeasureItem);
				this.AttachRenderItem(commands);
			}
			/// <summary>
			/// The six axis commands are handled as a run of consecutive IDs that starts at the
			/// grid command, so each id++ moves to the next one. The Y axis starts at AxisGrid and
			/// the X axis at AxisXGrid.
			/// </summary>
			internal void UpdateAxisCommands(DravoTec.WebForms.Internal.ICommandCollection commands, bool yAxis) {
				Axis axis;
				CommandId id;
				if (yAxis) {
					axis = chart.AxisY;
					id = CommandId.AxisGrid;
				}
				else {
					axis = chart.AxisX;
					id = CommandId.AxisXGrid;
				}
				// All six commands are enabled only when the current gallery type has the Axis
				// property.
				bool enabled = ((this.ambient.GlobalAttributes.typeProp & DravoTec.WebForms.Internal.GalleryProp.Axis) != 0);
				Command command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				command.Checked = axis.Grids.Major.Visible;
				command.Enabled = enabled;
				id++;
				command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				command.Checked = axis.Grids.Interlaced;
				command.Enabled = enabled;
				id++;
				command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				command.Checked = axis.Visible;
				command.Enabled = enabled;
				id++;
				command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				command.Checked = (axis.Style & AxisStyles.HideText) == 0;
				command.Enabled = enabled;
				id++;
				command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				// The vertical-labels command shows as checked for any label angle other than
				// zero.
				command.Checked = !(axis.LabelAngle == 0);
				command.Enabled = enabled;
				id++;
				command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				command.Checked = !((axis.Style & AxisStyles.Show2Levels) == 0);
				command.Enabled = enabled;
			}
			/// <summary>
			/// A null bar is passed when the chart would not serialize that bar, and IsBarVisible
			/// decides the result. The checked value it stores is also returned.
			/// </summary>
			internal static bool SetBarChecked(DravoTec.WebForms.Internal.ICommandCollection commands, DravoTec.WebForms.Internal.IDockableBar bar, CommandId id) {
				Command command = commands.GetCommandFromIndex((int)id - FirstCommandId);
				return command.Checked = DravoTec.WebForms.Internal.ToolBarBuilder.IsBarVisible(bar);
			}
			/// <summary>
			/// Each flag bit refreshes its own group of commands, so a caller sets only the bits
			/// for what changed. Nothing is done unless the chart reports that its commands should
			/// be serialized.
			/// </summary>
			internal void UpdateCommandStates(DravoTec.WebForms.Internal.RepaintFlags flags) {
				DravoTec.WebForms.Internal.ICommandCollection commands;
				if (chart.ShouldSerializeCommands())
					commands = chart.Commands;
				else
					return;
				Command command;
				if ((flags & DravoTec.WebForms.Internal.RepaintFlags.Gallery) != 0) {
					Gallery gallery = this.ambient.GlobalAttributes.gallery;
					// A gallery number above 20 is taken as a command ID and searched for by ID.
					// If it is not found (index -1), no command is checked.
					if ((int)gallery > LastBuiltInGallery) {
						int index = commands.GetCommandIndexFromID((int)gallery);
						if (index != -1)
							command = commands.GetCommandFromIndex(index);
						else
							command = null;
					}
					else
						command = DravoTec.WebForms.Internal.ToolBarBuilder.GetGalleryCommand(commands, gallery);
					if (command != null) {
						command.Checked = true;
					}
				}
				// Computed once here and used both by the Commands group and by the zoom update at
				// the end.
				bool hasAxes = !((this.ambient.GlobalAttributes.typeProp & DravoTec.WebForms.Internal.GalleryProp.Axis) == 0);
				if ((flags & DravoTec.WebForms.Internal.RepaintFlags.Commands) != 0) {
					// Fixed indexes stand for specific commands, such as the fonts, clipboard and
					// print commands that follow.
					command = commands.GetCommandFromIndex(25);
					command.Enabled = chart.IsAllowed(AllowChanges.Fonts);
					bool allowed = chart.IsAllowed(AllowChanges.Clipboard);
					command = commands.GetCommandFromIndex(17);
					command.Enabled = allowed;
					allowed = chart.IsAllowed(AllowChanges.Print);
					command = commands.GetCommandFromIndex(2);
					command.Enabled = allowed;
					command = commands.GetCommandFromIndex(3);
					command.Enabled = allowed;
					command = commands.GetCommandFromIndex(104);
					command.Enabled = allowed;
					command = commands.GetCommandFromIndex(4);
					command.Enabled = allowed;
					// Radio-style groups: the enum value is added to the group's first index. For
					// example, a Stacked value of 1 checks index 62. Only the selected item is set
					// to true here.
					command = commands.GetCommandFromIndex(61 + (int)chart.AllSeries.Stacked);
					command.Checked = true;
					command = commands.GetCommandFromIndex(64 + (int)chart.AxesStyle);
					command.Checked = true;
					command = commands.GetCommandFromIndex(68 + (int)this.ambient.GlobalAttributes.fillMode);
					command.Checked = true;
					command = commands.GetCommandFromIndex(77);
					command.Checked = chart.Antialiasing;
					command = commands.GetCommandFromIndex(82);
					command.Enabled = hasAxes;
					command = commands.GetCommandFromIndex(95);
					command.Enabled = hasAxes;
					command = commands.GetCommandFromIndex(26);
					command.Checked = this.ambient.GlobalAttributes.pointLabels.visible;
					SetBarChecked(commands, chart.ShouldSerializeToolBar() ? chart.ToolBar : null, CommandId.ToolBar);
					SetBarChecked(commands, chart.ShouldSerializeMenuBar() ? chart.MenuBar : null, CommandId.MenuBar);
					SetBarChecked(commands, chart.ShouldSerializeDataGrid() ? chart.DataGrid : null, CommandId.DataGrid);
					SetBarChecked(commands, chart.ShouldSerializeLegendBox() ? chart.LegendBox : null, CommandId.LegendBox);
					command = commands.GetCommandFromIndex(10);
					// Title editing needs the Titles permission, and also either no titles or a
					// first title that is not rich text.
					command.Enabled = chart.IsAllowed(AllowChanges.Titles) && (chart.Titles.Count == 0 || !chart.Titles[0].RichText);
					command = commands.GetCommandFromIndex(97);
					((DravoTec.WebForms.Internal.ICommand)command).State = DravoTec.WebForms.Internal.CommandStates.Disabled;
					command = commands.GetCommandFromIndex(98);
					((DravoTec.WebForms.Internal.ICommand)command).State = DravoTec.WebForms.Internal.CommandStates.Disabled;
				}
				if ((flags & DravoTec.WebForms.Internal.RepaintFlags.RecalcAxes) != 0) {
					this.UpdateAxisCommands(commands, true);
					this.UpdateAxisCommands(commands, false);
					// Only date-formatted X labels get a compaction choice checked. The loop picks
					// the first step at least as large as Data.CompactedBy. For example, 10 picks
					// 30 at index 3, which checks command index 122. A value above 365 matches
					// nothing, so selected stays 0.
					if (chart.AxisX.LabelsFormat.IsDate) {
						double compactedBy = chart.Data.CompactedBy;
						int selected = 0;
						int i = 0;
						for (; i < compactSteps.Length; i++) {
							if (compactSteps[i] >= compactedBy) {
								selected = i;
								break;
							}
						}
						command = commands.GetCommandFromIndex(119 + selected);
						command.Checked = true;
					}
				}
				if ((flags & DravoTec.WebForms.Internal.RepaintFlags.View3DProps) != 0) {
					bool view3D = chart.View3D.Enabled;
					command = commands.GetCommandFromIndex(5);
					command.Checked = view3D;
					command.Enabled = ((this.ambient.GlobalAttributes.typeProp & DravoTec.WebForms.Internal.GalleryProp.No3D) == 0)
						&& chart.IsAllowed(AllowChanges.View3D);
					// Rotation needs 3D on, the Rotate permission, and a gallery without No3D or
					// No3DView. Index 81 toggles rotation.
					bool canRotate = view3D && chart.IsAllowed(AllowChanges.Rotate)
						&& ((this.ambient.GlobalAttributes.typeProp &
						(DravoTec.WebForms.Internal.GalleryProp.No3D | DravoTec.WebForms.Internal.GalleryProp.No3DView)) == 0);
					command = commands.GetCommandFromIndex(81);
					command.Enabled = canRotate;
					command.Checked = chart.View3D.Rotated;
					// Indexes 80 and 79 also need the view to already be rotated.
					canRotate = canRotate && chart.View3D.Rotated;
					command = commands.GetCommandFromIndex(80);
					command.Enabled = canRotate;
					command = commands.GetCommandFromIndex(79);
					command.Enabled = canRotate;
					command = commands.GetCommandFromIndex(7);
					command.Checked = chart.View3D.Cluster;
					// Cluster can only be toggled in 3D, and only when the gallery neither forces
					// nor forbids clustering.
					command.Enabled = view3D
						&& (this.ambient.GlobalAttributes.typeProp &
						(DravoTec.WebForms.Internal.GalleryProp.MustCluster | DravoTec.WebForms.Internal.GalleryProp.NoCluster)) == 0;
				}
				// Zoom depends on both the axis state and the 3D rotation, so it is refreshed when
				// either of those flag groups is set. A rotated view always disables it.
				if ((flags & (DravoTec.WebForms.Internal.RepaintFlags.View3DProps | DravoTec.WebForms.Internal.RepaintFlags.Commands)) != 0) {
					command = commands.GetCommandFromIndex(8);
					command.Enabled = (hasAxes
						|| (this.ambient.GlobalAttributes.typeProp & DravoTec.WebForms.Internal.GalleryProp.ForcesZoom) != 0)
						&& !chart.View3D.Rotated;
					command.Checked = chart.Zoom;
				}
			}
			/// <summary>
			/// Returns true when the chart's own handlers consumed the command. In that case
			/// OnCommandEvent2 stops and the chart is not notified.
			/// </summary>
			internal bool RouteCommand(DravoTec.WebForms.Internal.CommandsEventArgs args, out bool notify) {
				notify = true;
				// Non-click notifications such as RenderSize and ItemCount return false with
				// notify cleared. They still reach ExecuteCommand, but without resetting the
				// default state and without a change notification.
				if (args.nNotify != DravoTec.WebForms.Internal.CommandEventNotify.Click) {
					notify = false;
					return false;
				}
				if (args.nID <= LastCommandId) {
					CommandUIEventArgs uiArgs = new CommandUIEventArgs((int) (args.nID), args.nID2, (DravoTec.WebForms.Internal.IHitTestElement) args.uiObject);
					// IDs below the internal range are user commands and are always treated as
					// consumed. Internal IDs are consumed only if a handler sets Handled.
					if (args.nID < FirstCommandId) {
						chart.OnUserCommand(uiArgs);
						return true;
					}
					chart.OnInternalCommand(uiArgs);
					if (uiArgs.Handled)
						return true;
				}
				// Reached for IDs above 30207 and for internal commands left unhandled, before
				// falling back to built-in handling.
				chart.InitializeDefaultState();
				return false;
			}
			internal void OnCommandEvent2 (object sender, DravoTec.WebForms.Internal.CommandsEventArgs args) {
				bool notify;
				DravoTec.WebForms.Internal.IUIObject uiObject = args.uiObject;
				if (RouteCommand(args, out notify)) {
					return;
				}
				// Commands with no UI object, or aimed at the draw window, run directly. Any other
				// object gets the event first and must set bContinue for the built-in handling to
				// run as well.
				if (uiObject == null || uiObject == chart.DrawWindow) {
					ExecuteCommand(sender, args, ref notify);
				}
				else {
					args.bContinue = false;
					uiObject.OnCommandEvent(sender, args, ref notify);
					if (args.bContinue)
						ExecuteCommand(sender, args, ref notify);
				}
				// notify can be cleared by RouteCommand, by the target object, or by
				// ExecuteCommand (for example, after saving personalization).
				if (notify)
					chart.RaiseChangedByUser();
			}
			/// <summary>
			/// Most cases flip a boolean property of the chart. The choice commands take their
			/// value from args.nID2 (the sub index).
			/// </summary>
			internal void ExecuteCommand(object sender, DravoTec.WebForms.Internal.CommandsEventArgs args, ref bool notify) {
				CommandId id = (CommandId)args.nID;
				int subIndex = args.nID2;
				int angle;
				string[] paletteNames;
				DravoTec.WebForms.Internal.CommandEventNotify eventNotify;
				switch (id) {
					case CommandId.ToolBar :
						chart.ToolBar.Visible = !chart.ToolBar.Visible;
						break;
					case CommandId.MenuBar :
						chart.MenuBar.Visible = !chart.MenuBar.Visible;
						break;
					case CommandId.DataGrid :
						chart.DataGrid.Visible = !chart.DataGrid.Visible;
						break;
					case CommandId.LegendBox :
						chart.LegendBox.Visible = !chart.LegendBox.Visible;
						break;
					case CommandId.Show3D :
						chart.View3D.Enabled = !chart.View3D.Enabled;
						break;
					case CommandId.View3D :
						chart.View3D.Rotated = !chart.View3D.Rotated;
						break;
					case CommandId.Cluster :
						chart.View3D.Cluster = !chart.View3D.Cluster;
						break;
					case CommandId.Zoom :
						chart.Zoom = !chart.Zoom;
						break;
					case CommandId.Zoom100 :
						chart.Zoom = false;
						break;
					case CommandId.Zoom150 :
						chart.ZoomToPercentage(150);
						break;
					case CommandId.Zoom200 :
						chart.ZoomToPercentage(200);
						break;
					case CommandId.Zoom400 :
						chart.ZoomToPercentage(400);
						break;
					case CommandId.Color :
						// Color, Gallery and PaletteSelector also receive non-click notifications,
						// so they change the chart only on Click.
						if (args.nNotify == DravoTec.WebForms.Internal.CommandEventNotify.Click)
							chart.BackColor = ambient.GetPaletteColor(subIndex);
						break;
					case CommandId.Gallery :
						if (args.nNotify == DravoTec.WebForms.Internal.CommandEventNotify.Click)
							chart.SetGalleryForSeries(-1, subIndex);
						break;
					case CommandId.Line :
						// The sub index is an offset from GalleryCommandBase. For example, sub
						// index 2 selects gallery 29483.
						chart.SetGalleryForSeries(-1, GalleryCommandBase + subIndex);
						break;
					case CommandId.StackedNo :
						chart.AllSeries.Stacked = (Stacked) subIndex;
						break;
					// Uses the same compactSteps table that UpdateCommandStates searches when it
					// checks the current choice.
					case CommandId.CompactNone :
						if (subIndex == 0)
							chart.Data.UndoCompact();
						else
							chart.Data.Compact(compactSteps[subIndex]);
						break;
					case CommandId.SavePersonalized :
						chart.Personalize.Save();
						// Saving does not count as a user change, so RaiseChangedByUser is
						// skipped.
						notify = false;
						break;
					case CommandId.LoadPersonalized :
						chart.Personalize.Load();
						break;
					case CommandId.RestoreDefaults :
						chart.Personalize.RestoreDefault();
						break;
					case CommandId.EditTitle :
						break;
					case CommandId.RotateX :
						angle = chart.View3D.AngleX;
						// IsRotationReversed returns false, so only the increasing branch runs.
						// Angle X climbs by 15 until it reaches exactly 90 and then jumps to 270.
						// For example: 75 → 90 → 270 → 285.
						if (IsRotationReversed()) {
							if (angle == 270)
								angle = 90;
							else
								angle -= RotationStep;
						}
						else {
							if (angle == 90)
								angle = 270;
							else
								angle += RotationStep;
						}
						chart.View3D.AngleX = angle;
						break;
					case CommandId.RotateY :
						angle = chart.View3D.AngleY;
						if (IsRotationReversed())
							angle -= RotationStep;
						else
							angle += RotationStep;
						chart.View3D.AngleY = angle;
						break;
					case CommandId.AxesNone :
						chart.AxesStyle = (AxesStyle) subIndex;
						break;
					case CommandId.AxesSettings :
						break;
					case CommandId.AxisGrid :
					case CommandId.AxisInterlaced :
					case CommandId.AxisVisible :
					case CommandId.AxisShowLabels :
					case CommandId.AxisVertical :
					case CommandId.Axis2Levels :
						((DravoTec.WebForms.Internal.IUIObject)chart.AxisY).OnCommandEvent(sender, args, ref notify);
						break;
					case CommandId.AxisXGrid :
					case CommandId.AxisXInterlaced :
					case CommandId.AxisXVisible :
					case CommandId.AxisXShowLabels :
					case CommandId.AxisXVertical :
					case CommandId.AxisX2Levels :
						// Maps an X-axis ID onto the matching Y-axis ID by its offset, so the X
						// axis receives AxisGrid…Axis2Levels IDs. For example, AxisXInterlaced
						// becomes AxisInterlaced. The change to args.nID is still visible to the
						// caller afterwards.
						args.nID = (int)id - (int)CommandId.AxisXGrid + (int)CommandId.AxisGrid;
						((DravoTec.WebForms.Internal.IUIObject)chart.AxisX).OnCommandEvent(sender, args, ref notify);
						break;
					case CommandId.PointLabels :
						chart.AllSeries.PointLabels.Visible = !chart.AllSeries.PointLabels.Visible;
						break;
					case CommandId.FillModeSolid :
						chart.AllSeries.FillMode = (FillMode) subIndex;
						break;
					case CommandId.Antialiasing :
						chart.Antialiasing = !chart.Antialiasing;
						break;
					case CommandId.PaletteSelector :
						paletteNames = ((DravoTec.WebForms.Internal.IContainerX)chart).PaletteNames;
						eventNotify = args.nNotify;
						// Click picks the palette named at the sub index. RenderSize reports a
						// grid of the palette count by 1. ItemCount returns the count in nID2.
						if (eventNotify == DravoTec.WebForms.Internal.CommandEventNotify.Click) {
							chart.Palette = paletteNames[subIndex];
						}
						else if (eventNotify == DravoTec.WebForms.Internal.CommandEventNotify.RenderSize) {
							args.size = new System.Drawing.Size(paletteNames.Length,1);
						}
						else if (eventNotify == DravoTec.WebForms.Internal.CommandEventNotify.ItemCount) {
							args.nID2 = paletteNames.Length;
						}
						break;
				}
			}
			/// <summary>
			/// Sets a size only for the palette selector: 90 by 20 logical units, turned into
			/// screen units. Other items keep their default size.
			/// </summary>
			internal void OnMeasureItem(object sender,DravoTec.WebForms.Internal.MeasureItemCmdEventArgs args) {
				CommandId id = (CommandId) args.Index;
				if (id != CommandId.PaletteSelector)
					return;
				args.ItemWidth = DravoTec.WebForms.Internal.ScaleInfoBase.LogicalToScreen(90);
				args.ItemHeight = DravoTec.WebForms.Internal.ScaleInfoBase.LogicalToScreen(20);
			}
			private void AttachRenderItem (DravoTec.WebForms.Internal.ICommandCollection commands) {
				commands.RenderItem += new DravoTec.WebForms.Internal.RenderItemCmdEventHandler(this.OnRenderItem);
			}
			/// <summary>
			/// Returns false, so both rotation commands always step angles upward.
			/// </summary>
			private bool IsRotationReversed() {
				return false;
			}
			/// <summary>
			/// The color commands render as an HTML table cell filled with a palette color. Other
			/// commands are left to default rendering.
			/// </summary>
			internal void OnRenderItem (object sender,DravoTec.WebForms.Internal.RenderItemCmdEventArgs args) {
				CommandId id = (CommandId) args.Index;
				switch (id) {
					case CommandId.Color :
					case CommandId.TextColor :
					case CommandId.ColorSelector :
					case CommandId.ColorCombo :
						int colorIndex;
						DravoTec.WebForms.Internal.IAmbient source = ambient;
						// A negative sub index falls back to palette color 0.
						if (args.SubIndex < 0)
							colorIndex = 0;
						else
							colorIndex = args.SubIndex;
						System.Drawing.Color color = source.GetPaletteColor(colorIndex);
						// ToArgb() & 0xFFFFFF drops the alpha byte, and x6 writes six hex digits,
						// so an opaque red gives "#ff0000". The doubled braces leave a literal {0}
						// in the img src.
						args.InnerHtml = string.Format(
							System.Globalization.CultureInfo.InvariantCulture,
							"<table width=\"100%\" height=\"100%\"><tr><td bgcolor=\"#{0:x6}\" class=\"ELDEVEXTdColorCell\"><img src=\"{{0}}\"/></td></tr></table>",
							color.ToArgb() & 0xFFFFFF);
						args.ImageName = "spacer.gif";
						break;
					case CommandId.PaletteSelector :
						break;
					default :
						break;
				}
			}
		}
	}
}
