/*
 * Partial piece of a data-bound Web Forms chart control, holding its default setup, lazily loaded
 * shared resources, license key handling, teardown, toolbar command wiring, layout and paint
 * helpers, and series index mapping. InitializeDefaults builds the sub-objects and the
 * ChartScaleInfo renderer that most other methods read. Style changes are mirrored into the
 * renderer's style mask. UpdateLayout arranges and scales the chart according to the renderer's
 * pending-update bits, and PaintBarPart then paints through a new MarkerPainter. Static resource
 * managers, resource sets and the default palette are shared by every instance and created on
 * first use by EnsureResources.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <include file='BRATETOWebForms/asp_chart_doc.xml' path='doc/doc[@for="Chart"]/Chart/*' />
	[Designer(typeof(DravoTec.WebForms.Internal.WebFormsDesigner))]
	[System.Runtime.InteropServices.ComVisible(false)]
	[LicenseProvider(typeof(DravoTec.WebForms.Internal.ChartLicenseProvider))]
	[ToolboxData("<{0}:Chart runat=server></{0}:Chart>")]
	[DefaultProperty("AllSeries")]
	public partial class Chart : DataBoundControl, IDeserializationCallback, DravoTec.WebForms.Internal.IFrameClient, IAdornmentHost, IContainerX, DravoTec.WebForms.Internal.IDualData, DravoTec.WebForms.Internal.IDataAmbient, DravoTec.WebForms.Internal.IPaintDCHost, DravoTec.WebForms.Internal.IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, DravoTec.WebForms.Internal.IServerControl, DravoTec.WebForms.Internal.IMapHost
	{
		internal const int DefaultMargin = 9;
		private const int DefaultPadding = 15;
		internal const int DefaultWidth = 375;
		internal const int DefaultHeight = 250;
		internal const Gallery DefaultGalleryType = DravoTec.WebForms.Gallery.Gantt;
		internal const string DefaultMaskName = "Mask.Default";
		public const double Hidden = 1E+108;
		[EditorBrowsable(EditorBrowsableState.Never), System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public const Gallery DefaultGallery = DravoTec.WebForms.Gallery.Lines;
		private const ChartStateFlags DefaultState = DravoTec.WebForms.ChartStateFlags.DefaultButtons;
		internal const string DesignerAssemblyName = "DravoTec.Designer, Version=7.0.3754.18536";

		/// <summary>
		/// Holds the chart's own values; InitializeDefaults also assigns the same instance to
		/// seriesData.
		/// </summary>
		private DataValues dataValues;
		private DataValues seriesData;
		private DataSourceSettings dataSourceSettings;
		private Margins plotAreaMargin;
		private ChartStyles chartStyles;
		private AllowChanges allowChanges;
		private DravoTec.WebForms.Internal.SmoothFlags smoothFlags;
		private bool isDirty;
		private DravoTec.WebForms.Internal.AmbientColor backColorAmbient;
		private DravoTec.WebForms.Internal.AmbientColor plotAreaColorAmbient;
		private DravoTec.WebForms.Internal.AmbientColor foreColorAmbient;
		private Color pageColor;
		private DravoTec.WebForms.Internal.Palette activePalette;
		private AxesStyle axesStyle;
		private ChartStateFlags stateFlags;
		private string toolTipFormat;
		private FileContents contentFlags;
		private FileContents fileContents;
		private DravoTec.WebForms.Internal.AmbientCulture ambientCulture;
		private Attributes3D view3D;
		private DravoTec.WebForms.Internal.RuntimeLicense licenseInfo;
		/// <summary>
		/// These statics are shared by all Chart instances and are filled once by EnsureResources
		/// and EnsureBratetoStrings.
		/// </summary>
		private static ResourceManager resourceManager;
		private static ResourceSet resourceSet;
		private static ResourceSet bratetoStringsResourceSet;
		private DravoTec.WebForms.Internal.IAdornment adornment;
		private AxisXCollection axesX;
		private GlobalAttributes globalAttributes;
		private SeriesAttributesCollection seriesAttributes;
		private PointAttributesCollection pointAttributes;
		private TitleCollection titles;
		private PaneCollection panes;
		private HighlightAttributes highlight;
		private ConditionalAttributesCollection conditionalAttributes;
		private RandomData randomData;
		private PersonalizeAttributes personalizeAttributes;
		private ExtensionCollection extensions;
		private Printer printer;
		private Font chartFont;
		private LegendBox legendBox;
		private DataGrid dataGrid;
		private DravoTec.WebForms.Internal.IFrame frame;
		private CommandCollection commands;
		private ToolBar toolBar;
		private ToolBar menuBar;
		private ChartCommandHandler commandHandler;
		private string[] activePaletteNames;
		private Hashtable cache;
		private int codePage;
		private ChartContext dataMap;
		/// <summary>
		/// Shared by every chart and created under the lock in EnsureResources; InitializeDefaults
		/// copies this reference as the active palette.
		/// </summary>
		private static DravoTec.WebForms.Internal.Palette defaultPalette;
		private static string[] defaultSeriesNames;
		private DravoTec.WebForms.Internal.ILegendItemCollection[] legendItemCollections;
		private CustomPaintEventHandler customPaintBefore;
		private CustomPaintEventHandler customPaintAfter;
		private AxisLabelEventHandler axisLabelHandler;
		private PointLabelEventHandler pointLabelHandler;
		private PaintMarkerEventHandler paintMarkerBefore;
		private PaintMarkerEventHandler paintMarkerAfter;
		private ConditionalAttributesEventHandler conditionalAttributesHandler;
		private CommandUIEventHandler commandUIBefore;
		private CommandUIEventHandler commandUIAfter;
		private ChangedByUserEventHandler changedByUserHandler;
		private AxisEventHandler axisHandler;
		private EventHandler initHandler;
		private UserZoomingEventHandler userZoomingHandler;
		private EventHandler attributesChangedHandler;
		private DravoTec.WebForms.Internal.IOutputWriter outputWriter;
		private DravoTec.WebForms.Internal.IOutputWriter outputWriter2;
		private DravoTec.WebForms.Internal.IStateAndOutputHandler stateAndOutputHandler;
		private string renderFormat;
		private ImageSettings imageSettings;
		private DravoTec.WebForms.Internal.OutputInfoFlags outputFlags;
		private string contentUrlFolder;
		private byte[] outputBytes;
		private int outputLength;
		private string errorText;
		private Exception lastException;
		private string callbackResult;
		private bool hasCallbackResult;
		private string clientState;
		private string clientScript;
		private string clientId;
		private string proxyUri;
		private bool isInitialized;
		private string callbackResult2;
		private static int instanceCounter;
		private int dataSourceIdOverrideDepth;
		private string dataKeyText;
		private bool isDataBinding;
		private object dataSourceCache;
		private string callbackOutput;
		private DravoTec.WebForms.Internal.SpecialObjectsCollection specialObjects;
		private bool initialized;
		private readonly Color backColor;
		private EventHandler adornmentDirty;
		private HitTestEventHandler hitTestHandler;
		private PersonalizeEventHandler personalizeHandler;
		private UserCallbackEventHandler userCallbackHandler;

		#region Constructors
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DravoTec.WebForms.Internal.IFrame CreateFrame(DravoTec.WebForms.Internal.IFrameClient client)
		{
			return new DockableFrame(client);
		}

		// ------------------------------------------------------------------------
		internal static void EnsureResources()
		{
			// Checked once without the lock and again inside it, so only the first caller builds
			// the manager even when threads race, and later calls skip the lock entirely.
			if(resourceManager == null)
				lock(eventLock)
				{
					if(resourceManager == null)
					{
						string strNamespace = typeof(Chart).Namespace;
						// The base name passed on is "Res." plus this namespace, which
						// GetResourceName then prefixes with the ChartResources namespace.
						resourceManager = CreateResourceManager("Res." + strNamespace, null);
						resourceSet = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
						// The invariant-culture set is handed to the license helper, so the helper
						// depends on this method having run first.
						DravoTec.WebForms.Internal.LicenseHelper.SetResourceSet(resourceSet);
					}
					// Checked separately from the manager so the palette is still created when the
					// manager was already set up.
					if(defaultPalette == null)
						defaultPalette = new DravoTec.WebForms.Internal.Palette("Default");
				}
		}

		// ------------------------------------------------------------------------
		internal static object GetResourceObject(string name, bool required)
		{
			return DrawingHelper.GetResourceObject(resourceSet, name, required);
		}

		/// <summary>
		/// Order matters: the renderer must exist before SetStyles, which writes its style mask,
		/// and dataValues must be assigned before renderer.GetDataSource runs.
		/// </summary>
		internal void InitializeDefaults()
		{
			plotAreaMargin = new Margins(this);
			frame = new DockableFrame(this);
			view3D = new Attributes3D(this);
			renderer = new ChartScaleInfo(this);
			contentFlags = DravoTec.WebForms.FileContents.Default;
			fileContents = DravoTec.WebForms.FileContents.Template;
			panes = new PaneCollection((DravoTec.WebForms.Internal.IAmbient)this);
			axesX = new AxisXCollection(this);
			globalAttributes = new GlobalAttributes(this);
			globalAttributes.ApplyGalleryType(DravoTec.WebForms.Gallery.Lines, 1, null, null, true);
			// Takes the static default palette from EnsureResources; if that method has not run
			// yet, this stays null.
			this.activePalette = defaultPalette;
			this.allowChanges = DravoTec.WebForms.AllowChanges.Default;
			this.SetStyles(ChartStyles.Default);
			smoothFlags = DravoTec.WebForms.Internal.SmoothFlags.DataText | DravoTec.WebForms.Internal.SmoothFlags.Annotations | DravoTec.WebForms.Internal.SmoothFlags.Adornments;
			// Both fields point at one DataValues instance until something replaces seriesData.
			seriesData = dataValues = new DataValues(this);
			renderer.GetDataSource();
			axesStyle = DravoTec.WebForms.AxesStyle.FlatFrame;
			chartFont = null;
			highlight = new HighlightAttributes(this);
			personalizeAttributes = new PersonalizeAttributes(this);
			this.backColorAmbient = new DravoTec.WebForms.Internal.AmbientColor(DravoTec.WebForms.Internal.ElementColor.Backcolor);
			this.plotAreaColorAmbient = new DravoTec.WebForms.Internal.AmbientColor(DravoTec.WebForms.Internal.ElementColor.Forecolor);
			this.foreColorAmbient = new DravoTec.WebForms.Internal.AmbientColor(DravoTec.WebForms.Internal.ElementColor.AxisEditingBackColor);
			ambientCulture = new DravoTec.WebForms.Internal.AmbientCulture();
			SetDefaultBorder();
			SetDefaultBackground();
			LegendBox.Visible = true;
		}
		#endregion

		#region Destructors
		// ------------------------------------------------------------------------
		private void DisposeResources()
		{
			// Both flags are set before anything is released, so AddDockableBar skips PostAdd for
			// bars added during teardown.
			stateFlags |= ChartStateFlags.Disposing | ChartStateFlags.Disposed;
			// The font is released only when the UserFont flag is clear, that is when the chart
			// did not receive it from a caller.
			DrawingHelper.DisposeFont(ref chartFont, (stateFlags & ChartStateFlags.UserFont) == 0);

			if(globalAttributes != null)
				((IDisposable)globalAttributes).Dispose();
			if(frame != null)
				frame.Dispose();
			if(adornment != null)
			{
				((IDisposable)adornment).Dispose();
				adornment = null;
			}

			// Runs after the frame and adornment are released but before the 3D engine, axes,
			// panes and bars.
			ApplyUpdateFlags(ChartEventKind.Dispose);

			// The 3D engine is optional, while axesX and panes are disposed without a null check
			// and so rely on InitializeDefaults having created them.
			if(renderer.m_engine3D != null)
				((IDisposable)renderer.m_engine3D).Dispose();

			((IDisposable)axesX).Dispose();
			((IDisposable)panes).Dispose();
			DrawingHelper.DisposeIfPossible(toolBar);
			DrawingHelper.DisposeIfPossible(menuBar);
			DrawingHelper.DisposeIfPossible(legendBox);
			DrawingHelper.DisposeIfPossible(dataGrid);
			DrawingHelper.DisposeIfPossible(highlight);
			DrawingHelper.DisposeIfPossible(printer);
		}
		#endregion

		// ------------------------------------------------------------------------
		[EditorBrowsable(EditorBrowsableState.Never)]
		static public void SetLicenseString(string licenseString)
		{
			EnsureResources();
			// A null string clears the cached license; a non-null string only takes effect when no
			// license is cached, so a second key is ignored until the cache is cleared.
			if(licenseString == null) { ChartLicenseProvider.cachedLicense = null; return; }

			RuntimeLicense license = ChartLicenseProvider.cachedLicense;
			if(license == null)
			{
				license = new RuntimeLicense(typeof(Chart));
				license.SetLicenseKey(licenseString);
				ChartLicenseProvider.cachedLicense = license;
			}
		}

		// ------------------------------------------------------------------------
		static void ValidateLicense(RuntimeLicense license, string licensedComponents, ElementFlags componentFlags)
		{
			// The feature flags are ORed, so flags already set on the license are kept and
			// componentFlags is added to them.
			license.SetLicenseKey(licensedComponents);
			license.SetFeatureFlags(license.GetFeatureFlags() | componentFlags);

			// This only acts when the key leaves the license invalid while the process is marked
			// licensed: a sample tick turns the process-wide licensed state off, and otherwise the
			// invalid mark is cleared.
			if(license.IsInvalid() && RuntimeLicense.IsLicensed())
			{
				if(license.IsSampleTick())
					RuntimeLicense.SetLicensed(false);
				else
					license.ClearInvalid();
			}
		}

		// ------------------------------------------------------------------------
		internal DravoTec.WebForms.Internal.RuntimeLicense License
		{
			get { return licenseInfo; }
		}

		// ------------------------------------------------------------------------
		internal DravoTec.WebForms.Internal.IFrame Frame
		{
			get { return frame; }
		}

		#region Properties
		internal void SetChartFont(Font font)
		{
			// The old font is released only if it is a different object; the UserFont test still
			// reflects the old font because the flag is updated afterwards.
			if(chartFont != font)
				DrawingHelper.DisposeFont(ref chartFont, (stateFlags & ChartStateFlags.UserFont) == 0);

			if(font != null)
			{
				chartFont = font;
				stateFlags |= ChartStateFlags.UserFont;
			}
			else
			{
				chartFont = null;
				stateFlags &= ~ChartStateFlags.UserFont;
			}
			// Any font change, including a reset to null, triggers a font update and CSS scaling
			// repaint.
			this.ProcessRepaint(RepaintFlags.UpdateFont | RepaintFlags.ScaleCSS);
		}
		#endregion

		#region Methods
		#region Toolbar
		internal void InitCommandHandler(bool attach)
		{
			// A newly created handler is always attached, whatever the caller passed.
			if(commandHandler == null)
			{
				commandHandler = new ChartCommandHandler();
				attach = true;
			}
			if(attach)
				commandHandler.AttachChart(this);
		}

		internal void EnsureCommands(bool initialize, bool rebuild, bool toolBarOnly)
		{
			// Creating the collection forces both initialization and a full rebuild, so the first
			// call always populates the commands.
			if(commands == null)
			{
				commands = new CommandCollection();
				initialize = true;
				rebuild = true;
			}
			if(initialize)
				ToolBarBuilder.InitializeCommands(this, rebuild, toolBarOnly);
		}

		internal void RepaintIfReady(RepaintFlags flags)
		{
			if(commandHandler != null)
				commandHandler.UpdateCommandStates(flags);
		}

		/// <summary>
		/// Passing false makes sure a handler exists without attaching it again when one is already
		/// present.
		/// </summary>
		internal void HandleCommand(object sender, CommandsEventArgs e)
		{
			this.InitCommandHandler(false);
			commandHandler.OnCommandEvent2(sender, e);
		}

		internal void SetGalleryForSeries(int series, int command)
		{
			Gallery gallery;
			// Commands in the range 29481 to 29500 are shifted down, so 29481 becomes gallery 1
			// and 29500 becomes gallery 20; any other command value is cast to Gallery directly.
			if(command < 29481 || command > 29500)
				gallery = (Gallery)command;
			else
				gallery = (Gallery)(command - 29481 + 1);

			SeriesAttributes seriesAttr;
			// With -1 the global attributes are updated and no single series has its Gallery set.
			if(series == -1)
				seriesAttr = globalAttributes;
			else
			{
				seriesAttr = Series[series];
				seriesAttr.Gallery = gallery;
			}

			// A repaint is requested only when UpdateSeriesForGallery returns false.
			if(!globalAttributes.UpdateSeriesForGallery(seriesAttr, gallery, true))
				this.RepaintIfReady(RepaintFlags.Gallery);
		}

		void AddDockableBar(DravoTec.WebForms.Internal.IDockableBar barNewest)
		{
			frame.Add(barNewest, IsDesignMode);

			// A new bar is switched off double buffering whenever the chart style does not include
			// DoubleBuffer.
			if((chartStyles & ChartStyles.DoubleBuffer) == 0)
				barNewest.BarEvent(DravoTec.WebForms.Internal.BarEvent.SetDoubleBuffer, false);
			if((stateFlags & ChartStateFlags.Disposing) == 0)
				frame.PostAdd(barNewest);
		}
		#endregion

		// ------------------------------------------------------------------------
		internal MarkerPainter PaintBarPart(DravoTec.WebForms.Internal.PaintBar paintBars, IGraphicsEx gx)
		{
			// Paint extensions receive the control rectangle, the printing state and the logical
			// scale values before the chart itself is painted.
			if((paintBars & DravoTec.WebForms.Internal.PaintBar.Background) != 0)
			{
				if(extensions != null)
					extensions.InvokeExtensionMethod(ExtensionKind.Paint, DravoTec.WebForms.Internal.IPaintXMethod.PaintBackground, new object[] { gx, (Rectangle)renderer.m_rcControl, renderer.IsPrinting, renderer.m_nLogX, renderer.m_nLogY });
				// When a border is requested and the frame has a full border, the border
				// background is painted too.
				if((paintBars & DravoTec.WebForms.Internal.PaintBar.Border) != 0 && frame.FullBorder)
					paintBars |= DravoTec.WebForms.Internal.PaintBar.BorderBackground;
			}
			MarkerPainter painter = new MarkerPainter(this, false, true);
			painter.m_wPaintBar = paintBars;
			painter.m_gx = gx;
			// The painter is stored as the active painter before PaintChart runs; its result code
			// is not used.
			activePainter = painter;
			int paintResult;
			painter.PaintChart(frame, paintBars, out paintResult);
			return painter;
		}

		// ------------------------------------------------------------------------
		void UpdateLayout(IGraphicsEx gx, bool printing, ref Rectangle rcBackground)
		{
			// While the frame's ignore count is positive, layout is skipped entirely.
			if(frame.IgnoreLayout>0)
				return;

			bool mustDispose = false;

			// Without a caller-supplied graphics a temporary one is created from the control and
			// disposed at the end.
			if(gx == null)
			{
				gx = DrawingHelper.CreateGraphicsEx(this);
				mustDispose = true;
			}

			// Arranging comes before scaling, so PaintScale works on the freshly arranged layout.
			if(((int)renderer.m_pendingUpdates & 0x1000) != 0)
				this.ArrangeChart(gx, false);

			if(((int)renderer.m_pendingUpdates & 0x10) != 0)
			{
				// An empty rectangle means the caller supplied none, and the client rectangle is
				// used instead; the result flows back through the ref parameter.
				if(rcBackground.IsEmpty)
					rcBackground = this.GetClientRectangle();
				renderer.PaintScale(gx, printing, ref rcBackground);
			}

			if(mustDispose)
				((IDisposable)gx).Dispose();
		}

		// ------------------------------------------------------------------------
		void RefreshLayout()
		{
			// Both helpers pass an empty rectangle so UpdateLayout falls back to the client
			// rectangle.
			Rectangle rc = Rectangle.Empty;
			UpdateLayout(null, renderer.IsPrinting, ref rc);
		}
		void RefreshLayoutWith(IGraphicsEx gx, bool flag)
		{
			Rectangle rc = Rectangle.Empty;
			UpdateLayout(gx, flag, ref rc);
		}

		// ------------------------------------------------------------------------
		void SetStyles(ChartStyles cs)
		{
			// The renderer keeps its own copy of the styles, so every change must update both.
			chartStyles = cs;
			renderer.m_chartStyleMask = cs;
		}

		// ------------------------------------------------------------------------
		void ApplyStyles(ChartStyles cs, bool flag)
		{
			// Sets or clears only the bits in cs, keeping the rest, then syncs the renderer.
			if(flag)
				chartStyles |= cs;
			else
				chartStyles &= ~cs;
			renderer.m_chartStyleMask = chartStyles;
		}

		// ------------------------------------------------------------------------
		internal bool HasStyle(ChartStyles cs)
		{
			// True if any bit of cs is set, not all of them: with DoubleBuffer set,
			// HasStyle(DoubleBuffer | other) is true.
			if((chartStyles & cs) == 0)
				return false;
			return true;
		}

		// ------------------------------------------------------------------------
		internal bool IsAllowed(AllowChanges cs)
		{
			// As with HasStyle, any one matching bit is enough.
			if((allowChanges & cs) == 0)
				return false;
			return true;
		}

		// ------------------------------------------------------------------------
		internal SeriesAttributes GetSeriesAttributes2(int series)
		{
			// Index -1 stands for the global attributes.
			if(series == -1)
				return globalAttributes;

			SeriesAttributes seriesAttr = null;
			if(seriesAttributes != null)
				seriesAttr = seriesAttributes.GetAttributes(series);

			// A series with no entry of its own in the per-series collection falls back to the
			// attributes the global object holds for it.
			if(seriesAttr == null)
				seriesAttr = globalAttributes.GetSeriesAttributes(series);
			return seriesAttr;
		}

		// ------------------------------------------------------------------------
		internal void MapSeriesIndex(int actual, out int first, out int range)
		{
			// With several galleries in use, series are walked in groups of the series each
			// gallery paints, and the group containing actual is returned.
			if(globalAttributes.HasMultiFlag(DravoTec.WebForms.Internal.MultiFlag.Gallery) && this.HasMultiMask())
			{
				int seriesPaint = 0;
				range = 1;
				first = -1;
				while(seriesPaint < renderer.m_seriesCount)
				{
					SeriesAttributes seriesAttr = Series[seriesPaint];
					DravoTec.WebForms.Internal.IGalleryType gallery = seriesAttr.GalleryType;
					int indexGallery = seriesAttr.GalleryIndex;
					// A NumSeriesPaint attribute of type int overrides the gallery's own series
					// count.
					object o = gallery.GetAttr(indexGallery, DravoTec.WebForms.Internal.GalleryAttribute.NumSeriesPaint, null, null);

					int count;
					if(o is int)
						count = (int)o;
					else
						count = gallery.GetNumSeries(indexGallery);

					// Example with paint counts 2, 1 and 3 and actual 3: sums 0 and 2 are passed,
					// then 3+3 > 3 gives first 3 and range 3.
					if(seriesPaint + count > actual)
					{
						range = count;
						first = seriesPaint;
						return;
					}
					seriesPaint += count;
				}
				// When no group contains actual, first stays -1 and range 1.
				return;
			}

			// If the per-series collection exists but has no entry, attrs becomes null and the
			// global object's series attributes are used.
			SeriesAttributes attrs = globalAttributes;
			if(seriesAttributes != null)
				attrs = seriesAttributes.GetAttributes(actual);
			if(attrs == null)
				attrs = globalAttributes.GetSeriesAttributes(actual);

			range = attrs.PaintSeriesCount();
			// The index is rounded down to the start of its group: actual 5 with range 2 gives
			// first 4.
			if(range != 1)
				first = actual / range * range;
			else
				first = actual;
		}

		// ------------------------------------------------------------------------
		internal static string GetResourceName(string stResource)
		{
			return typeof(ChartResources).Namespace + "." + stResource;
		}
		// ------------------------------------------------------------------------
		internal static ResourceManager CreateResourceManager(string stBaseName, Type type)
		{
			return new ResourceManager(Chart.GetResourceName(stBaseName), typeof(Chart).Assembly, type);
		}

		internal static string FormatPersonalizationKey(string textDefault)
		{
			// For example "Title" becomes "_Title_pers", using the invariant culture so the key is
			// the same everywhere.
			return String.Format(CultureInfo.InvariantCulture, "_{0}_pers", textDefault);
		}

		internal CultureInfo CultureResource
		{
			get {
				// An ambient culture follows the current UI culture of the thread; otherwise the
				// stored culture is used.
				if(ambientCulture.IsFromAmbient)
					return System.Globalization.CultureInfo.CurrentUICulture;
				return ambientCulture.Get(null);
			}
		}
		// -------------------------------------------------------------------------
		internal ResourceSet GetResourceSet(string stBaseName, Type type)
		{
			ResourceManager rm = CreateResourceManager(stBaseName, type);
			// Looks up the set for CultureResource, creating it if needed and falling back to
			// parent cultures.
			return rm.GetResourceSet(CultureResource, true, true);
		}

		// ------------------------------------------------------------------------
		internal void EnsureBratetoStrings()
		{
			// Loaded once with the culture in effect at the first call; later calls keep that set
			// even if CultureResource changes.
			if(bratetoStringsResourceSet == null)
			{
				bratetoStringsResourceSet = GetResourceSet("BratetoStrings", null);
			}
		}


		/// <summary>
		/// Any non-zero feature flag counts as an error.
		/// </summary>
		internal bool HasLicenseError { get { return licenseInfo.GetFeatureFlags() != 0; } }
		internal bool IsSerializing { get { return ((stateFlags & DravoTec.WebForms.ChartStateFlags.Serializing) != 0); }}
		#endregion

		#region IAdornmentHost Members


		object IAdornmentHost.GetElementInfo(DravoTec.WebForms.Internal.IGraphicsEx gx, DravoTec.WebForms.Internal.AdornmentElement element)
		{
			Title title;

			// Returns null unless element is zero and FindTitle finds a title; the result is then
			// that title's measured height as a boxed object.
			if(element != 0 || (title=FindTitle(element)) == null)
				return null;

			return title.MeasureHeight(gx);
		}

		#endregion
	} // Chart
}
