using System;

namespace DravoTec.WebForms.Internal
{
	[Flags]
	public enum RepaintFlags
	{
		None				= 0,
		LeftMargin			= 1,		// one margins have changed
		TopMargin			= 2,
		RightMargin			= 4,
		BottomMargin		= 8,
		/// <summary>
		/// Margins = 1 | 2 | 4 | 8 = 15, every side.
		/// </summary>
		Margins				= 15,
		SizeChanged			= 16,		// size (handler painting) changed, set from on Size event handler
		Invalidate			= 32,		// invalidate the screen or just call Refresh for painting to occur
		Update3D			= 64,		// update 3D graphics such as shading and lighting
		ReorderSeries		= 128,		// series ordering or visibility has changed
		DataGrid			= 256,		// update data grid
		LegendBox			= 512,		// update legend box
		ToolBar				= 1024,		// update toolbar
		MenuBar				= 2048,		// update menu bar, update context menu
		RecalcLayout		= 4096, 	// recalculate layout, sub-coordinates
		InvalidateFrame		= 8192,		// call both Invalidate and Update on the frame itself
		DataBind			= 16384,	// refill data grid
		GalleryCheck		= 32768,	// check series gallery part in context menu
		CommandsOther		= 65536,	// check other commands in the context menu
		CommandsGallery		= 131072,	// check just gallery commands in the context menu
		Commands3D			= 262144,	// check the 3D commands in the context menu
		CommandsAxis		= 524288,	// check axis commands in the context menu
		/// <summary>
		/// CommandsAll = 65536 + 131072 + 262144 + 524288 = 983040, all four command checks.
		/// </summary>
		CommandsAll			= 983040,	// check all commands in the context menu
		ApplyToAll			= 1048576,	// apply gallery changes to all series (otherwise by default it is just link series)		
		RecalcScale			= 2097152,	// recalculate axis increment, etc.
		/// <summary>
		/// Suppresses marking the control dirty for this repaint.
		/// </summary>
		NoDirty				= 4194304,	// do not mark the control as dirty
		ReloadDesignTimeData
							= 8388608,	// reload design-time fields of the object
		RefreshSpecialObjects
			                = 16777216, // update special data-model objects (i.e. ContourPlot)
		AttributesChanged	= 33554432, // one or several attributes were changed that may cause change of rendering
		/// <summary>
		/// RecalcLayout plus bit 0x4000000, i.e. 4096 + 67108864 = 67112960; it still contains
		/// plain RecalcLayout.
		/// </summary>
		RecalcLayoutFull	= RecalcLayout | 0x4000000,
		/// <summary>
		/// InvalidateAll = 1048576 | 32 = 1048608.
		/// </summary>
		InvalidateAll		= ApplyToAll | Invalidate,

