/*
 * Handles the chart control's data binding, page-lifecycle setup, rendering and output settings,
 * export and public events. PerformDataBinding hands data from a data source control either
 * straight to DataSource or to a provider object stored by SetDataSourceValue. While
 * SuspendDataSourceId calls outnumber ResumeDataSourceId calls, DataSourceID reads and writes a
 * separate text field instead of the base property. OnInit re-links series to this chart's panes
 * and axes and then applies the objects gathered by the SpecialObjects getter. Setters that change
 * output call ProcessRepaint, which does nothing while repaint is suspended.
 */
using System;
using System.Collections;
using DravoTec.WebForms.Internal;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Web.UI;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Dhtml;
using System.Resources;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace DravoTec.WebForms
{
	public partial class Chart : DataBoundControl, IDeserializationCallback, DravoTec.WebForms.Internal.IFrameClient, DravoTec.WebForms.Internal.IAdornmentHost, DravoTec.WebForms.Internal.IContainerX, DravoTec.WebForms.Internal.IDualData, DravoTec.WebForms.Internal.IDataAmbient, DravoTec.WebForms.Internal.IPaintDCHost, DravoTec.WebForms.Internal.IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, Internal.IServerControl, DravoTec.WebForms.Internal.IMapHost
	{
		private static object eventLock = new object();

		private class ChartContext
		{
			public MultiFlag flags;
			public SeriesAttributesCollection seriesAttributes;
			public PointAttributesCollection pointAttributes;
			public ILabelCollection xLabels;
			public ILabelCollection yLabels;
		}

		/// <summary>
		/// Returns at once while SuspendRepaint is set, so nothing is accumulated and
		/// personalization is not marked dirty. The flags are passed by ref, so the checks below
		/// see them as AccumulateRepaintFlags left them.
		/// </summary>
		internal void ProcessRepaint(RepaintFlags flags)
		{
			if ((stateFlags & ChartStateFlags.SuspendRepaint) != 0)
				return;
			AccumulateRepaintFlags(ref flags);
			if ((flags & RepaintFlags.NoPersonalize) == 0)
				PersonalizableDirty = true;
			if ((flags & RepaintFlags.Adornment) != 0)
				((DravoTec.WebForms.Internal.IAdornmentHost)this).OnAdornmentDirty(false, false);
		}

		/// <summary>
		/// Each call must be matched by one ResumeDataSourceId; for example, two suspends need two
		/// resumes before DataSourceID goes back to the base property.
		/// </summary>
		internal void SuspendDataSourceId()
		{
			++dataSourceIdOverrideDepth;
		}

		internal void ResumeDataSourceId()
		{
			--dataSourceIdOverrideDepth;
		}

		/// <summary>
		/// PerformDataBinding later passes the bound data to this object through
		/// IDataProviderEx.SetDataSource and makes the object itself the DataSource.
		/// </summary>
		internal void SetDataSourceValue(object value)
		{
			this.dataSourceCache = value;
		}

		public override string ToString()
		{
			return ID;
		}

		#region Data source and data binding routines
		/// <summary>
		/// Only binding through DataSourceID is handled here. With a cached provider, the provider
		/// receives the data and becomes DataSource; otherwise the enumerable itself becomes
		/// DataSource.
		/// </summary>
		protected override void PerformDataBinding(IEnumerable data)
		{
			if (!IsBoundUsingDataSourceID)
				return;
			object dataSource = data;
			if (dataSourceCache != null)
			{
				IDataProviderEx externalDataObject = (dataSourceCache as IDataProviderEx);
				externalDataObject.SetDataSource(data);
				dataSource = dataSourceCache;
			}
			DataSource = dataSource;
		}

		public override string DataMember
		{
			get { return base.DataMember; }
			set
			{
				base.DataMember = value;
				// In design mode the preview data is refreshed so that it follows the new member.
				if (IsDesignMode)
					this.RandomData.Update();
			}
		}

		[DefaultValue("")]
		public override string DataSourceID
		{
			get
			{
				// A depth above zero means the ID is being redirected to dataKeyText.
				if (dataSourceIdOverrideDepth == 0)
					return base.DataSourceID;
				return dataKeyText;
			}
			set
			{
				if (dataSourceIdOverrideDepth == 0)
				{
					base.DataSourceID = value;
					return;
				}
				dataKeyText = value;
			}
		}
		#endregion

		#region Initialization
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// With more than one pane, each series' pane is replaced by this chart's pane at the
			// same index. Otherwise a Y axis with index 0 maps to AxisY and any other index maps
			// to AxisY2.
			if (seriesAttributes != null)
			{
				foreach (SeriesAttributes serAttr in seriesAttributes)
				{
					if (panes != null && panes.Count > 1)
					{
						Pane p = serAttr.Pane;
						serAttr.Pane = panes[p.Index];
					}
					else
						serAttr.AxisY = (serAttr.AxisY.Index == 0) ? this.AxisY : AxisY2;
				}
			}
			// Runs after re-linking and clears the gathered objects, so a second call does nothing
			// until SpecialObjects is read again.
			ReleaseSpecialObjects();
			initialized = true;
		}

		private void ReleaseSpecialObjects()
		{
			if (specialObjects != null)
			{
				specialObjects.ApplyToChart(this);
				specialObjects = null;
			}
		}
		#endregion

		#region Loading
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdatePostBackState();
			// With no page, or on a postback, the scale is only marked as auto-loaded. On a first
			// request a personalized scale is loaded, and the chart is marked dirty when loading
			// succeeds.
			if (this.Page == null || this.Page.IsPostBack)
				renderer.m_flags |= ScaleFlags.AutoLoaded;
			else if (renderer.LoadPersonalizedScale())
				PersonalizableDirty = true;
		}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TypeConverter GetDataSourceTypeConverter(out bool allowNew, out bool allowNone)
		{
			allowNew = allowNone = true;
			return new System.Web.UI.Design.WebControls.DataSourceIDConverter();
		}

		[Category("Appearance"), DisplayName("Font")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Font ChartFont
		{
			get { return this.Font; }
			set { this.Font = value; }
		}

		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new Font Font
		{
			get
			{
				// A default font is created on first read when none has been set.
				if (chartFont == null)
					chartFont = DrawingHelper.CreateDefaultFont();
				return chartFont;
			}
			set { SetChartFont(value); }
		}

		[
		Category("Rendering"),
		DefaultValue("Image"),
		NotifyParentProperty(true),
		EldevexDescription("Chart.RenderFormat"),
		Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(System.Drawing.Design.UITypeEditor))
		]
		public string RenderFormat
		{
			get { return RenderFormatCore; }
			set
			{
				RenderFormatCore = value;
				// A new format needs both a new layout and new client-side XML.
				ProcessRepaint(RepaintFlags.NewChartLayout | RepaintFlags.NewClienSideXml);
			}
		}

		[
		Category("Rendering"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		NotifyParentProperty(true),
		EldevexDescription("Chart.ImageAttributes")
		]
		public ImageSettings ImageSettings
		{
			get { return imageSettings; }
		}

		#region Internal output

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IOutputWriter OutputWriter
		{
			get
			{
				return outputWriter;
			}
			set
			{
				// Replacing the writer also clears outputWriter2.
				outputWriter = value;
				outputWriter2 = null;
			}
		}

		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public SpecialObjectsCollection SpecialObjects
		{
			// Every read builds a new collection and stores it in specialObjects, where
			// ReleaseSpecialObjects (from OnInit or Export) applies it to the chart. Border,
			// background and gallery attributes are added only when their ShouldSerialize methods
			// return true, and DataSource is added only when it is a non-string object.
			get
			{
				specialObjects = new SpecialObjectsCollection();
				if (this.ShouldSerializeBorder())
					specialObjects.AddRaw(this.Border);
				if (this.ShouldSerializeBackground())
					specialObjects.AddRaw(this.Background);
				if (this.ShouldSerializeGalleryAttributes())
					specialObjects.AddRaw(this.GalleryAttributes);
				if (this.DataSource != null)
				{
					if (!(this.DataSource is string))
						specialObjects.AddRaw(this.DataSource);
				}
				return specialObjects;
			}
		}
		#endregion

		#region Client side chart creation
		[
		Category("Rendering"),
		NotifyParentProperty(true)
		]
		public bool UseClientLoader
		{
			get
			{
				return ((outputFlags & OutputInfoFlags.ClientLoader) != 0);
			}
			set
			{
				if (value)
					outputFlags |= OutputInfoFlags.ClientLoader;
				else
					outputFlags &= ~OutputInfoFlags.ClientLoader;
			}
		}

		[
		Category("Rendering"),
		NotifyParentProperty(true)
		]
		public bool EmbeddedData
		{
			get { return (outputFlags & OutputInfoFlags.EmbeddedData) != 0; }
			set
			{
				if (value)
					outputFlags |= OutputInfoFlags.EmbeddedData;
				else
					outputFlags &= ~OutputInfoFlags.EmbeddedData;
			}
		}

		/// <summary>
		/// Calls RenderImage(true).
		/// </summary>
		public void UpdateSizeNow()
		{
			RenderImage(true);
		}
		#endregion

		#region Export

		/// <summary>
		/// Bitmap, Jpeg and Png map to an image format name. External uses png only when no output
		/// writer is set; otherwise the name stays null and the current writer is used. Metafile
		/// and any other value go through ExportFormat instead, after applying special objects and
		/// refreshing the renderer.
		/// </summary>
		public void Export(FileFormat format, Stream stream)
		{
			string imageFormat = null;
			switch (format)
			{
				case FileFormat.Bitmap:
					imageFormat = "bmp";
					break;
				case FileFormat.Jpeg:
					imageFormat = "jpeg";
					break;
				case FileFormat.Png:
					imageFormat = "png";
					break;
				case FileFormat.External:
					if (outputWriter == null)
						imageFormat = "png";
					break;
				case FileFormat.Metafile:
				default:
					if (format == FileFormat.Metafile)
						RenderImage(false);
					ReleaseSpecialObjects();
					renderer.Refresh();
					ExportFormat(format, stream);
					return;
			}
			// For a named format the writer is cleared for the render and restored afterwards. For
			// example, Jpeg renders with "jpeg" and no writer, then puts the previous writer back.
			IOutputWriter previousWriter = outputWriter;
			if (imageFormat != null)
				outputWriter = null;
			RenderToWriters(imageFormat, stream, null, null);
			if (imageFormat != null)
				outputWriter = previousWriter;
		}
		#endregion

		[
		DefaultValue(null),
		Category("Rendering"),
		EldevexDescription("Chart.ProxyUri")
		]
		public string ProxyUri
		{
			get { return proxyUri; }
			set { proxyUri = value; }
		}

		[
		DefaultValue(false),
		Category("User Interaction"),
		EldevexDescription("Chart.UseCallbacksForEvents")
		]
		public bool UseCallbacksForEvents
		{
			get { return HasStyle(ChartStyles.UseCallbacksForEvents); }
			set { ApplyStyles(ChartStyles.UseCallbacksForEvents, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeUseClientLoader()
		{
			// Returns true only when the flag differs from the OutputSettings default; for
			// example, a default of on with the flag set off is serialized.
			return (OutputInfoFlags.ClientLoader & OutputSettings.GetOutputFlags()) != (OutputInfoFlags.ClientLoader & outputFlags);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeEmbeddedData()
		{
			return (OutputInfoFlags.EmbeddedData & OutputSettings.GetOutputFlags()) != (OutputInfoFlags.EmbeddedData & outputFlags);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeChartFont()
		{
			// Returns true only when the CustomFont state flag is set.
			return (stateFlags & ChartStateFlags.CustomFont) != 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetChartFont()
		{
			Font = null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			set
			{
				base.BorderStyle = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit BorderWidth
		{
			get
			{
				return base.BorderWidth;
			}
			set
			{
				base.BorderWidth = value;
			}
		}

		#region Events
		/// <summary>
		/// Synchronized accessors lock on this instance, so concurrent add and remove calls on one
		/// chart are serialized.
		/// </summary>
		public event HitTestEventHandler Click
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { hitTestHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { hitTestHandler -= value; }
		}

		public event PersonalizeEventHandler Personalized
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { personalizeHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { personalizeHandler -= value; }
		}

		public event UserCallbackEventHandler UserCallback
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { userCallbackHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { userCallbackHandler -= value; }
		}

		/// <summary>
		/// True when at least one Click handler is attached.
		/// </summary>
		private bool AttachedClick
		{
			get { return hitTestHandler != null; }
		}

		private bool AttachedPersonalized
		{
			get { return personalizeHandler != null; }
		}

		/// <summary>
		/// Raises the event only when a handler is attached; derived classes can override this to
		/// run code before or after the handlers.
		/// </summary>
		protected internal virtual void OnPersonalized(PersonalizeEventArgs e)
		{
			if (personalizeHandler != null)
				personalizeHandler(this, e);
		}

		protected internal virtual void OnClick(HitTestEventArgs e)
		{
			if (hitTestHandler != null)
				hitTestHandler(this, e);
		}

		protected internal virtual void OnUserCallback(UserCallbackEventArgs e)
		{
			if (userCallbackHandler != null)
				userCallbackHandler(this, e);
		}
		#endregion
	}
}
