namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Keys for GetString.
	/// </summary>
	public enum UIString
	{
		Title	= 0,
		ID		= 1,
		// Names the chart's elements answer to.
		Id = ID,
		Caption = 2,
		CtrlID = 3,
		DefaultText = 4,
		Description = 5,
		ElementName = 6,
		HintProp = 7,
		Identifier = 8,
		Index = 9,
		Instance = 10,
		Key = 11,
		Name = 12,
		Text = 13,
		ToolTip = 14,
		Tooltip = ToolTip,
	};

	/// <summary>
	/// Keys for GetValue; each key yields its own kind of value.
	/// </summary>
	public enum UIValue
	{
		Point					= 0,
		Series					= 1,
		Link					= 2,
		DefaultColor			= 3,
		TextColor				= 4,
		OwnerExtension			= 5,
		CommandCollection		= 6,
		// Names the chart's elements answer to.
		Commands = CommandCollection,
		LinkObject = Link,
		DefaultLink = Link,
		AnnotationObject = OwnerExtension,
		ExtensionData = OwnerExtension,
		Color = DefaultColor,
		BackColor = 7,
		ElementIndex = 8,
		TitleColor = 9,
	};

	/// <summary>
	/// Implemented by any class in the object model that can
	/// be displayed in the context menu
	/// </summary>
	public interface IUIObject : IHitTestElement
	{
		/// <summary>
		/// Implementers that appear in the context menu supply their command menu here.
		/// </summary>
		int GetCommandMenu();
		/// <summary>
		/// Set changed to tell the caller a command altered the object.
		/// </summary>
		void OnCommandEvent(object sender, CommandsEventArgs command, ref bool changed);
		string GetString(UIString uiString);
		object GetValue(UIValue uiValue);
		bool MouseTrack(int x, int y);
	}

	/// <summary>
	/// Both = 3 is Horizontal | Vertical; Splitter = 4 is a separate mode.
	/// </summary>
	public enum UITrackDirection
	{
		None		= 0,
		Horizontal	= 1,
		Vertical	= 2, 
		Both		= 3, 
		Splitter	= 4,
		// Name the splitter uses.
		Right = Horizontal,
	};

	/// <summary>
	/// Drag protocol: BeginMouseTrack, then MouseTracking on each move, then EndMouseTrack.
	/// </summary>
	public interface IUIObjectTrack : IUIObject
	{
		/// <summary>
		/// The returned direction says which way the drag may move; None means no tracking.
		/// </summary>
		UITrackDirection BeginMouseTrack(int x, int y);
		void MouseTracking(int x, int y);
		void EndMouseTrack(int x,int y);

	}
}
