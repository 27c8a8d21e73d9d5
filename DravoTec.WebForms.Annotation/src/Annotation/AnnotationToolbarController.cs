/*
 * Connects an annotation toolbar and its command collection to an Annotations owner and to an
 * optional IContainerX host. The constructor builds the commands and then the toolbar items from
 * them, and SerializeState may later swap in a persisted toolbar and rebuild both. Toolbar and
 * menu commands go through OnInternalCommandEvent, which first passes each one to the owner's user
 * or internal handlers and then applies what is left to annotations.List. AttachToContainer and
 * DetachFromContainer add and remove the bar and the show/hide menu entry made by
 * AddToolbarCommand. The shared ID field links these steps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using DravoTec.WebForms.Internal;
using WinForms = System.Windows.Forms;
namespace DravoTec.WebForms.Annotation
{
	#region class AnnotationToolbarController
	internal class AnnotationToolbarController
	{
		#region fields
		/// <summary>
		/// Built by Init and possibly replaced by SerializeState, so callers should read it through
		/// the ToolBar property each time.
		/// </summary>
		ToolBar				toolBar;
		CommandCollection	commands;
		Annotations			annotations;
		IContainerX			container;
		/// <summary>
		/// Id of the show/hide menu command made by AddToolbarCommand; 0 means there is none, so
		/// AttachToContainer does not try to sync its check mark.
		/// </summary>
		int					ID = 0;
		// annotation types created by the "new object" commands, indexed by sub command
		Type[]				buttonMap = new Type[]
		{
			null,
			typeof(AnnotationRectangle),
			typeof(AnnotationCircle),
			typeof(AnnotationArrow),
			typeof(AnnotationArc),
			typeof(AnnotationPicture),
			typeof(AnnotationText),
			typeof(AnnotationBalloon),
			typeof(AnnotationPolygon)
		};
		#endregion
		#region ctor & dtor
		public AnnotationToolbarController(Annotations an)
		{
			annotations = an;
			// Init must run first, because InitCommands reads annotations to load its resources.
			Init();
			ID = 0;
		}
		#endregion
		#region properties
		internal ToolBar ToolBar
		{ get { return toolBar; } }
		internal CommandCollection Commands
		{ get { return commands; } }
		#endregion
		#region persistence
		/// <summary>
		/// Serialize may return a different toolbar instance, so the field is reassigned before
		/// anything else uses it. A window pass returns before the toolbar is rebuilt or the
		/// visibility handler is hooked.
		/// </summary>
		internal void SerializeState(bool window, IPersistBase ser)
		{
			toolBar = (ToolBar)ser.Serialize("ToolBar", toolBar, null, 0);
			if (window)
				return;
			if (toolBar == null)
				return;
			// A toolbar without items takes its commands from the toolbar itself. It runs
			// InitCommands again when bit 0 of the flags is clear or the collection has changed,
			// and then lays the buttons out again.
			if (!((IToolBar)toolBar).HasItems)
			{
				CommandCollection previous = commands;
				commands = toolBar.Commands;
				if (commands != null)
				{
					if (((int)ser.Flags & 1) == 0 || previous != commands)
						InitCommands();
				}
				InitToolBar();
			}
			// hook persisted ui
			toolBar.VisibleChanged += new EventHandler(tool_OnVisible);
		}
		#endregion
		#region construction
		internal void Shutdown()
		{
			DetachFromContainer();
			if (commands != null)
				commands.Dispose();
		}
		/// <summary>
		/// The commands must exist and be assigned to the toolbar before InitToolBar, since the
		/// button layout refers to command ids. The toolbar starts hidden.
		/// </summary>
		void Init()
		{
			commands = new CommandCollection();
			InitCommands();
			toolBar = new ToolBar();
			IToolBar bar = toolBar;
			bar.Commands = commands;
			InitToolBar();
			toolBar.Visible = false;
			toolBar.VisibleChanged += new EventHandler(tool_OnVisible);
		}
		/// <summary>
		/// Only showing the toolbar turns EnableUI on. Hiding it leaves EnableUI as it was.
		/// </summary>
		void tool_OnVisible(object sender, EventArgs e)
		{
			if (toolBar.Visible)
			{
				annotations.EnableUI = true;
			}
		}
		// create the commands
		void InitCommands()
		{
			((ICommandCollection)commands).CommandEvent += new CommandEventHandler(OnInternalCommandEvent);

			ResourceSet rs = annotations.LoadResourceSet("Commands", null);

			ICommandCollection cmds = commands;

			// Sets up the collection from the resource set, with 16 and the id range starting at
			// 25856, and links it to the current container if that container implements ILinkHost.
			cmds.Init(rs, 16, 25856, 26112, 26111, container as ILinkHost);

			cmds.DrawItem += new DrawItemCmdEventHandler(OnDrawItem);
			cmds.MeasureItem += new MeasureItemCmdEventHandler(OnMeasureItem);
			cmds.Interactive = false; // this own tooltip drawn
		}

		// create the toolbar
		void InitToolBar()
		{
			// Button command ids in display order; each -1 entry marks a separator between groups.
			int[] toolbarConfig = new int[]
			                          	{
			                          		25856, 25857, 25858, 25859, 25860, 25861, 25862, 25863, 25864, -1,
			                          		25865, 25866, -1, 25870, 25871, -1, 25872, 25873, -1,
			                          		25874, 25875, 25876, 25877
			                          	};
			((IToolBar)toolBar).Init(toolbarConfig);
		}
		/// <summary>
		/// Add commands to a menu
		/// </summary>
		internal void AddToolbarCommand(CommandCollection cmds)
		{
			// Reserves one fresh id in the host's collection for a checkable show/hide entry and
			// adds it under menu command 29478. Its check state starts in step with the toolbar.
			ICommandCollection icmds = cmds;
			ID = icmds.ReserveCommands(1);
			Command cmd = new Command(ID);
			cmds.Add(cmd);
			cmd.Text = annotations.GetLocalizedString("Toolbar");
			cmd.Style = (CommandStyles)1;
			cmd.ImageIndex = -1;
			cmd.Checked = toolBar.Visible;

			Command menu = cmds[29478];
			menu.SubCommands.Add(ID);

			icmds.CommandEvent += new CommandEventHandler(OnToggleCommand);
		}
		// add the toolbar to a ContainerX
		internal void AttachToContainer(IContainerX cox)
		{
			// When DelayedInit reports true, the bar receives BarEvent 2 before it is added to the
			// container.
			if (((ICommandCollection)commands).DelayedInit(true))
				((IDockableBar)toolBar).BarEvent((BarEvent)2, null);
			container = cox;
			container.AddBar(toolBar, false);
			if (ID != 0)
			{
				// Puts the menu check mark back in step with the toolbar's visibility, because it
				// may have changed while detached.
				cox.Commands[ID].Checked = toolBar.Visible;
			}
			RefreshLayout();
		}
		internal void DetachFromContainer()
		{
			if (container == null)
				return;
			// remove command id
			CommandCollection cmds = container.Commands;
			ICommandCollection icmds = cmds;
			// IgnoreDirty is turned on while the menu entry and the bar are removed, and its
			// earlier value is restored afterwards.
			bool fSaveDirty = icmds.IgnoreDirty;
			icmds.IgnoreDirty = true;
			Command menu = cmds[29478];
			int index = menu.SubCommands.IndexOf(ID);
			if (index >= 0)
				menu.SubCommands.RemoveAt(index);
			container.RemoveBar(toolBar);
			icmds.IgnoreDirty = fSaveDirty;
			container = null;
			icmds.CommandEvent -= new CommandEventHandler(OnToggleCommand);
			// Clearing ID stops AttachToContainer from touching a command that is no longer in the
			// menu.
			ID = 0;
		}
		// the toolbar menu command was selected
		internal void OnToggleCommand(Object sender, CommandsEventArgs e)
		{
			// Reacts only to notification 0 for its own id and flips the toolbar's visibility.
			if (e.nNotify == (CommandEventNotify)0 && e.nID == ID)
				toolBar.Visible = !toolBar.Visible;
		}
		#endregion
		#region command event handling
		// forward annotation commands to the user, returns false when handled
		bool ForwardCommands(CommandsEventArgs e)
		{
			int command;
			AnnotationCommandEventArgs ev;
			if (e.nNotify != (CommandEventNotify)0)
				return true;
			command = e.nID;
			if (e.nID2 > 0)
				command += e.nID2;
			ev = new AnnotationCommandEventArgs(command);
			// Ids below 25856, the start of this collection's range, belong to the user and always
			// stop here. Internal ids go on only if the owner left isHandled false.
			if (e.nID < 25856)
			{
				annotations.OnUserCommand(ev);
				return false; // stop here
			}
			annotations.OnInternalCommand(ev);
			if (!ev.isHandled)
				return true;
			return false;
		}
		// main command handler
		void OnInternalCommandEvent(Object sender, CommandsEventArgs e)
		{
			// A null sender skips forwarding, so the built-in handling below runs directly.
			if (sender != null && !ForwardCommands(e))
				return;
			AnnCommandID id = (AnnCommandID)e.nID;
			switch (id)
			{
				case AnnCommandID.FirstCommand:
					// nID2 picks the type from buttonMap; for example sub command 1 selects
					// AnnotationRectangle.
					annotations.List.AnnotationType = buttonMap[e.nID2];
					return;
				case AnnCommandID.FillColor:
				case AnnCommandID.BorderColor:
					if (e.nNotify == (CommandEventNotify)0)
						annotations.List.SetPaletteColor(e.nID2, e.nID == 25865);
					return;
				case AnnCommandID.Cut:
					annotations.List.CopyToClipboard();
					annotations.List.DeleteSelection();
					annotations.OnSelectionDeleted(System.EventArgs.Empty);
					RefreshLayout();
					return;
				case AnnCommandID.Copy:
					annotations.List.CopyToClipboard();
					RefreshLayout();
					PasteEnabled();
					return;
				case AnnCommandID.Paste:
					if (!PasteEnabled())
						return;
					annotations.List.PasteFromClipboard();
					annotations.OnSelectionChanged(System.EventArgs.Empty);
					RefreshLayout();
					return;
				case AnnCommandID.BringToFront:
					annotations.List.SyncListWithSelection();
					return;
				case AnnCommandID.SendToBack:
					annotations.List.SyncSelectionWithList();
					return;
				case AnnCommandID.Group:
					annotations.List.GroupSelection();
					annotations.OnSelectionChanged(System.EventArgs.Empty);
					RefreshLayout();
					return;
				case AnnCommandID.Ungroup:
					annotations.List.UngroupSelection();
					annotations.OnSelectionChanged(System.EventArgs.Empty);
					RefreshLayout();
					return;
				case AnnCommandID.FlipVertical:
					// ResetSelection(true) and ResetSelection(false) bracket the change to the
					// selection; the flip and rotate cases below use the same order.
					annotations.List.ResetSelection(true);
					annotations.List.Selection.ApplyFlag(false, -1);
					annotations.List.ResetSelection(false);
					return;
				case AnnCommandID.FlipHorizontal:
					annotations.List.ResetSelection(true);
					annotations.List.Selection.ApplyFlag(true, -1);
					annotations.List.ResetSelection(false);
					return;
				case AnnCommandID.RotateRight:
					annotations.List.ResetSelection(true);
					annotations.List.Selection.ApplyAtPoint(true, Point.Empty);
					annotations.List.ResetSelection(false);
					return;
				case AnnCommandID.RotateLeft:
					annotations.List.ResetSelection(true);
					annotations.List.Selection.ApplyAtPoint(false, Point.Empty);
					annotations.List.ResetSelection(false);
					return;
				case AnnCommandID.Detach:
					annotations.List.Selection.ApplyAttachMode((AttachMode)e.nID2);
					return;
				case AnnCommandID.Lock:
				{
					// Picks DragState 2 or 3 for the selection, depending on whether command 25882
					// is checked.
					DragState state = (DragState)(commands[25882].Checked ? 2 : 3);
					annotations.List.Selection.SetAttribute(StdAttr.Enable, 0, state);
					RefreshLayout();
					return;
				}
				case AnnCommandID.Delete:
					annotations.List.DeleteSelection();
					annotations.OnSelectionDeleted(System.EventArgs.Empty);
					RefreshLayout();
					return;
				case AnnCommandID.BorderWidth:
					if (e.nNotify == (CommandEventNotify)0)
					{
						// Sub index 0 sets a border width of 1, the same width DrawLineSample uses
						// to draw that entry.
						annotations.List.Selection.SetAttribute(StdAttr.BorderWidth, 0, (object)(e.nID2 + 1));
						annotations.List.ResetSelection(true);
					}
					else if (e.nNotify == (CommandEventNotify)1)
					{
						e.size = new Size(5, 1);
					}
					return;
				case AnnCommandID.BorderStyle:
					if (e.nNotify == (CommandEventNotify)0)
					{
						// nID2 is taken as a DashStyle value, so 0 is Solid and 1 is Dash.
						annotations.List.Selection.SetAttribute(StdAttr.BorderStyle, 0, (DashStyle)e.nID2);
						annotations.List.ResetSelection(true);
					}
					else if (e.nNotify == (CommandEventNotify)1)
					{
						e.size = new Size(5, 1);
					}
					return;
				case AnnCommandID.ChangeFont:
				{
					try
					{
					// Any exception, such as an empty selection or a first item that is not
					// AnnotationText, is caught below and the command ends without a change.
					AnnotationText note =
						(AnnotationText)(annotations.List.Selection[0]);
					WinForms.FontDialog dlg = new WinForms.FontDialog();
					dlg.ShowColor = true;
					dlg.Color = note.TextColor;
					dlg.Font = note.Font;
					if (dlg.ShowDialog() == WinForms.DialogResult.OK)
					{
						note.Font = dlg.Font;
						note.TextColor = dlg.Color;
						note.Refresh();
					}
					return;
					}
					catch 
					{
						return;
					}
				}
				case AnnCommandID.LoadPicture:
				{
					try
					{
					AnnotationPicture picture =
						(AnnotationPicture)(annotations.List.Selection[0]);
					WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
					dialog.Filter = annotations.GetLocalizedString("PictureFilter");
					if (dialog.ShowDialog() == WinForms.DialogResult.OK)
					{
						picture.Refresh();
						Stream strm = dialog.OpenFile();
						picture.LoadFromStream(strm);
						// In mode 0 the picture is resized to fit its image; in any other mode it
						// is only redrawn.
						if ((int)picture.Mode == 0)
						{
							picture.SizeToFit();
						}
						else
						{
							picture.Refresh();
						}
					}
					return;
					}
					catch
					{
					return;
					}
				}
				default:
					return;
			}
		}
		
		/// <summary>
		/// Owner-draws only the color and line drop-downs; other items keep the collection's
		/// default drawing.
		/// </summary>
		internal void OnDrawItem(Object sender, DrawItemCmdEventArgs e)
		{
			AnnCommandID id = (AnnCommandID)e.Index;
			switch (id)
			{
				case AnnCommandID.FillColor:
				case AnnCommandID.BorderColor:
					DrawColorSwatch(e, id);
					break;
				case AnnCommandID.BorderWidth:
				case AnnCommandID.BorderStyle:
					DrawLineSample(e, id);
					break;
			}
		}
		internal void DrawColorSwatch(DrawItemCmdEventArgs e, AnnCommandID cid)
		{
			Color color;
			Rectangle r = e.Bounds;
			int i = e.SubIndex;
			// Reads the palette from the container, so this needs an attached container. A
			// negative sub index draws palette entry 0.
			Color[] palette = container.GetPaletteColors();
            if (i >= 0)
		        color = palette[i];
		    else
		        color = palette[0];
			// Makes the swatch square. A 20x20 item at 0,0 becomes 3,3,14,14 in a list, or a strip
			// at 2,15,16,5 in the combo edit field.
			r.Width = r.Height;

			if ((e.State & DrawItemCmdState.ComboBoxEdit) == 0)
			{
				r.Inflate(-3, -3);
			}
			else
			{
				r.X += 2;
				r.Y = r.Bottom - 5;
				r.Width -= 4;
				r.Height = 5;
			}
			Brush brush = new SolidBrush(color);
			e.Graphics.FillRectangle(brush, r);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
			brush.Dispose();
		}
		internal void DrawLineSample(DrawItemCmdEventArgs e, AnnCommandID cid)
		{
			Pen pen;
			Rectangle r;

			int y;

			// A negative sub index has no sample to draw.
			if (e.SubIndex < 0)
				return;

			r = e.Bounds;
			if ((e.State & DrawItemCmdState.ComboBoxEdit) != 0)
				r.Width = r.Height;

			if (cid == AnnCommandID.BorderWidth)
			{
				pen = new Pen(Color.Black, e.SubIndex + 1);
			}
			else
			{
				pen = new Pen(Color.Black, 2);
				pen.DashStyle = (DashStyle)e.SubIndex;
			}
			// The line runs across the middle: with Y 10 and Bottom 30 it is drawn at y 20, inset
			// 2 pixels from each side.
			y = (r.Y + r.Bottom) / 2;

			e.Graphics.DrawLine(pen, r.X + 2, y, r.Right - 2, y);

			pen.Dispose();
		}
		internal void OnMeasureItem(Object sender, MeasureItemCmdEventArgs e)
		{
			AnnCommandID cid = (AnnCommandID)e.Index;
			switch (cid)
			{
				case AnnCommandID.BorderStyle:
				case AnnCommandID.BorderWidth:
					// Widens the line drop-downs to 90 so their samples have room.
					e.ItemWidth = 90;
					return;
			}
		}
		#endregion

		#region operations
		bool PasteEnabled()
		{
			return false;
		}
		internal void RefreshLayout()
		{
		}
		#endregion

		#region command menus
		internal void ShowCommandMenu2(Point point, ToolMode mode)
		{
			RefreshLayout();
			((ICommandCollection)commands).ShowCommandMenu((ICommand)null, 28, container.Window, point, (CommandEventHandler)null, 0, (IUIObject)null);
		}
		#endregion
	}
	#endregion
}
