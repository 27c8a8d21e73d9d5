/*
 * A dockable toolbar that keeps an array of ToolBarItem entries, each tied to a command in a
 * shared command collection. OnCommandChange() lays the items out end to end inside the display
 * rectangle. PaintItems draws them through the collection's painter with hover and pushed
 * highlights. Three mouse indices track which item is hovered and which is pressed, so that a
 * release over the pressed item pushes its command. The command collection must be assigned,
 * through IToolBar.Commands or Serialize, before layout, paint or mouse handling, because those
 * paths use it without a null check.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Provides a toolbar control to the Web Form user interface.
	/// </summary>
	[ToolboxItem(false),TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public sealed class ToolBar : DockableBar, IDockableBarMouse, IToolBar, IPersistable, IHitTest, System.Collections.IEnumerable, IPainter, IHitTestElement
	{
		/// <summary>
		/// Returned from OnBarEvent only for BarEvent.ChangeDock; every other event returns 0.
		/// </summary>
		private const int dockChangeResult = 28;

		/// <summary>
		/// Supplies the commands, painter, font, item measurement and PushCommand; its
		/// CommandChange event is routed to the handler below.
		/// </summary>
		private ICommandCollection cmdMenu;
		/// <summary>
		/// Items in display order, where null means no items. An item whose Command is null is laid
		/// out as a separator that takes the painter's SeparatorGap.
		/// </summary>
		private ToolBarItem[] toolBarItems;
		/// <summary>
		/// Bits used here: Hidden, DirtyCommands, Vertical, HideImages, NeedsLayout and
		/// ModalPressed.
		/// </summary>
		private ToolBarFlags areaFlags;
		/// <summary>
		/// Index of the hovered item, or -1. While a press is dragged, it holds the pressed item
		/// instead.
		/// </summary>
		private int itemMouseOver;
		private int itemMouseHilite;
		/// <summary>
		/// Index of the item pressed by the left button, or -1; OnMouseUp resets it.
		/// </summary>
		private int itemMouseClicked;
		/// <summary>
		/// Highlight computed by the last OnMouseMove; RepaintItem compares against it to skip
		/// redundant invalidation.
		/// </summary>
		private HiliteFlags itemMouseHilightFlags;
		/// <summary>
		/// DisplayRectangle after CheckRect, cached by layout and used as the band for the mouse
		/// test in OnMouseMove.
		/// </summary>
		private Rectangle areaDisplay;
		/// <summary>
		/// Measured size of a space in the text font, left at zero until a text item is laid out;
		/// PreparePaint uses half its width as the text gap.
		/// </summary>
		private Size gapText;

		public ToolBar() :
			base(ElementColor.ToolBar)
		{ 
			// -1 means no item for all three indices.
			itemMouseOver = -1; itemMouseHilite = -1; itemMouseClicked = -1;
			Flags |= BarFlags.PaintBackground|BarFlags.AdornmentGrabber|BarFlags.InteractiveOnly;
			Border = DockBorder.None;
			ZOrder = 10;
			AutoSize = true;
		}
		/// <summary>
		/// Setting the ambient first matters because OnCommandChange() does nothing while Ambient
		/// is null.
		/// </summary>
		internal ToolBar(IFrameAmbient ambient) : this()
		{
			((IRequiresFrameAmbient)this).SetAmbient(ambient);
		}
		public override string ToString() { return "ToolBar"; }

		private void CheckVisibility()
		{
			// The Hidden flag can only hide the bar; nothing here sets Visible back to true.
			if ((areaFlags & ToolBarFlags.Hidden) != 0)
			{
				Visible = false;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// IPersistable

		void IPersistable.Serialize(bool bSave, IPersistBase Store)
		{
			// Base state is handled first; with NoDocStuff, the toolbar's own flags, commands and
			// items are left alone.
			base.Serialize(bSave, Store);

			if ((Store.Flags & PersFlags.NoDocStuff) != 0)
			{
				return;
			}

			// Flags are read before the items because DirtyCommands decides whether items are
			// stored at all; if it is clear, a load keeps whatever array is already present.
			areaFlags = (ToolBarFlags)Store.Serialize("Flags", areaFlags, default(ToolBarFlags));
			cmdMenu = (ICommandCollection)Store.Serialize("Commands", cmdMenu, null,ObjFlags.Any);
			if ((areaFlags & ToolBarFlags.DirtyCommands) != 0)
			{
				toolBarItems = (ToolBarItem[])Store.Serialize("Items", toolBarItems, null,ObjFlags.Weak);
				if (!bSave && toolBarItems != null)
				{
					foreach (ToolBarItem tbi in toolBarItems)
					{
						// Loaded items do not carry their owner, so each back-reference is
						// restored here.
						tbi.ToolBar = this;
					}
				}
			}

			if (!bSave)
			{
				// A bar saved while a command was being pushed would otherwise load with
				// ModalPressed set and ignore every mouse-up.
				areaFlags &= ~ToolBarFlags.ModalPressed;
				cmdMenu.CommandChange += new CommandEventHandler(this.OnCommandChange);
				OnCommandChange();
			}
		}

		///////////////////////////////////////////////////////////////////////
		// IEnumerable

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// A null item array enumerates as empty instead of throwing.
			if (toolBarItems == null)
			{
				return new ToolBarItem[0].GetEnumerator();
			}
			return toolBarItems.GetEnumerator();
		}

		///////////////////////////////////////////////////////////////////////
		// IHitTest

		IHitTestElement IHitTest.HitTest(int x, int y) { return this; }
		/// <summary>
		/// HitTest returns the toolbar itself for any point, so hits report the whole bar, not a
		/// single item.
		/// </summary>
		HitType IHitTestElement.HitType { get { return HitType.ToolBar; } }
		object IHitTestElement.ContextData { get { return null; } }

		///////////////////////////////////////////////////////////////////////

		private void PaintItems(IGraphicsEx gx, Rectangle rcMax)
		{
			if (toolBarItems == null)
			{
				return;
			}
			CommandPaint paint;
			// The CommandPaint filled here holds brushes, and the Dispose call after the loop
			// releases it.
			CommandPaintFlags Flags = PreparePaint(out paint);
			ICommandPaint cpainter = cmdMenu.Painter;
			cpainter.SyncSystem(false, CommandStyles.None);
			int id=0;
			foreach (ToolBarItem tbi in toolBarItems)
			{
				Rectangle rc = tbi.Bounds;
				// Items with empty bounds are not drawn, but id still advances so it keeps
				// matching the hover and click indices.
				if (!rc.IsEmpty)
				{
					HiliteFlags hilite = HiliteFlags.None;
					if (id==itemMouseOver)
					{
						hilite |= HiliteFlags.On;
					}
					if (id==itemMouseClicked)
					{
						hilite |= HiliteFlags.Pushed;
					}
					// rc is a struct copy, so offsetting it by the paint origin leaves tbi.Bounds
					// untouched.
					rc.Offset(rcMax.Location);
					cpainter.Paint(cmdMenu, gx, ref rc, Flags, tbi.Command, hilite, ref paint, tbi.CommandIndex, 0);
				}
				id++;
			}
			paint.Dispose();
		}

		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			PaintItems(paintInfo.gx, paintInfo.r);
			return true;
		}

		// OnBarEvent is for managing toolbar layout, not display! 
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
				case BarEvent.Init:
					// Init only applies the Hidden flag; layout happens on ChangeClient.
					CheckVisibility();
					return 0;
				case BarEvent.VisibleChanged:
					IAmbient ambient = Ambient as IAmbient;
					if (ambient != null)
					{
						ambient.Repaint(RepaintFlags.Layout);
					}
					return 0;
				case BarEvent.ChangeClient:
					OnCommandChange();
					return 0;
				// A dock change only records orientation in the Vertical flag; item bounds keep
				// their old layout until OnCommandChange() runs again.
				case BarEvent.ChangeDock:
					if (IsHorizontal)
					{
						areaFlags &= ~ToolBarFlags.Vertical;
					}
					else
					{
						areaFlags |= ToolBarFlags.Vertical;
					}
					return dockChangeResult;
			}
			return 0;
		}

		internal void RequestRelayout()
		{
			// NeedsLayout lets CommandChange notifications match selector sub-commands in
			// CheckItem and sync selector images.
			areaFlags |= ToolBarFlags.NeedsLayout;
		}

		void IToolBar.Init(int[] commands)
		{
			// Builds one item per command id in the given order, then lays them out; DirtyCommands
			// is not set, so Serialize does not store these items.
			toolBarItems = new ToolBarItem[commands.Length];
			for (int n=0; n<commands.Length; n++)
			{
				toolBarItems[n] = new ToolBarItem(this, commands[n]);
			}
			OnCommandChange();
		}

		internal void SyncCommandImage(ICommand cmd, int sel)
		{
			// Selects sub-command sel on a selector command, and with ChildImage also copies the
			// image of that sub-command onto the parent. For example, sel 2 whose entry names
			// command 40 gives the parent command 40's ImageIndex.
			if ((cmd.Style & CommandStyles.VirtualList) != 0)
			{
				return;
			}
			ISubCommandList subCommands = cmd.SubCommands;
			subCommands.SelectedIndex = sel;
			if ((cmd.Style & CommandStyles.ChildImage) == 0)
			{
				return;
			}
			cmd.ImageIndex = cmdMenu[subCommands[sel]].ImageIndex;
		}

		bool IToolBar.HasItems
		{
			get { return toolBarItems != null; }
		}
		ICommandCollection IToolBar.Commands
		{
			get { return cmdMenu; }
			// Assigning only subscribes to CommandChange; no layout runs until something calls
			// OnCommandChange().
			set 
			{ 
				cmdMenu = value;
				cmdMenu.CommandChange += new CommandEventHandler(this.OnCommandChange);
			}
		}
		bool IToolBar.Dirty
		{
			// Dirty decides whether Serialize writes the Items array.
			get { return (areaFlags & ToolBarFlags.DirtyCommands) != 0; }
			set
			{
				if (value) areaFlags |= ToolBarFlags.DirtyCommands;
				else areaFlags &= ~ToolBarFlags.DirtyCommands;
			}
		}
		System.Collections.ICollection IToolBar.Items
		{
			get { return toolBarItems; }
		}

		private Font Font
		{
			get
			{
				// The collection's own font wins, and the ambient font is used only when it is
				// null.
				Font font = cmdMenu.Font;
				if (font != null)
				{
					return font;
				}
				return Ambient.AmbientFont;
			}
		}

		/// <summary>
		/// Central path for replacing the array: it marks the items for saving, recomputes bounds
		/// and repaints; null clears the bar.
		/// </summary>
		private void SetItems(ToolBarItem[] items)
		{
			areaFlags |= ToolBarFlags.DirtyCommands;
			toolBarItems = items;
			OnCommandChange();
			Repaint();
		}

		void IPainter.Paint(IGraphicsEx gx, Rectangle rc)
		{
		}

		private CommandPaintFlags PreparePaint(out CommandPaint paint)
		{
			// Builds the paint resources for one PaintItems pass and returns its flags: toolbar
			// and combo-edit, plus Horz unless Vertical is set.
			Color colorBack = BackColor;
			Color colorDark, colorLight;
			DrawingHelper.GetShadowColors(colorBack, out colorDark, out colorLight);
			paint = new CommandPaint();
			paint.painterBack = this;
			paint.brushBack = new SolidBrush(Color.Red);
			paint.penSeparatorDark = null;
			paint.penSeparatorLight = null;
			paint.fontText = Font;
			// A measured space 6 pixels wide gives a text gap of 3.
			paint.xGapText = gapText.Width / 2;
			paint.brushText = SystemBrushes.ControlText;
			paint.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			paint.cmdStyle = CommandStyles.None;
			paint.imageGap = 0;
			if ((areaFlags & ToolBarFlags.HideImages) != 0)
			{
				// With images hidden, commands are painted as text only, matching the text widths
				// that layout measures in that mode.
				paint.cmdStyle |= CommandStyles.ShowTextOnly;
			}
			CommandPaintFlags flags = CommandPaintFlags.ComboEdit | CommandPaintFlags.Toolbar;
			if ((areaFlags & ToolBarFlags.Vertical) == 0)
			{
				flags |= CommandPaintFlags.Horz;
			}
			return flags;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Length
		{
			get { return toolBarItems == null ? 0 : toolBarItems.Length; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowImages
		{
			// Changing this only flips HideImages; item widths change at the next layout.
			get { return (areaFlags & ToolBarFlags.HideImages) == 0; }
			set
			{
				if (value)
				{
					areaFlags &= ~ToolBarFlags.HideImages;
				}
				else
				{
					areaFlags |= ToolBarFlags.HideImages;
				}
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolBarItem this[int n]
		{
			get { return toolBarItems[n]; }
			// Storing an item also sets its owner, reruns layout and marks the items for saving,
			// but does not repaint.
			set { toolBarItems[n] = value; value.ToolBar = this; OnCommandChange(); areaFlags |= ToolBarFlags.DirtyCommands; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandCollection Commands
		{
			get { return cmdMenu as CommandCollection; }
		}

		public void Clear()
		{
			SetItems(null);
		}

		/// <summary>
		/// Removes up to count items starting at position and is a no-op when position is past the
		/// end. For example, with length 5, position 3 and count 4, end is clamped to 5, count
		/// becomes 2, and items 0 to 2 remain.
		/// </summary>
		public void RemoveAt(int position, int count)
		{
			int length = toolBarItems.Length;
			if (position >= length)
			{
				return;
			}
			int end = position + count;
			if (end > length)
			{
				end = length;
			}
			count = end - position;
			ToolBarItem[] items = new ToolBarItem[length - count];
			Array.Copy(toolBarItems, 0, items, 0, position);
			Array.Copy(toolBarItems, end, items, position, length - end);
			SetItems(items);
		}

		public void RemoveAt(int position)
		{
			RemoveAt(position, 1);
		}

		public void Insert(int position, ToolBarItem item)
		{
			item.ToolBar = this;
			// On an empty bar, slots before position are filled with placeholder items for command
			// -1. For example, position 2 gives [placeholder, placeholder, item]. This path
			// returns without SetItems, so there is no dirty mark, layout or repaint.
			if (toolBarItems == null)
			{
				toolBarItems = new ToolBarItem[position + 1];
				InsertDummyItems(toolBarItems, 0, position + 1);
				toolBarItems[position] = item;
				return;
			}
			int length = toolBarItems.Length;
			// A position past the end appends: with length 3, position 10 becomes 3.
			position = Math.Min(position, length);
			ToolBarItem[] items = new ToolBarItem[length + 1];
			Array.Copy(toolBarItems, 0, items, 0, position);
			if (position < length)
			{
				Array.Copy(toolBarItems, position, items, position + 1, length - position);
			}
			items[position] = item;
			item.ToolBar = this;
			SetItems(items);
		}

		public int FindCommand(CommandId id)
		{
			return FindCommand((int)id);
		}

		/// <summary>
		/// Linear search that returns the index of the first item whose CommandId matches, or -1.
		/// </summary>
		public int FindCommand(int id)
		{
			if (toolBarItems == null)
			{
				return -1;
			}
			int n = 0;
			foreach (ToolBarItem tbi in toolBarItems)
			{
				if (tbi.CommandId == id)
				{
					return n;
				}
				n++;
			}
			return -1;
		}

		/// <summary>
		/// Reacts to collection changes by invalidating affected items and never recomputes bounds.
		/// IgnoreLayout suppresses it entirely, and nID -1 repaints the whole bar.
		/// </summary>
		void OnCommandChange(object sender, CommandsEventArgs cea)
		{
			if (IgnoreLayout != 0)
			{
				return;
			}
			if (cea.nID == -1)
			{
				Repaint();
				return;
			}
			bool bLayout = (areaFlags & ToolBarFlags.NeedsLayout) != 0;
			// Changes raised by this toolbar itself are skipped unless NeedsLayout is set.
			if ((object)cea.control != this || bLayout)
			{
				int iChild;
				int iItem = CheckItem(cea.nPos, cea.nID, out iChild);
				if (iItem != -1)
				{
					if (bLayout)
					{
						ICommand cmd = toolBarItems[iItem].Command;
						// Under NeedsLayout, a selector item whose sub-command changed takes the
						// new sub-command's image; otherwise a change from this toolbar is dropped
						// without invalidation.
						if ((cmd.Style & CommandStyles.Selector) != 0 && iChild >= 0)
						{
							SyncCommandImage(cmd, iChild);
						}
						else if ((object)cea.control == this)
						{
							return;
						}
					}
					InvalidateItem(iItem);
				}
			}
			// A second affected command, such as the other side of a selection change, is
			// invalidated as well.
			if (cea.nID2 != -1)
			{
				int child;
				int iItem2 = CheckItem(cea.nPos2, cea.nID2, out child);
				if (iItem2 != -1)
				{
					InvalidateItem(iItem2);
				}
			}
		}
		
		protected override DockBorder DefaultDockBorder { get { return DockBorder.None; } }
		protected override DockArea DefaultDock { get { return DockArea.Top; } }

		/// <summary>
		/// Recomputes every item's Bounds in DisplayRectangle coordinates; it skips when there are
		/// no items, no ambient, or a zero-sized display.
		/// </summary>
		private void OnCommandChange()
		{
			if (this.toolBarItems == null || this.Ambient == null)
			{
				return;
			}
			this.areaDisplay = DisplayRectangle;
			if (this.areaDisplay.Width == 0 || this.areaDisplay.Height == 0)
			{
				return;
			}
			this.CheckRect(ref this.areaDisplay);

			Rectangle rc = this.areaDisplay;
			Graphics gDummy = null;
			Font fontText = null;
			int sepHeight = this.cmdMenu.Painter.SeparatorGap;
			int selectorWidth = this.cmdMenu.Painter.SelectorBox;
			bool bHideImages = (this.areaFlags & ToolBarFlags.HideImages) != 0;
			bool bVert = (this.areaFlags & ToolBarFlags.Vertical) != 0;
			int charWidth = 0;
			foreach(ToolBarItem tbi in this.toolBarItems)
			{
				ICommand cmd = tbi.Command;
				int iWidth;
				if (cmd==null)
				{
					// Separators take the painter's gap along the main axis.
					iWidth = sepHeight;
				}
				else
				{
					int imIdx = bHideImages ? -1 : cmd.ImageIndex;
					if ((imIdx != -1 || (cmd.Style & CommandStyles.PreferImage) != 0)
						&& (cmd.Style & CommandStyles.ShowTextOnly) == 0)
					{
						// Image items take the full extent of the painter's SizeFull along the
						// main axis.
						iWidth = bVert ? rc.Height : rc.Width;
					}
					else
					{
						// A Graphics is created only when a text item appears and is disposed
						// after the loop. Padding is the width of "W", halved when images are
						// shown: a 12-pixel W gives 6, or 12 with images hidden.
						if (gDummy == null)
						{
							gDummy = CreateGraphics().Graphics;
							fontText = Font;
							this.gapText = gDummy.MeasureString(" ",fontText).ToSize();
							charWidth = gDummy.MeasureString("W",fontText).ToSize().Width;
							if (!bHideImages)
							{
								charWidth /= 2;
							}
						}
						if ((cmd.Style & CommandStyles.OwnerDraw) == 0)
						{
							Size texS = gDummy.MeasureString(cmd.Text,fontText).ToSize();
							iWidth = texS.Width + charWidth;
						}
						else
						{
							int cmdId = cmd.ID;
							if ((cmd.Style & CommandStyles.ChildImage) != 0)
							{
								// Owner-drawn items with ChildImage are measured as their
								// currently selected sub-command.
								cmdId = cmd.SubCommands[cmd.SubCommands.SelectedIndex];
							}
							MeasureItemCmdEventArgs mice = new MeasureItemCmdEventArgs(gDummy, fontText, cmdId, 0);
							this.cmdMenu.OnMeasureItem(mice);
							iWidth = bVert ? mice.ItemHeight : mice.ItemWidth;
						}
					}
					if ((cmd.Style & CommandStyles.Selector) != 0 && !bHideImages)
					{
						// Selectors get extra room for the painter's selector box, but not in
						// text-only mode.
						iWidth += selectorWidth;
					}
				}
				// Items sit one pixel apart. For example, horizontally from X 4, widths 22 and 10
				// give 4 to 26 and then 27 to 37.
				if (bVert)
				{
					tbi.Bounds = new Rectangle(rc.X, rc.Y, rc.Width, iWidth);
					rc.Y = tbi.Bounds.Bottom + 1;
				}
				else
				{
					tbi.Bounds = new Rectangle(rc.X, rc.Y, iWidth, rc.Height);
					rc.X = tbi.Bounds.Right + 1;
				}
			}
			if (gDummy!=null) gDummy.Dispose();
		}

		/// <summary>
		/// Shrinks rc to the painter's SizeFull, centered across the bar's thickness and inset by
		/// SizeGap along the main axis. For example, with a horizontal height of 30 and a full
		/// height of 22, Y moves down by 4; a thinner bar makes the gap negative.
		/// </summary>
		private void CheckRect(ref Rectangle rc)
		{
			int gap;
			Size size, sizeGap;
			size = cmdMenu.Painter.SizeFull;
			sizeGap = this.cmdMenu.Painter.SizeGap;
			if ((this.areaFlags & ToolBarFlags.Vertical) != 0)
			{
				gap = (rc.Width - size.Width)/2;
				rc.X += gap;
				rc.Y += sizeGap.Height;
			}
			else
			{
				gap = (rc.Height - size.Height)/2;
				rc.X += sizeGap.Width;
				rc.Y += gap;
			}
			rc.Size = size;
		}
		/// <summary>
		/// Fills nNum slots starting at nPos with new items for command -1.
		/// </summary>
		private void InsertDummyItems(ToolBarItem[] toolBarItems, int nPos, int nNum)
		{
			for (int n=0; n<nNum; n++)
			{
				toolBarItems[nPos] = new ToolBarItem(this, -1);
				nPos++;
			}
		}
		private void InvalidateItem(int n)
		{
			ToolBarItem tbi = this.toolBarItems[n];
			Rectangle rct = tbi.Bounds;
			// The area redrawn is one pixel larger than the item on every side.
			rct.Inflate(1, 1);
			Repaint(rct);
		}

		/// <summary>
		/// Returns the first item whose CommandIndex equals nPos, skipping items with index -1.
		/// Under NeedsLayout it also returns a selector item whose sub-command list contains
		/// nCmdID, and places that sub-command's position in iPos; iPos stays -1 for a direct
		/// match.
		/// </summary>
		private int CheckItem(int nPos, int nCmdID, out int iPos)
		{
			iPos = -1;
			if (this.toolBarItems == null)
			{
				return -1;
			}
			int nNumChildren = this.toolBarItems.Length;
			bool bLayout = ((this.areaFlags & ToolBarFlags.NeedsLayout) != 0);
			for (int n=0; n<nNumChildren; n++)
			{
				int index = this.toolBarItems[n].CommandIndex;
				if (index == -1)
				{
					continue;
				}
				if (index == nPos)
				{
					return n;
				}
				if (!bLayout)
				{
					continue;
				}
				ICommand cmdChild = this.cmdMenu.GetCommandFromIndex(index);
				if ((cmdChild.Style & CommandStyles.Selector) == 0)
				{
					continue;
				}
				ISubCommandList subCommands = cmdChild.SubCommands;
				int iCmdChild = subCommands.IndexOf(nCmdID);
				if (iCmdChild != -1)
				{
					iPos = iCmdChild;
					return n;
				}
			}
			return -1;
		}
		/// <summary>
		/// With no hovered item, it scans every item. Otherwise it walks from the hovered item
		/// toward the pointer along the main axis, relying on bounds increasing in array order, and
		/// returns -1 once the pointer falls in a gap. For example, when hovering item 2 and the
		/// pointer is left of it, it checks 1 and then 0.
		/// </summary>
		private int FindItem(int nPosX, int nPosY)
		{
			int iNumItems = this.toolBarItems.Length;
			bool isVert = ((this.areaFlags & ToolBarFlags.Vertical) != 0);
			int pos = isVert ? nPosY : nPosX;
			if (this.itemMouseOver == -1)
			{
				for (int n=0; n<iNumItems; n++)
				{
					if (this.toolBarItems[n].Bounds.Contains(nPosX, nPosY))
					{
						return n;
					}
				}
				return -1;
			}
			int result = this.itemMouseOver;
			Rectangle rc = this.toolBarItems[result].Bounds;
			if (rc.Contains(nPosX, nPosY))
			{
				return result;
			}
			bool backward = pos < (isVert ? rc.Top : rc.Left);
			while (true)
			{
				if (backward)
				{
					result--;
					if (result < 0) return -1;
				}
				else
				{
					result++;
					if (result >= iNumItems) return -1;
				}
				rc = this.toolBarItems[result].Bounds;
				if (rc.Contains(nPosX, nPosY))
				{
					return result;
				}
				if (backward)
				{
					if (pos >= (isVert ? rc.Bottom : rc.Right)) return -1;
				}
				else
				{
					if (pos < (isVert ? rc.Top : rc.Left)) return -1;
				}
			}
		}

		private void RepaintItem(int n, HiliteFlags flags)
		{
			// Skips the repaint when the hovered item and its highlight are both unchanged.
			// Otherwise it redraws the previously hovered item n and the new one.
			if (n==this.itemMouseOver && flags == this.itemMouseHilightFlags)
			{
				return;
			}
			if (n != -1)
			{
				InvalidateItem(n);
			}
			if (this.itemMouseOver != -1)
			{
				InvalidateItem(this.itemMouseOver);
			}
		}

		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			int posX = e.X, posY = e.Y;
			Rectangle rc = this.DisplayRectangle;
			// Outside the display rectangle, moves are ignored unless a press is in progress, so
			// dragging keeps being tracked.
			if (this.itemMouseClicked == -1 && !rc.Contains(posX, posY))
			{
				return false;
			}
			if (this.toolBarItems == null)
			{
				return false;
			}
			bool bInside;
			// Only the band across the bar is tested here: the columns for a vertical bar and the
			// rows for a horizontal one.
			if ((this.areaFlags & ToolBarFlags.Vertical) != 0)
				bInside = posX >= this.areaDisplay.Left && posX < this.areaDisplay.Right;
			else
				bInside = posY >= this.areaDisplay.Top && posY < this.areaDisplay.Bottom;
			int OldMouseOver = this.itemMouseOver;
			HiliteFlags itemMouseHilightFlags = this.itemMouseHilightFlags;
			this.itemMouseHilightFlags = HiliteFlags.On;
			if (!bInside)
			{
				// Outside the band during a press, the pressed item stays highlighted but not
				// Pushed, so releasing there pushes nothing.
				this.itemMouseOver = this.itemMouseClicked;
			}
			else
			{
				// While pressed, Pushed is set only when the pointer is back over the pressed
				// item.
				if (this.itemMouseClicked != -1)
				{
					ToolBarItem tbi = this.toolBarItems[this.itemMouseClicked];
					if (tbi.Bounds.Contains(posX, posY))
						this.itemMouseHilightFlags |= HiliteFlags.Pushed;
					this.itemMouseOver = this.itemMouseClicked;
				}
				else
					this.itemMouseOver = this.FindItem(posX, posY);
				this.itemMouseHilite = this.itemMouseOver;
				if (this.itemMouseOver != -1 && this.itemMouseOver != this.itemMouseClicked)
				{
					ICommand cmd = this.toolBarItems[this.itemMouseOver].Command;
					// Disabled commands are never hovered, except for an item already pressed.
					if (cmd!=null && !cmd.Enabled)
						this.itemMouseOver = -1;
				}
			}
			this.RepaintItem(OldMouseOver, itemMouseHilightFlags);
			return true;
		}
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			Rectangle rc;
			if (e.Button != MouseButtons.Left) return false;
			rc = this.DisplayRectangle;
			if (!rc.Contains(e.X,e.Y))
			{
				return false;
			}
			// A press counts only on an item that OnMouseMove has already marked as hovered.
			if (this.itemMouseOver == -1) return false;
			this.itemMouseClicked = this.itemMouseOver;
			this.itemMouseHilightFlags = HiliteFlags.On|HiliteFlags.Pushed;
			this.InvalidateItem(this.itemMouseOver);
			return true;
		}
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			CommandMenuFlags flags;
			ToolBarItem tbi;
			// ModalPressed is set while PushCommand runs, so a mouse-up that arrives during that
			// call is ignored.
			if ((this.areaFlags & ToolBarFlags.ModalPressed) != 0) return false;

			if (this.itemMouseClicked == -1) return false;

			// Releasing off the pressed item only redraws it, without running a command.
			if ((this.itemMouseOver == -1)
				|| ((this.itemMouseHilightFlags & HiliteFlags.Pushed) == 0))
			{
				if (this.itemMouseOver != -1)
				{
					this.InvalidateItem(this.itemMouseOver);
				}
			}
			else
			{
				flags = 0;
				tbi = this.toolBarItems[this.itemMouseOver];
				this.areaFlags |= ToolBarFlags.ModalPressed;
				if ((this.areaFlags & ToolBarFlags.HideImages) != 0)
				{
					// Text-only bars ask for top-menu behavior when pushing.
					flags |= CommandMenuFlags.TopMenu;
				}
				// The command is pushed with the item's bottom-left corner as its anchor point.
				this.cmdMenu.PushCommand(Control, tbi.CommandIndex, tbi.Command, 
					new Point(tbi.Bounds.Left, tbi.Bounds.Bottom), null, flags);
				this.InvalidateItem(this.itemMouseOver);

				this.areaFlags &= ~ToolBarFlags.ModalPressed;
			}

			this.itemMouseClicked = -1;
			this.itemMouseOver = -1;
			return true;
		}
		void IDockableBarMouse.OnMouseLeave()
		{
			// During a push, the hover state is kept; the pressed index is never cleared here.
			if ((this.areaFlags & ToolBarFlags.ModalPressed) != 0)
			{
				return;
			}
			if (this.itemMouseOver != -1)
			{
				this.InvalidateItem(this.itemMouseOver);
				this.itemMouseOver = -1;
			}
		}
		void IDockableBarMouse.OnMouseEnter()
		{
		}

		void IDockableBarMouse.OnMouseHover()
		{
		}

		void IDockableBarMouse.OnCancel()
		{
		}
	}
}
