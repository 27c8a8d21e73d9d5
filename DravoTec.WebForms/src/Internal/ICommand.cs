using System;
using System.Drawing;
using System.Resources;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// A toolbar or menu command as the command collection and the bars see it.
	/// </summary>
	public interface ICommand
	{
		CommandStates State { get; set; }
		ISubCommandList SubCommands { get; }
		ICommandCollection Commands { get; }
		int ParentIndex { get; set; }
		int Position { get; }
		int ImageIndex { get; set; }
		string Text { get; set; }
		string ImageName { get; set; }
		Type DhtmlResourcesType { get; set; }
		int ID { get; }
		bool Checked { get; set; }
		bool Enabled { get; set; }
		CommandStyles Style { get; set; }
		string Script { get; set; }
		bool GeneratePostBack { get; set; }
	}

	/// <summary>
	/// The commands of a chart: built from the command resources, pushed by bars and menus, and
	/// raising the command, draw and measure events.
	/// </summary>
	public interface ICommandCollection
	{
		event CommandEventHandler CommandEvent;
		event CommandEventHandler CommandChange;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		event RenderItemCmdEventHandler RenderItem;
		ICommandPaint Painter { get; set; }
		System.Drawing.Font Font { get; }
		Command this[int commandId] { get; }
		ILinkHost LinkHost { get; }
		bool IgnoreDirty { get; set; }
		bool Interactive { get; set; }
		bool DelayedInit(bool force);
		void Init(ResourceSet resources, int imageWidth, int firstId, int lastId, int reservedStart, ILinkHost linkHost);
		int Merge(ResourceSet resources, int count);
		void Remove(int id);
		int GetCommandIndexFromID(int id);
		Command GetCommandFromIndex(int index);
		int ProcessPush(object source, int position, ICommand cmd, out int parentIndex);
		bool PushCommand(object source, int position, ICommand cmd, bool notifySubCommands, IUIObject obj);
		void PushCommand(object source, int position, ICommand cmd, Point point, CommandEventHandler handler, CommandMenuFlags flags);
		void ShowCommandMenu(ICommand cmd, int position, object source, Point point, CommandEventHandler handler, CommandMenuFlags flags, IUIObject obj);
		void ResetReserved();
		void OnCommandEvent(CommandsEventArgs e);
		void OnCommandChange(object sender, int source, int id, int subid, int subindex);
		void OnDrawItem(Graphics device, Font font, int handle, int id, int x, int y, int width, int height, DrawItemCmdState state, int relativePosition);
		void OnMeasureItem(MeasureItemCmdEventArgs e);
		void OnRederItem(RenderItemCmdEventArgs e);
		Image LoadImage(string name);
		bool IsReserved(int id);
		int ReserveCommands(int count);
		int GetGroupHead(ICommand cmd, out int childPosition);
	}

	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);
	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
