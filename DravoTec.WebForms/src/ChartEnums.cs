using System;

namespace DravoTec.WebForms
{
	/// <summary>
	/// The built-in chart types. The values run from 1 to 20: GlobalAttributes caches one gallery
	/// object per value, the toolbar maps commands 29481-29500 onto them, and the galleries test
	/// their own numbers (10 is Surface, 13 Doughnut).
	/// </summary>
	public enum Gallery
	{
		None = 0,
		Lines = 1,
		Bar = 2,
		Area = 3,
		Scatter = 4,
		Pie = 5,
		Curve = 6,
		Pareto = 7,
		Step = 8,
		HighLowClose = 9,
		Surface = 10,
		Radar = 11,
		Cube = 12,
		Doughnut = 13,
		Pyramid = 14,
		Bubble = 15,
		OpenHighLowClose = 16,
		Candlestick = 17,
		Contour = 18,
		CurveArea = 19,
		Gantt = 20,
	}

	/// <summary>What the end user may change; AllowDrag is bit 1 in the persisted mask.</summary>
	[Flags]
	public enum AllowChanges
	{
		None = 0,
		AllowDrag = 0x1,
		SeriesGallery = 0x2,
		Titles = 0x4,
		Fonts = 0x8,
		View3D = 0x10,
		Rotate = 0x20,
		Clipboard = 0x40,
		Print = 0x80,
		All = SeriesGallery | Titles | Fonts | View3D | Rotate | Clipboard | Print,
		Default = All,
	}

	/// <summary>
	/// Chart-wide styles. Monochrome, CrossHairs, ToolTips and ContextMenus (MenusOnDemand) keep the
	/// bits the data-binding persistence writes one by one.
	/// </summary>
	[Flags]
	public enum ChartStyles
	{
		None = 0,
		DoubleBuffer = 0x1,
		ScrollBars = 0x2,
		AllowScroll = 0x4,
		FastLegends = 0x8,
		NoLegInvalidate = 0x10,
		NoTextSmoothing = 0x20,
		OnlyChart = 0x40,
		PaintMarker = 0x80,
		PaintNoChart = 0x100,
		Monochrome = 0x200,
		SideBySide = 0x400,
		HideZLabels = 0x800,
		ForceDataDriven = 0x1000,
		Designer = 0x2000,
		UseCallbacksForEvents = 0x4000,
		Crosshairs = 0x10000,
		ToolTips = 0x20000,
		MenusOnDemand = 0x40000,
		Default = DoubleBuffer | AllowScroll | ToolTips | MenusOnDemand,
	}

	/// <summary>
	/// The chart's internal state. The low 16 bits are persisted ("InternalFlags"), 0xe0 of them
	/// also travel in the persistence flags; the bits from 0x10000 up only live at run time.
	/// </summary>
	[Flags]
	public enum ChartStateFlags
	{
		None = 0,
		DefaultButtons = 0x1,
		Interactive = 0x2,
		ImageMap = 0x4,
		HasUrls = 0x8,
		AlwaysPostBack = 0x10,
		Persisted = 0x20,
		CustomFont = 0x100,
		DesignSeriesInitialized = 0x200,
		PostBack = 0x400,
		ForceProtect = 0x800,
		SuspendRepaint = 0x10000,
		UserFont = 0x20000,
		k = 0x40000,
		Dirty = 0x80000,
		Disposing = 0x100000,
		Disposed = 0x200000,
		m = Disposing,
		IgnoreDataPointBinding = 0x800000,
		Serializing = 0x1000000,
		Callback = 0x2000000,
		AJAXCallback = 0x4000000,
		Initializing = 0x8000000,
		SkipOutputInit = 0x10000000,
		q = 0x20000000,
		r = 0x40000000,
	}

	/// <summary>
	/// The parts of a chart that ApplyUpdateFlags resets or releases; Dispose names them all.
	/// </summary>
	[Flags]
	internal enum ChartEventKind
	{
		a = 0x1,
		b = 0x2,
		c = 0x4,
		d = 0x8,
		e = 0x10,
		g = 0x20,
		h = 0x40,
		i = 0x80,
		k = 0x100,
		l = 0x200,
		m = 0x400,
		o = 0x800,
		p = 0x1000,
		q = 0x2000,
		ExtensionsChanged = l,
		Dispose = a | b | c | d | e | g | h | i | k | l | m | o | p | q,
	}

