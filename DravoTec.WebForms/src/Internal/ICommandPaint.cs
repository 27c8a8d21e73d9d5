/*
 * Disposable painter for command bars and menus. SyncSystem takes a menu flag and a style, and
 * SetImage supplies an image with a width and height. Paint, OnMeasureItem and OnDrawItem each get
 * the command collection, the command and its index. Paint takes the rectangle and CommandPaint by
 * reference, so it can update both for the caller.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace DravoTec.WebForms.Internal {

	// IMPORTANT: the interface must be kept in this order

	public interface ICommandPaint : IDisposable {
		void SyncSystem(bool menu, CommandStyles cmdStyle);
		void SetImage(Image img, int wImg, int hImg);
		void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nExtra);
		void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		int ListGapText { get; }
		Size SizeFull { get; }
		Size SizeGap { get; }
		int SeparatorGap { get; }
		int SelectorBox { get; }
		Font Font { get; set; }
		CommandPaintStyle Style { get; set; }
	};
}