		// Names the chart code uses for these bits. A margin bit is 1 << DockArea, and the
		// axis bits follow the margin the axis sits in.
		MarginLeft			= LeftMargin,
		MarginTop			= TopMargin,
		MarginRight			= RightMargin,
		MarginBottom		= BottomMargin,
		Left				= LeftMargin,
		Top					= TopMargin,
		Right				= RightMargin,
		Bottom				= BottomMargin,
		UpdateLeftMargin	= LeftMargin,
		UpdateTopMargin		= TopMargin,
		UpdateRightMargin	= RightMargin,
		UpdateBottomMargin	= BottomMargin,
		repaint_x_pos		= LeftMargin,
		repaint_y_pos		= TopMargin,
		repaint_x_size		= RightMargin,
		repaint_y_size		= BottomMargin,
		AxisY				= LeftMargin,
		AxisX2				= TopMargin,
		AxisY2				= RightMargin,
		AxisX				= BottomMargin,
		Scale				= SizeChanged,		// resize the scale: ChartScaleInfo.PaintScale
		Size				= SizeChanged,
		Attributes			= Update3D,			// re-read the 3D flags of the series attributes
		Data3D				= Update3D,
		Remap				= ReorderSeries,
		Legend				= LegendBox,
		Legends				= LegendBox,
		LegendArea			= LegendBox,
		LegendContent		= LegendBox,
		PlotLegend			= LegendBox,
		ChkLegend			= LegendBox,
		UpdateLegend		= LegendBox,
		NeedLegendRearrange	= LegendBox,
		RecBuffherLayout	= DataGrid,
		Layout				= RecalcLayout,
		AxesLayout			= RecalcLayout,
		NewChartLayout		= RecalcLayout,
		NeedsRestart		= RecalcLayout,
		Dock				= RecalcLayout,
		Pane				= RecalcLayout,
		Panes				= RecalcLayout,
		Position			= RecalcLayout,
		CalculateAreas		= RecalcLayout,
		ChartArea			= RecalcLayout,
		ControlMargin		= RecalcLayout,
		ControlMarginWidth	= RecalcLayout,
		ChkTitle			= RecalcLayout,
		NotFit				= RecalcLayout,
		NoFitX				= RecalcLayout,
		NoFitY				= RecalcLayout,
		UpdateFont			= RecalcLayout,
		ScaleCSS			= RecalcLayout,
		xContainer			= RecalcLayout,
		PlotAreaOnly		= RecalcLayout,
		Paint				= InvalidateFrame,	// repaint only; the server renders whole images
		PaintDC				= InvalidateFrame,
		Redraw				= InvalidateFrame,
		RepaintScreen		= InvalidateFrame,
		RepaintChart		= InvalidateFrame,
		Render				= InvalidateFrame,
		FullRepaint			= InvalidateFrame,
		InvalidateGraphs	= InvalidateFrame,
		VisualData			= InvalidateFrame,
		Simple				= InvalidateFrame,
		InvalidatePointLabels = InvalidateFrame,
		SetDirty			= InvalidateFrame,
		Serialize			= InvalidateFrame,
		ExternalZoom		= InvalidateFrame,
		Data				= DataBind,			// re-read the data source: ChartScaleInfo.CommitData
		DataChanged			= DataBind,
		Commands			= CommandsOther,
		Gallery				= CommandsGallery,
		View3DProps			= Commands3D,
		RecalcAxes			= CommandsAxis,
		ExecCommands		= CommandsAll,
		DataArrays			= RecalcScale,
		DataValues			= RecalcScale,
		DataAll				= RecalcScale,
		DataAdded			= RecalcScale,
		UpdateData			= RecalcScale,
		Logical				= RecalcScale,
		RecalcMaximum		= RecalcScale,
		ResetScaleData		= RecalcScale,
		FormatAxes			= RecalcScale,
		AxesNumbers			= RecalcScale,
		Calculations		= RecalcScale,
		Recalc				= RecalcScale,
		ComputePosState		= RecalcScale,
		Optimize			= RecalcScale,
		UpdateZoomLimits	= RecalcScale,
		UpdateScalesFonts	= RecalcScale,
		InvalidateAxes		= RecalcScale,
		RedrawAxes			= RecalcScale,
		Axes				= RecalcScale,
		Axis				= RecalcScale,
		AxisContent			= RecalcScale,
		AxisLabels			= RecalcScale,
		Labels				= RecalcScale,
		LabelNames			= RecalcScale,
		Level3				= RecalcScale,
		Contents			= RecalcScale,
		AxesArea			= RecalcScale,
		Overview			= RecalcScale,
		DoFullPipe			= RecalcScale,
		BuildSeries			= RecalcScale,
		NoPersonalize		= NoDirty,
		NoSave				= NoDirty,
		NoRecalc			= None,
		NoTitleRecalc		= None,
		AppearanceChanged	= AttributesChanged,
		ApplyAttributes		= AttributesChanged,
		SeriesAttributes	= AttributesChanged,
		SeriesLook			= AttributesChanged,
		SeriesBoth			= AttributesChanged,
		PointLook			= AttributesChanged,
		PointColors			= AttributesChanged,
		ResetPreRendering	= AttributesChanged,
		NeedBackgroundReset	= AttributesChanged,
		Options				= AttributesChanged,
		ToggleExcludeMarker	= AttributesChanged,
		NewClienSideXml		= AttributesChanged,
		MarkerImage			= RecalcLayout,	// a layout update is pending: Chart.9 lays the chart out again and consumes it
		Adornment			= 0x10000000,		// the adornments are told: Chart.ProcessRepaint
		Default				= RecalcLayout | Invalidate,
		All					= Margins | SizeChanged | Invalidate | Update3D | ReorderSeries | DataGrid | LegendBox |
							  ToolBar | MenuBar | RecalcLayout | InvalidateFrame | CommandsAll | RecalcScale | AttributesChanged,
	};
}