	/// <summary>
	/// The sections a chart file holds. Template (1109051) and the full set (2097151) are the
	/// masks the output settings give template and full files.
	/// </summary>
	[Flags]
	public enum FileContents
	{
		None = 0,
		General = 0x1,
		ColorsAndStyles = 0x2,
		Text = 0x4,
		Scale = 0x8,
		Titles = 0x10,
		SeriesAttributes = 0x20,
		TitlesText = 0x40,
		Data = 0x80,
		DataBind = 0x100,
		ScrollZoomInfo = 0x200,
		AxisSections = 0x400,
		DockableBars = 0x800,
		Internet = 0x1000,
		PrinterInfo = 0x2000,
		Extensions = 0x4000,
		Fonts = 0x8000,
		License = 0x10000,
		ReuseExtensions = 0x20000,
		Deserialized = 0x40000,
		PerPointAttributes = 0x100000,
		Template = General | ColorsAndStyles | Scale | Titles | SeriesAttributes | AxisSections | DockableBars | PrinterInfo | Extensions | Fonts | PerPointAttributes,
		Default = Template | Text | TitlesText | Data | ScrollZoomInfo | Internet,
	}

	public enum FileFormat
	{
		Binary,
		BinaryTemplate,
		Xml,
		Text,
		Bitmap,
		Jpeg,
		Png,
		Metafile,
		External,
	}

	public enum AxesStyle
	{
		None,
		FlatFrame,
		Frame3D,
		Math,
	}

	/// <summary>
	/// Axis styles. AutoScale, Notify, Hide (the inverted "Visible"), ForceZero and Inverted keep
	/// the bits the data-binding persistence names.
	/// </summary>
	[Flags]
	public enum AxisStyles
	{
		None = 0,
		ShowEnds = 0x1,
		Notify = 0x2,
		Staggered = 0x4,
		Centered = 0x8,
		HideText = 0x10,
		GridFront = 0x20,
		Hide = 0x40,
		BreakZero = 0x80,
		AutoFirstLabel = 0x100,
		AutoMinorStep = 0x200,
		RoundStep = 0x400,
		AllowHalf = 0x800,
		AutoScale = 0x1000,
		ForceZero = 0x2000,
		Show2Levels = 0x4000,
		LeftAligned = 0x8000,
		AutoLabelLayout = 0x10000,
		SingleLine = 0x20000,
		Inverted = 0x40000,
		LongTick = 0x80000,
		ManualAngle = 0x100000,
		NotClipped = 0x200000,
		RotateText = 0x400000,
		IgnoreLabels = 0x800000,
		AutoCenter = 0x1000000,
		DetectArea = 0x2000000,
		FixRightAligned = 0x4000000,
		ShowIntermediateLogLabels = 0x8000000,
		Default = AutoScale | ForceZero | BreakZero | AutoFirstLabel | AutoMinorStep | RoundStep | AutoLabelLayout | Centered,
	}

	/// <summary>The date formats come last: ValueFormat.IsDate tests Format >= Date.</summary>
	public enum AxisFormat
	{
		None,
		Number,
		Currency,
		Scientific,
		Percentage,
		Custom,
		Date,
		LongDate,
		Time,
		DateTime,
	}

	public enum AxisPosition
	{
		Near,
		Far,
		Left = Near,
		Top = Far,
	}

	[Flags]
	public enum TickMark
	{
		None = 0,
		Outside = 1,
		Inside = 2,
		Cross = Outside | Inside,
	}

	[Flags]
	public enum Interlaced
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	[Flags]
	public enum CustomGridLineStyles
	{
		None = 0,
		HideText = 0x1,
		ShowValue = 0x2,
		Hide = 0x4,
		BackOnly = 0x8,
		ColorText = 0x10,
		HideLine = 0x20,
		OutsideText = 0x40,
	}

