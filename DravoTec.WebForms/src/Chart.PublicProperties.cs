/*
 * Exposes the Chart control's public properties, and most of them share a handful of patterns.
 * Sub-objects such as series, titles, panes, bars and printer are created on first access and
 * cached in fields, and the bars are also registered with the chart as dockable bars. Setters
 * store the new value and then call ProcessRepaint with flags that choose how much is redrawn:
 * PaintDC for plot-only changes, xContainer for colours and palette, and Size or ExternalZoom for
 * layout and zoom changes. Boolean options are single bits in the allowChanges, chartStyles or
 * stateFlags fields. While data binding is in progress, Series and Panes return different results
 * from their normal ones.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Adornments;
using System.Data.SqlTypes;
using System.Web.UI.WebControls.WebParts;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;
using DravoTec.WebForms.Dhtml;
using System.Web.UI.Design;
using System.Resources;

namespace DravoTec.WebForms
{
	public partial class Chart : System.Web.UI.WebControls.DataBoundControl, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, IServerControl, IMapHost
	{
		#region Public

		#region Design Time Members

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AllowChanges"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AllowChanges AllowChanges
		{
			get
			{
				// Holds the full flag set, which AllowDrag also reads and writes, so both
				// properties always see the same bits.
				return allowChanges;
			}
			set
			{
				// A value that contains every bit of AllowChanges.All is widened to Int32.MaxValue,
				// so every permission flag is set, including ones that AllowChanges.All itself
				// does not contain.
				if ((value & AllowChanges.All) == AllowChanges.All)
					value = (AllowChanges) Int32.MaxValue;
				// The value is stored before the repaint so that the ApplyAttributes and Size pass
				// sees the new permissions.
				allowChanges = value;
				// Both attribute application and a size recalculation are requested, because a
				// change in permissions can alter what the chart lays out, not just how it paints.
				ProcessRepaint(RepaintFlags.ApplyAttributes | RepaintFlags.Size);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.View3D"]/*' />
		[System.ComponentModel.Category("Attributes"), EldevexDescription("Chart.Attributes3D"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Attributes3D View3D
		{
			get
			{
				return view3D;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.PlotAreaMargin"]/*' />
		[System.ComponentModel.Category("Layout"), EldevexDescription("Chart.PlotAreaMargin"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Margins PlotAreaMargin
		{
			get
			{
				return plotAreaMargin;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.BackColor"]/*' />
		[Browsable(false)]
		public override Color BackColor
		{
			get
			{
				// The value comes from the ambient holder, which is passed the chart, rather than
				// straight from base.BackColor.
				return backColorAmbient.Get(this);
			}
			set
			{
				// The base WebControl value and the ambient holder are both written so they stay
				// in step. The base value is what WebControl renders as the element's style.
				base.BackColor = value;
				backColorAmbient.Set(value);
				// Background colour affects the whole container, so this uses the broader
				// xContainer repaint rather than PaintDC.
				ProcessRepaint(RepaintFlags.xContainer);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ForeColor"]/*' />
		[System.ComponentModel.Category("Appearance"), EldevexDescription("Chart.ForeColor")]
		public override Color ForeColor
		{
			get
			{
				// This mirrors BackColor and reads through its own ambient holder instead of the
				// base property.
				return foreColorAmbient.Get(this);
			}
			set
			{
				base.ForeColor = value;
				// The same two-step write as BackColor is used: the base control value first, then
				// the ambient holder, then an xContainer repaint.
				foreColorAmbient.Set(value);
				ProcessRepaint(RepaintFlags.xContainer);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.PlotAreaColor"]/*' />
		[System.ComponentModel.Category("Appearance"), EldevexDescription("Chart.PlotAreaColor")]
		public Color PlotAreaColor
		{
			get
			{
				return plotAreaColorAmbient.Get(this);
			}
			set
			{
				// Unlike BackColor and ForeColor, only the ambient holder is written, because the
				// base control has no plot-area colour.
				plotAreaColorAmbient.Set(value);
				// Only the drawing context is repainted, since the plot-area colour does not
				// change the container layout.
				this.ProcessRepaint(RepaintFlags.PaintDC);
			}
		}
		
		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Palette"]/*' />
		[Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), System.ComponentModel.Category("Appearance"), EldevexDescription("Chart.Palette")]
		public string Palette
		{
			get
			{
				// Only the palette's name is exposed. The Palette object itself stays internal and
				// is rebuilt from the name on every set.
				return activePalette.Name;
			}
			set
			{
				// A new Palette is built from the name each time, so setting the same name twice
				// still replaces the object and triggers a repaint.
				activePalette = new DravoTec.WebForms.Internal.Palette(value);
				ProcessRepaint(RepaintFlags.xContainer);
				// The frame may not exist yet, for example while properties are being set before
				// the chart is built. In that case the repaint still runs and the bar notification
				// is skipped.
				if (frame != null)
				{
					// Notifies the frame's bars of a ChangeColors event so they can follow the new
					// palette.
					frame.SendBarEvent(BarEvent.ChangeColors, null);
				}
			}
		}

		#endregion Design Time Members

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Dirty"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Dirty
		{
			get
			{
				// Reads a single bit of stateFlags, so other state bits do not affect the result.
				return (stateFlags & ChartStateFlags.Dirty) != 0;
			}
			set
			{
				// Setting ORs the Dirty bit in and clearing ANDs with its complement, leaving
				// every other bit of stateFlags unchanged.
				if (value)
					stateFlags |= ChartStateFlags.Dirty;
				else
					stateFlags &= ~ChartStateFlags.Dirty;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.FileContents"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileContents FileContents
		{
			get
			{
				// FileContents and TemplateContents are backed by two separate fields,
				// contentFlags and fileContents, and neither setter triggers a repaint.
				return contentFlags;
			}
			set
			{
				contentFlags = value;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.TemplateContents"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileContents TemplateContents
		{
			get
			{
				return fileContents;
			}
			set
			{
				fileContents = value;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.DataSourceSettings"]/*' />
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataSourceSettings DataSourceSettings
		{
			get
			{
				// Created on first access with the chart as its owner, and reused after that.
				if (dataSourceSettings == null)
					dataSourceSettings = new DataSourceSettings(this);
				return dataSourceSettings;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.DataSource"]/*' />
		[Bindable(true)]
		[Category("Data")]
		[DefaultValue(null)]
		[EldevexDescription("Chart.DataSource")]
		[TypeConverter("System.Web.UI.Design.DataSourceConverter")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object DataSource
		{
			get
			{
				// The getter does not force the settings object into existence. If nothing has
				// touched DataSourceSettings yet, it returns null without allocating.
				if (dataSourceSettings == null)
					return null;
				return dataSourceSettings.DataSource;
			}
			set
			{
				// The setter goes through the DataSourceSettings property rather than the field,
				// so assigning a data source creates the settings object if needed.
				DataSourceSettings.DataSource = value;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.RandomData"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Data")]
		[EldevexDescription("Chart.RandomData")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RandomData RandomData
		{
			get
			{
				// Built over the same dataValues instance that Data returns, so random data is
				// generated into the chart's live data store.
				if (randomData == null)
					randomData = new RandomData(dataValues);
				return randomData;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Data"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataValues Data
		{
			get
			{
				return dataValues;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AllSeries"]/*' />
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Attributes"), EldevexDescription("Chart.AllSeries"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GlobalAttributes AllSeries
		{
			get
			{
				return globalAttributes;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Series"]/*' />
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), Category("Attributes"), EldevexDescription("Chart.Series"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesAttributesCollection Series
		{
			get
			{
				// During data binding, once the DesignSeriesInitialized bit is set in
				// InternalFlag, callers get null instead of the collection.
				if (isDataBinding && (InternalFlag & ChartStateFlags.DesignSeriesInitialized) != 0)
					return null;
				if (seriesAttributes == null)
				{
					seriesAttributes = new SeriesAttributesCollection(this);
					// When the chart is being initialised from designer output, the series
					// collection is created without the seriesData call.
					if (!IsInitializingFromDesignerOutput)
						seriesAttributes.a(seriesData);
				}
				// LoadSeriesData runs on every access, not only when the collection is first
				// created.
				LoadSeriesData();
				return seriesAttributes;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Points"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointAttributesCollection Points
		{
			get
			{
				// Created on first access. ConditionalAttributes also uses this getter, so reading
				// either property creates the point collection.
				if (pointAttributes == null)
					pointAttributes = new PointAttributesCollection(this);
				return pointAttributes;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Titles"]/*' />
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), Category("Axes And Titles"), EldevexDescription("Chart.Titles"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitleCollection Titles
		{
			get
			{
				if (titles == null)
				{
					titles = new TitleCollection();
					// The ambient link to the chart is set only once, when the collection is
					// created. Titles added later go into an already-linked collection.
					AmbientUtils.SetAmbient(titles, this);
				}
				return titles;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ConditionalAttributes"]/*' />
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), Category("Attributes"), EldevexDescription("Chart.ConditionalAttributes"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ConditionalAttributesCollection ConditionalAttributes
		{
			get
			{
				if (conditionalAttributes == null)
				{
					// Reading Points here makes sure the point collection exists before the
					// conditional attributes are bound to it.
					conditionalAttributes = new ConditionalAttributesCollection(this, Points);
				}
				return conditionalAttributes;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Panes"]/*' />
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), Category("Axes And Titles"), EldevexDescription("Chart.Panes"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PaneCollection Panes
		{
			get
			{
				// During data binding, a temporary collection is returned that leaves out the main
				// pane at index 0.
				if (isDataBinding)
				{
					PaneCollection pc = new PaneCollection(this, false);
					// Starting at 1 skips the main pane. For example, with three panes the
					// returned collection holds panes 1 and 2.
					for (int index = 1; index < panes.Count; index++)
					{
						Pane pane = panes[index];
						pc.Add(pane);
						((IRequiresIndex)pane).SetIndex(index);
					}
					return pc;
				}
				return panes;
			}
		}
		
		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.MainPane"]/*' />
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Pane MainPane
		{
			get
			{
				// The main pane is always element 0 of panes, and the data-binding branch of Panes
				// relies on this by skipping that slot.
				return panes[0];
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxesY"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisYCollection AxesY
		{
			get
			{
				// The Y axes belong to the main pane, so AxesY, AxisY and AxisY2 all refer to
				// panes[0]. The X axes are held at chart level in axesX.
				return panes[0].Axes;
			}
		}
		
		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxesX"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisXCollection AxesX
		{
			get
			{
				return axesX;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxisX"]/*' />
		[Category("Axes And Titles"), EldevexDescription("Chart.AxisX"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisX AxisX
		{
			get
			{
				return axesX[0];
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxisY"]/*' />
		[Category("Axes And Titles"), EldevexDescription("Chart.AxisY"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY
		{
			get
			{
				// The primary Y axis is the first axis of the main pane.
				return AxesY[0];
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxisY2"]/*' />
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Axes And Titles"), EldevexDescription("Chart.AxisY2"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY2
		{
			get
			{
				// Reading this property can add an axis. For example, with one Y axis the count is
				// 1, an axis is added to make 2, and index 1 is returned.
				if (AxesY.Count < 2)
					AxesY.Add(new AxisY());
				return AxesY[1];
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AxesStyle"]/*' />
		[Category("Axes And Titles"), EldevexDescription("Chart.AxesStyle"), System.ComponentModel.DefaultValue(AxesStyle.FlatFrame)]
		public AxesStyle AxesStyle
		{
			get
			{
				return axesStyle;
			}
			set
			{
				axesStyle = value;
				// The axes style only changes how the chart is drawn, so only the drawing context
				// is repainted.
				ProcessRepaint(RepaintFlags.PaintDC);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Commands"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NoDocCollectionAttribute]
		public CommandCollection Commands
		{
			get
			{
				// EnsureCommands runs on every access. ToolBar and MenuBar read this property too,
				// so the commands are in place before the bars are populated from them.
				EnsureCommands(false, false, false);
				return commands;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.AllowDrag"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.AllowDrag"), System.ComponentModel.DefaultValue(false)]
		public bool AllowDrag
		{
			get
			{
				// This is the same allowChanges field that the AllowChanges property sets, checked
				// for the AllowDrag bit alone.
				return (allowChanges & AllowChanges.AllowDrag) != 0;
			}
			set
			{
				if (value)
					allowChanges |= AllowChanges.AllowDrag;
				else
					allowChanges &= ~AllowChanges.AllowDrag;
				// The renderer keeps its own copy of the permission flags, so the whole updated
				// set is copied to it here; this setter does not call ProcessRepaint.
				renderer.m_chartAllowChanges = allowChanges;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Crosshairs"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Crosshairs
		{
			get
			{
				// Crosshairs, ToolTips and ContextMenus each read one bit of chartStyles, but
				// their setters go through ApplyStyles instead of changing the bit directly.
				return (chartStyles & ChartStyles.Crosshairs) != 0;
			}
			set
			{
				this.ApplyStyles(ChartStyles.Crosshairs, value);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ToolTips"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.ToolTips"), DefaultValue(true)]
		public bool ToolTips
		{
			get
			{
				return (chartStyles & ChartStyles.ToolTips) != 0;
			}
			set
			{
				this.ApplyStyles(ChartStyles.ToolTips, value);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ToolTipFormat"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ToolTipFormat
		{
			get
			{
				return toolTipFormat;
			}
			set
			{
				// The tooltip format is stored as given, with no repaint.
				toolTipFormat = value;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ContextMenus"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.ContextMenus"), System.ComponentModel.DefaultValue(true)]
		public bool ContextMenus
		{
			get
			{
				// ContextMenus maps to the MenusOnDemand style bit.
				return (chartStyles & ChartStyles.MenusOnDemand) != 0;
			}
			set
			{
				this.ApplyStyles(ChartStyles.MenusOnDemand, value);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Highlight"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.Highlight"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HighlightAttributes Highlight
		{
			get
			{
				return highlight;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Personalize"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.Personalize"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PersonalizeAttributes Personalize
		{
			get
			{
				return personalizeAttributes;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.ToolBar"]/*' />
		[Category("User Interaction"), EldevexDescription("Chart.ToolBar"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar ToolBar
		{
			get
			{
				if (toolBar == null)
				{
					// Created with the chart as owner, registered as a dockable bar, and then
					// filled from Commands. Reading Commands runs EnsureCommands first.
					toolBar = new ToolBar(this);
					this.AddDockableBar(toolBar);
					ToolBarBuilder.PopulateToolBar(Commands, toolBar, false, InteractiveImage);
				}
				return toolBar;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.MenuBar"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolBar MenuBar
		{
			get
			{
				if (menuBar == null)
				{
					menuBar = new ToolBar(this);
					// The menu bar reuses the ToolBar type with images turned off, and it is
					// populated with a true flag where ToolBar passes false.
					menuBar.ShowImages = false;
					this.AddDockableBar(menuBar);
					ToolBarBuilder.PopulateToolBar(Commands, menuBar, true, InteractiveImage);
				}
				return menuBar;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.LegendBox"]/*' />
		[Category("Attributes"), EldevexDescription("Chart.LegendBox"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendBox LegendBox
		{
			get
			{
				if (legendBox == null)
				{
					// Created and registered as a dockable bar only once, on the first read.
					legendBox = new LegendBox(this);
					this.AddDockableBar(legendBox);
				}
				return legendBox;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.DataGrid"]/*' />
		[Category("Attributes"), EldevexDescription("Chart.DataEditor"), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGrid DataGrid
		{
			get
			{
				if (dataGrid == null)
				{
					// As with LegendBox, the grid is registered as a dockable bar the first time
					// it is read.
					dataGrid = new DataGrid(this);
					this.AddDockableBar(dataGrid);
				}
				return dataGrid;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Extensions"]/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExtensionCollection Extensions
		{
			get
			{
				// Created on first access with the chart as owner.
				if (extensions == null)
					extensions = new ExtensionCollection(this);
				return extensions;
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Border"]/*' />
		[TypeConverter(typeof(ExpandableObjectConverter)), EldevexDescription("Chart.Border"), Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DravoTec.WebForms.Adornments.IBorderAdornment Border
		{
			get
			{
				// The getter dereferences frame, so the frame must exist. The cast uses as, so a
				// border that does not implement IBorderAdornment reads back as null.
				return frame.Border as DravoTec.WebForms.Adornments.IBorderAdornment;
			}
			set
			{
				// The value is cast with as, so an object that does not implement IAdornment
				// reaches SetBorder as null.
				SetBorder(value as DravoTec.WebForms.Internal.IAdornment);
			}
		}
		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Background"]/*' />
		[Category("Appearance"), EldevexDescription("Chart.Background"), Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DravoTec.WebForms.Adornments.IBackgroundAdornment Background
		{
			get
			{
				// This reads the frame's background the same way Border reads its border, and
				// gives null if the type does not match.
				return frame.Background as DravoTec.WebForms.Adornments.IBackgroundAdornment;
			}
			set
			{
				SetBackground(value as DravoTec.WebForms.Internal.IAdornment);
			}
		}
		
		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.PlotAreaBackground"]/*' />
		[Browsable(false), EldevexDescription("Chart.PlotAreaBackground"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DravoTec.WebForms.Internal.IAdornment PlotAreaBackground
		{
			get
			{
				return adornment;
			}
			set
			{
				// The field is assigned first so that AttachAdornment and the later repaint both
				// see the new adornment.
				adornment = value;
				this.AttachAdornment(adornment);
				this.ProcessRepaint(RepaintFlags.PaintDC);
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Zoom"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Zoom
		{
			get
			{
				// The zoom state is kept in the isDirty field, which only this property's setter
				// changes.
				return isDirty;
			}
			set
			{
				if (!value)
				{
					// Turning zoom off resets zoom on every axis that GetAllAxes(true) returns,
					// before the flag is cleared.
					Axis[] axes = this.GetAllAxes(true);
					for ( int i = 0; i < axes.Length; i++ )
					{
						Axis ax = axes[i];
						ax.ZoomOff();
					}
					isDirty = false;
					// After unzooming, a full PaintDC and Size repaint is requested along with
					// ExternalZoom, because the axis ranges, and with them the layout, may have
					// changed.
					this.ProcessRepaint(RepaintFlags.ExternalZoom | RepaintFlags.PaintDC | RepaintFlags.Size);
				}
				else
				{
					// Turning zoom on only sets the flag and requests an ExternalZoom repaint; it
					// leaves the axes as they are.
					isDirty = true;
					this.ProcessRepaint(RepaintFlags.ExternalZoom);
				}
			}
		}

		/// <include file='Documentation/WebForms.xml' path='docs/doc[@for="Chart.Printer"]/*' />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Printer Printer
		{
			get
			{
				if (printer == null)
				{
					// Created on first access with the chart as owner, then cached.
					printer = new Printer(this);
				}
				return printer;
			}
		}

		#endregion Public
	}
}
