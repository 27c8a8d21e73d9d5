using System;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Properties a gallery type reports. Stacked is bit 16 and OneSeries bit 4096 (the masks in
	/// GlobalAttributes); Axis and OneSeries together make the layout mask.
	/// </summary>
	[Flags]
	public enum GalleryProp : long
	{
		None = 0,
		Marker = 0x1,
		NeedPen = 0x2,
		Connected = 0x4,
		Centered = 0x8,
		Stacked = 0x10,
		Horz = 0x20,
		SideBySide = 0x40,
		Cylinder = 0x80,
		XY = 0x100,
		MustCluster = 0x200,
		NoCluster = 0x400,
		NoClip = 0x800,
		OneSeries = 0x1000,
		NoMulti = 0x2000,
		No3D = 0x4000,
		No3DView = 0x8000,
		NoDetect = 0x10000,
		AcumScale = 0x20000,
		AcumSeries = 0x40000,
		Percentage = 0x80000,
		AlwaysHorz = 0x100000,
		ClipStraight = 0x200000,
		ConnectedZAxis = 0x400000,
		CustomLegend = 0x800000,
		EnableHorzBar = 0x1000000,
		EnableVertBar = 0x2000000,
		EnableWireFrame = 0x4000000,
		ForcePointLabel = 0x8000000,
		Axis = 0x10000000,
		ForcesZoom = 0x20000000,
		InfoString = 0x40000000,
		LinkedCurves = 0x80000000L,
		MultiCurve = 0x100000000L,
		MultiSeriesValues = 0x200000000L,
		NoCrossTab = 0x400000000L,
		NoTransparency = 0x800000000L,
		UseIniValues = 0x1000000000L,
		No = None,
	}

	/// <summary>What IGalleryType.GetAttr is asked for.</summary>
	public enum GalleryAttribute
	{
		Reset,
		NumTypes,
		NumSeriesPaint,
		DesignObject,
		DesignString,
		InfoString,
		Highlight,
		DynamicSeries,
		DynamicSeriesOnMainGallery,
		GalleryBitmap,
		GalleryStrings,
	}

	/// <summary>Per-series drawing flags kept in AttributesBase and the paint state.</summary>
	[Flags]
	public enum AttributesFlags
	{
		None = 0,
		Show3D = 0x2,
		Cluster = 0x4,
		EachBar = 0x8,
		Horizontal = 0x10,
		InternalBorder = 0x20,
		NoBorders = 0x40,
		Visible = NoBorders,		// the border's "Visible", stored inverted
		HideSeries = 0x80,
		UseBorderForLines = 0x100,
		UseForLines = UseBorderForLines,
		BetweenSegments = 0x200,
	}

	/// <summary>
	/// Codes of the per-point attributes. The values index PointAttributes.attributeTypes, so they
	/// follow its order from BarShape; DelayedMultiMask lies past the table and is never persisted.
	/// </summary>
	public enum AttributeCode
	{
		BarShape = 0,
		MarkerShape,
		MarkerSize,
		Picture,
		MarkerStep,
		Line_Width,
		Line_Style,
		Border_Width,
		Border_Style,
		Border_Color,
		PointLabels_Alignment,
		PointLabels_Angle,
		FillMode,
		Border_Effect,
		Color,
		AlternateColor,
		Link,
		Pattern,
		Stacked,
		AxisY,
		AxisX,
		Gallery,
		SeparateSlice,
		Visible,
		Border_Visible,
		PointLabels_Visible,
		Volume,
		PointLabels_TextColor,
		PointLabels_BackColor,
		PointLabels_BorderColor,
		PointLabels_BorderWidth,
		MarkerFont,
		Tag,
		Text,
		Line_StartCap,
		Line_EndCap,
		Border_UseForLines,
		PointLabels_Font,
		PointLabels_LineAlignment,
		PointLabels_Offset,
		PointLabels_Format,
		PointLabels_RichText,
		Border_BetweenSegments,
		DelayedMultiMask,
	}

	/// <summary>How a series value is accumulated while painting stacked or percentage galleries.</summary>
	[Flags]
	public enum ACCUMFLAG
	{
		None = 0,
		Accumulate = 0x1,
		PerSeries = 0x2,
		PerValue = 0x4,
		ReplacePercentage = 0x8,
	}

	[Flags]
	public enum AxisFlags
	{
		None = 0,
		NonLinear = 0x1,
		PointAttr = 0x2,
	}

	/// <summary>What an axis paint pass paints or found.</summary>
	[Flags]
	public enum AxisPaint
	{
		None = 0,
		Before = 0x1,
		After = 0x2,
		Grid = 0x4,
		Labels = 0x8,
		Axis = 0x10,
		Title = 0x20,
		CustomGrid = 0x40,
		Detected = 0x80,
	}

	/// <summary>Notifications a dockable bar receives.</summary>
	public enum BarEvent
	{
		Init,
		ChangeClient,
		ChangeDock,
		SizeChanged,
		BestSize,
		PrepareGraphics,
		VisibleChanged,
		ParentVisible,
		ChangeColors,
		SetDoubleBuffer,
		ShowContextMenu,
		Repaint,
	}

	[Flags]
	public enum BarFlags
	{
		None = 0,
		New = 0x1,
		IsSerializing = 0x2,
		SupportTitles = 0x4,
		PaintBackground = 0x8,
		Compact = 0x10,
		CompactPaint = 0x20,
		InternalLine = 0x40,
		PlotAreaOnly = 0x80,
		InteractiveOnly = 0x100,
		AdornmentGrabber = 0x200,
	}

	/// <summary>
	/// Faces of a 3D solid. The low 16 bits of a Face value carry a BorderEffect (Renderer3D.DrawFace),
	/// so the faces start at bit 16: 0x30000 is Top and Bottom.
	/// </summary>
	[Flags]
	public enum Face
	{
		None = 0,
		SmoothingMask = 0xffff,
		Top = 0x10000,
		Bottom = 0x20000,
		Left = 0x40000,
		Right = 0x80000,
		Front = 0x100000,
		Back = 0x200000,
		All = Top | Bottom | Left | Right | Front | Back,
		LeftBorder = 0x400000,
		RightBorder = 0x800000,
		NoSideBorders = 0x1000000,
		NoShadows = 0x2000000,
	}

	[Flags]
	public enum Flag3D
	{
		None = 0,
		Horizontal = 0x1,
		InternalBorder = 0x2,
		CubeExactBorder = 0x4,
		NoShadow = 0x8,
		PieHole = 0x10,
	}

	public enum HighlightState
	{
		Normal,
		Highlighted,
		Dimmed,
		Always,
		Never,
	}

	[Flags]
	public enum HiliteFlags
	{
		None = 0,
		On = 0x1,
		Pushed = 0x2,
		Off = 0x4,
	}

	[Flags]
	public enum DrawTextStyles
	{
		None = 0,
		SingleLine = 0x1,
		WordBreak = 0x2,
		WordWrap = WordBreak,
		Clip = 0x4,
		NoClipping = 0x8,
		NoClip = NoClipping,
		RichText = 0x10,
		Rtf = RichText,
		RightAlignBug = 0x20,
	}

	[Flags]
	public enum CommandPaintFlags
	{
		None = 0,
		Horz = 0x1,
		Text = 0x2,
		Toolbar = 0x4,
		MenuBar = 0x8,
		Combo = 0x10,
		ComboEdit = 0x20,
		List = 0x40,
		NoCheck = 0x80,
		NoImage = 0x100,
		NoSelector = 0x200,
		NoListSel = 0x400,
		IndentText = 0x800,
		ForceDisabled = 0x1000,
		ForceOwnerDraw = 0x2000,
		MenuFixes = 0x4000,
	}

	[Flags]
	public enum CommandMenuFlags
	{
		None = 0,
		TopMenu = 0x1,
	}

	[Flags]
	public enum DrawItemCmdState
	{
		Default = 0,
		Selected = 0x1,
		Disabled = 0x2,
		Toolbar = 0x4,
		ComboBoxEdit = 0x8,
	}

	[Flags]
	public enum ToolBarFlags
	{
		None = 0,
		Hidden = 0x1,
		Vertical = 0x2,
		HideImages = 0x4,
		DirtyCommands = 0x8,
		ModalPressed = 0x10,
		NeedsLayout = 0x20,
	}

	[Flags]
	public enum LayoutFlags
	{
		None = 0,
		Recalc = 0x1,
		DockChanged = 0x2,
	}

	[Flags]
	public enum RealTimeFlags
	{
		None = 0,
		PushFront = 0x1,
		PushBack = 0x2,
		BufferFull = 0x4,
		FastScroll = 0x8,
	}

	[Flags]
	public enum DataProviderFlags
	{
		None = 0,
		ColumnNames = 0x1,
		ChangedEvent = 0x2,
		RandomData = 0x4,
		RequiredDataSize = 0x8,
		ItemProperties = 0x10,
		DelayReadToBind = 0x20,
	}

	[Flags]
	public enum GetInfoStringFlag
	{
		None = 0,
		EncodeChar = 0x1,
		EncodeTag = 0x2,
		EncodeWhite = 0x4,
		EncodeNewLine = 0x8,
		Title = 0x10,
		Url = 0x20,
	}

	/// <summary>What IContainerX.SolveAttach converts.</summary>
	public enum AttachOperation
	{
		GetTopLeft,
		GetLineFromLogical,
	}

	[Flags]
	public enum ContainerFlags
	{
		None = 0,
	}

	/// <summary>
	/// The extension lists of ExtensionCollection; the value indexes its extensionTypes table
	/// (object, IPaintX, IMouseX, IKeyboardX, IDataX).
	/// </summary>
	internal enum ExtensionKind
	{
		All = 0,
		Paint = 1,
		Mouse = 2,
		Keyboard = 3,
		Data = 4,
	}

	/// <summary>
	/// The item a legend or data grid highlight applies to; null while nothing is highlighted.
	/// </summary>
	internal class LegendTarget
	{
	}

	internal enum ChartError
	{
		None,
		GeneratingFile,
	}

	/// <summary>
	/// Sent with GalleryAttribute.InfoString: the HitType of the element in the low bits, plus
	/// whether the chart has X values and whether the gallery has YFrom values.
	/// </summary>
	[Flags]
	internal enum GalleryAttrFlag
	{
		HitTypeMask = 0xff,
		XData = 0x100,
		IniData = 0x200,
	}
}