	public enum BorderEffect
	{
		None,
		Raised,
		Dark,
		Light,
		Opposite,
		Shadow,
	}

	public enum MarkerShape
	{
		None,
		Rect,
		Circle,
		Triangle,
		Diamond,
		Marble,
		HorizontalLine,
		VerticalLine,
		Cross,
		InvertedTriangle,
		X,
		Picture,
		Many,
	}

	public enum BarShape
	{
		Rectangle,
		Cylinder,
		Pyramid,
		Cone,
	}

	public enum Stacked
	{
		No,
		Normal,
		Stacked100,
	}

	public enum Shadow
	{
		None,
		Fixed,
	}

	public enum ContentLayout
	{
		Near,
		Center,
		Far,
		Spread,
		Left = Near,
	}

	[Flags]
	public enum LegendBoxStyles
	{
		None = 0,
		Wordbreak = 0x1,
		HidePartial = 0x2,
		NoColor = 0x4,
		RightAlign = 0x8,
		ShowMenu = 0x10,
	}

	public enum DataElement
	{
		YValue,
		XValue,
	}

	public enum DataGridHighlightStyle
	{
		None,
		Marker,
		Text,
	}

	public enum ExplodingMode
	{
		None,
		First,
		Last,
		All,
	}

	[Flags]
	public enum RadarOptions
	{
		None = 0,
		ShowLines = 0x1,
		FillArea = 0x2,
		Circular = 0x4,
		Closed = 0x8,
		Clockwise = 0x10,
		Shadows = 0x20,
		Default = ShowLines | Closed | Clockwise,
	}

	[Flags]
	public enum RandomDataStyles
	{
		None = 0,
		Disabled = 0x1,
		XValues = 0x2,
		FromValues = 0x4,
		Labels = 0x8,
		NegativeValues = 0x10,
	}

	[Flags]
	public enum DataSourceStyles
	{
		None = 0,
		ReadXValues = 0x1,
		ReadYFromValues = 0x2,
		KeepLabels = 0x4,
		KeepScale = 0x8,
		KeepSeriesLegend = 0x10,
		Transpose = 0x20,
		DatesAsLabels = 0x40,
		RewindBeforeReading = 0x80,
		Default = RewindBeforeReading,
	}

	public enum FieldUsage
	{
		Default,
		NotUsed,
		Value,
		XValue,
		FromValue,
		Label,
		KeyLabel,
		RowHeading,
		ColumnHeading,
	}

	public enum RealTimeMode
	{
		Scroll,
		Loop,
	}

	public enum RealTimeAction
	{
		Append,
		PushFront,
	}

	public enum HighlightCondition
	{
		None,
		GreaterThan,
		LessThan,
		Click,
	}

	public enum HighlightSpeed
	{
		Slow,
		Normal,
		Fast,
	}

	public enum PageOrientation
	{
		Default,
		Portrait,
		Landscape,
	}

	public enum PersonalizeAction
	{
		Load = 1,
		Save = 2,
	}

	/// <summary>Attached is bit 8, cleared with the mask -9.</summary>
	[Flags]
	public enum PersonalizeFlags
	{
		None = 0,
		Enabled = 0x1,
		AutoLoad = 0x2,
		AutoSave = 0x4,
		Attached = 0x8,
		EnableRestore = 0x10,
		Disable = 0x20,
	}

	public enum GradientType
	{
		Vertical,
		Horizontal,
		ForwardDiagonal,
		BackwardDiagonal,
		Radial,
		Angled,
		ColorFromAndTo,
	}

	/// <summary>
	/// The toolbar and menu commands of a chart. A command's index in the command table is its id
	/// minus 29440 (ChartCommandHandler.FirstCommandId): the handler reaches Show3D at index 5, Zoom
	/// at 8, the stacked, axes-style and fill-mode groups at 61, 64 and 68, the compact steps at 119
	/// and the gallery commands from 29481. The two groups of six axis commands keep the order grid,
	/// interlaced, visible, show labels, vertical, two levels.
	/// </summary>
	public enum CommandId
	{
		Show3D = 29445,
		Cluster = 29447,
		Zoom = 29448,
		EditTitle = 29450,
		ExportData = 29457,
		Font = 29465,
		PointLabels = 29466,
		Gallery = 29480,
		StackedNo = 29501,
		AxesNone = 29504,
		FillModeSolid = 29508,
		Antialiasing = 29517,
		RotateX = 29519,
		RotateY = 29520,
		View3D = 29521,
		CompactNone = 29559,
		CompactDay = 29560,
		CompactMonth = 29562,
		CompactQuarter = 29563,
		CompactYear = 29564,
		ToolBar = 29566,
		MenuBar = 29567,
		DataGrid = 29568,
		LegendBox = 29569,
		Color = 29570,
		ColorCombo = 29571,
		ColorSelector = 29572,
		PaletteSelector = 29573,
		AxesSettings = 29574,
		Zoom100 = 29575,
		Zoom150 = 29576,
		Zoom200 = 29577,
		Zoom400 = 29578,
		ScrollBack = 29579,
		ScrollBackPage = 29580,
		ScrollForward = 29581,
		ScrollForwardPage = 29582,
		Line = 29583,
		TextColor = 29584,
		ShowText = 29585,
		AxisGrid = 29586,
		AxisInterlaced = 29587,
		AxisVisible = 29588,
		AxisShowLabels = 29589,
		AxisVertical = 29590,
		Axis2Levels = 29591,
		AxisXGrid = 29592,
		AxisXInterlaced = 29593,
		AxisXVisible = 29594,
		AxisXShowLabels = 29595,
		AxisXVertical = 29596,
		AxisX2Levels = 29597,
		CompactMarks = 29598,
		BringSeriesToFront = 29599,
		SendSeriesToBack = 29600,
		LoadPersonalized = 29601,
		SavePersonalized = 29602,
		RestoreDefaults = 29603,
		HelpContents = 29604,
		ToolLeft = 29605,
		ToolBottom = 29606,
		ContextMenuBack = 29607,
		ContextMenuAxis = 29608,
		ContextMenuAxisSection = 29609,
		ContextMenuBar = 29610,
		ContextMenuCustomGridLine = 29611,
		ContextMenuSeries = 29612,
		ContextMenuTitle = 29613,
		ContextMenuTool = 29614,
	}

	/// <summary>
	/// Context menus by their command position, as IUIObject.GetCommandMenu gives them: a point
	/// or series 33, a pane 34, an axis section 35, a title 36, a custom grid line 39; the axis
	/// menu (layout, font) comes just before them.
	/// </summary>
	internal enum UIType
	{
		LayoutFontAxis = 32,
	}

	[Flags]
	public enum CommandStyles
	{
		None = 0,
		TwoState = 0x1,
		Group = 0x2,
		GroupHead = 0x4 | Group,
		Selector = 0x8,
		SelectorChild = 0x10,
		VirtualList = 0x20,
		OwnerDraw = 0x40,
		ChildImage = 0x80,
		PreferImage = 0x100,
		ShowTextOnly = 0x200,
		SmartList = 0x400,
	}

	/// <summary>Title flags; PlotAreaOnly is bit 1 and RichText bit 16 in the persisted mask.</summary>
	[Flags]
	public enum TitleFlags
	{
		None = 0,
		PlotAreaOnly = 0x1,
		plotAreaOnly = PlotAreaOnly,
		Docked = 0x2,
		OneDock = 0x4,
		FullDock = 0x8,
		RichText = 0x10,
		Unused = 0x20,
		Showing = 0x40,
		WasValidated = 0x80,
		ClipRect = 0x100,
		TitleAll = 0x200,
	}

	internal enum LogLevel
	{
		Error,
		Warning,
		Info,
	}

	/// <summary>Image map area shapes.</summary>
	internal enum AreaShape
	{
		Rectangle2,
		Circle2,
		Polygon,
		Diamond2,
	}

	/// <summary>How series areas are filled; the fill-mode commands start at index 68.</summary>
	public enum FillMode
	{
		Solid,
		Pattern,
		Gradient,
		Monochrome,
	}
}
