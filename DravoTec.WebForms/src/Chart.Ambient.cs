using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Changes the attributes of a point after its series and point settings are applied.
	/// </summary>
	internal interface IAttributesOverride
	{
		void a(AttributesBase attributes);
	}

	/// <summary>
	/// The chart as the parts it holds see it: the ambient of axes, series, bars and collections,
	/// the client of its frame, the container of its bars and extensions, and the host of its
	/// links.
	/// </summary>
	public partial class Chart : ILinkHost
	{
		// The scale of the chart: the layout of the plot area, the axes and the points.
		private ChartScaleInfo renderer;
		// The painter of the last paint, and the object being rendered.
		private MarkerPainter activePainter;
		private object m_inRenderingObject;
		private IAttributesOverride rg;
		// BeginUpdate calls not yet matched by EndUpdate.
		private int updateCount;

		#region Chart members the parts use

		internal CultureInfo Culture
		{
			get { return ambientCulture.Get(null); }
		}

		internal ScaleInfoBase ScaleInfo
		{
			get { return renderer; }
		}

		internal AttributesBase GlobalAttributes
		{
			get { return globalAttributes.Attributes; }
		}

		internal RealTimeSettings RealTime
		{
			get { return dataValues.RealTime; }
		}

		/// <summary>
		/// The height of the license message line at the bottom of the chart; 0 when no message
		/// is drawn there.
		/// </summary>
		internal int NagMessageHeight
		{
			get
			{
				if (((ILicense)licenseInfo).Message == null || licenseInfo.IsLocalAccess(true))
					return 0;
				return ((IAmbientDisplay)this).AmbientFont.Height;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color PageColor
		{
			get { return pageColor; }
			set
			{
				pageColor = value;
				ProcessRepaint(RepaintFlags.PaintDC);
			}
		}

		internal Color GetDefaultSeriesColor(int series)
		{
			return activePalette.GetSeriesColor(series);
		}

		internal string GetStringFromTable(string key)
		{
			return ((IServerControl)this).GetStringFromTable(key);
		}

		internal bool IsSeriesVisible(int series)
		{
			return GetSeriesAttributes2(series).Visible;
		}

		/// <summary>
		/// Sets the graphics up with the chart's smoothing.
		/// </summary>
		internal void PrepareGraphics(IGraphicsEx gx)
		{
			gx.Smooth = smoothFlags;
		}

		/// <summary>
		/// A message text of the chart's own string table; setting null removes it, so the text
		/// from the resources is used again.
		/// </summary>
		internal void SetMessageText(string key, string text)
		{
			if (text == null)
			{
				if (cache != null)
					cache.Remove(key);
				return;
			}
			if (cache == null)
				cache = new Hashtable();
			cache[key] = text;
		}

		internal string GetMessageText(string key)
		{
			return ResolveMask(key);
		}

		/// <summary>
		/// Repaints are put off until the matching EndUpdate, which then repaints everything.
		/// </summary>
		internal void BeginUpdate()
		{
			if (updateCount++ == 0)
				stateFlags |= ChartStateFlags.SuspendRepaint;
		}

		internal void EndUpdate()
		{
			if (updateCount == 0 || --updateCount != 0)
				return;
			stateFlags &= ~ChartStateFlags.SuspendRepaint;
			ProcessRepaint(RepaintFlags.All);
		}

		/// <summary>
		/// Asks for a new layout and, with now set, lays the chart out at once.
		/// </summary>
		internal void RecalcLayout(bool full, bool invalidate, bool now)
		{
			if (full)
				ProcessRepaint(RepaintFlags.Layout);
			if (invalidate)
				ProcessRepaint(RepaintFlags.Invalidate);
			if (now)
				RefreshLayout();
		}

		/// <summary>
		/// Makes the chart ready to produce output: its image settings exist and are attached.
		/// </summary>
		internal void EnsureInitialized(bool force, bool layout, bool commands)
		{
			CreateImageSettings();
			if (commands)
				EnsureCommands(false, false, false);
			if (layout || force)
				RecalcLayout(true, false, true);
		}

		/// <summary>
		/// Throws when the chart's own license has errors; an extension licensed as part of the
		/// chart needs a licensed chart.
		/// </summary>
		internal void AssertRegisteredVersion(bool designMode, bool runtime, bool throwOnError)
		{
			if (HasLicenseError && throwOnError && (runtime || designMode == IsDesignMode))
				throw new LicenseException(typeof(Chart), this);
		}

		/// <summary>
		/// A server control has no one to show a dialog to, so the license message goes to the
		/// trace.
		/// </summary>
		private void ShowLicenseWarning(bool notify, bool modal, bool always)
		{
			string message = ((ILicense)licenseInfo).Message;
			if (message != null && (notify || always))
				TraceLogger.WriteTrace(LogLevel.Warning, message);
		}

		/// <summary>
		/// Zooms the X axis in so it shows 100/percent of its range from its minimum.
		/// </summary>
		internal void ZoomToPercentage(int percent)
		{
			if (percent <= 100)
			{
				Zoom = false;
				return;
			}
			Axis axis = AxisX;
			double min = axis.Min;
			double max = axis.Max;
			axis.Zoom(min, min + (max - min) * 100 / percent);
			Zoom = true;
		}

		/// <summary>
		/// Renders the chart into a new bitmap of the export size.
		/// </summary>
		internal Image BufferBitmap(object state)
		{
			Bitmap bitmap = new Bitmap(imageSettings.Width, imageSettings.Height, PixelFormat.Format32bppArgb);
			using (IGraphicsEx gx = new GraphicsEx(Graphics.FromImage(bitmap)))
				PaintChart(gx, new Rectangle(0, 0, imageSettings.Width, imageSettings.Height), false);
			return bitmap;
		}

		internal Image SaveSnapshot(object state)
		{
			return BufferBitmap(state);
		}

		/// <summary>
		/// Reads the chart back from a file written by Export.
		/// </summary>
		internal void Import(FileFormat format, Stream stream)
		{
			IPersistBase persist = OutputSettings.CreatePersistable(format, false, stream, Culture, null);
			if (persist == null)
				throw new ArgumentException(Chart.FormatResource("ErrSerializeClass", format), "format");
			stateFlags |= ChartStateFlags.Serializing;
			try
			{
				((IPersistable)this).Serialize(false, persist);
			}
			finally
			{
				stateFlags &= ~ChartStateFlags.Serializing;
				persist.Dispose();
			}
			ProcessRepaint(RepaintFlags.All);
		}

		/// <summary>
		/// Writes the chart as a binary, template or XML file, its data as tab-separated text, or
		/// its image as a metafile.
		/// </summary>
		private void ExportFormat(FileFormat format, Stream stream)
		{
			if (format == FileFormat.Text)
			{
				dataValues.ExportToStream(stream, Encoding.UTF8, dataValues.X.HasData);
				return;
			}
			if (format == FileFormat.Metafile)
			{
				using (Bitmap reference = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(reference))
				{
					IntPtr hdc = g.GetHdc();
					Metafile metafile = new Metafile(stream, hdc);
					g.ReleaseHdc(hdc);
					frame.PaintToMetafile(metafile, new Size(imageSettings.Width, imageSettings.Height));
					metafile.Dispose();
				}
				return;
			}
			IPersistBase persist = OutputSettings.CreatePersistable(format, true, stream, Culture, null);
			if (persist == null)
				throw new ArgumentException(Chart.FormatResource("ErrSerializeClass", format), "format");
			stateFlags |= ChartStateFlags.Serializing;
			try
			{
				((IPersistable)this).Serialize(true, persist);
			}
			finally
			{
				stateFlags &= ~ChartStateFlags.Serializing;
				persist.Dispose();
			}
		}

		private void AdjustAxesScale()
		{
			foreach (Axis axis in GetAllAxes(true))
				axis.AdjustScale();
		}

		private void ResetAxesScale()
		{
			foreach (Axis axis in GetAllAxes(true))
				if (axis.AutoScale)
					axis.ResetScale();
		}

		private ILegendItemCollection[] LegendBoxItems
		{
			get
			{
				// Built once and kept until ReloadLegendBox, so the position of each list stays
				// the same for the legend item attributes that refer to it.
				if (legendItemCollections == null)
				{
					ArrayList lists = new ArrayList();
					lists.Add(Series);
					lists.Add(AxisX);
					if (conditionalAttributes != null)
						lists.Add(conditionalAttributes);
					if (legendBox != null && legendBox.ShouldSerializeCustomItems())
						lists.Add(legendBox.CustomItems);
					legendItemCollections = (ILegendItemCollection[])lists.ToArray(typeof(ILegendItemCollection));
				}
				return legendItemCollections;
			}
		}

		#endregion

		#region IAmbient

		CultureInfo IAmbient.Culture
		{
			get { return Culture; }
		}

		bool IAmbient.DesignMode
		{
			get { return IsDesignMode; }
		}

		Command IAmbient.GetCommand(CommandId id)
		{
			return Commands[id];
		}

		Color IAmbient.GetDefaultSeriesColor(int series)
		{
			return GetDefaultSeriesColor(series);
		}

		Color IAmbient.GetPaletteColor(int index)
		{
			return activePalette.Colors[index];
		}

		void IAmbient.GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY)
		{
			SeriesAttributes attributes = GetSeriesAttributes2(series);
			axisX = attributes.AxisX;
			axisY = attributes.AxisY;
		}

		string IAmbient.GetStringFromTable(string key)
		{
			return GetStringFromTable(key);
		}

		AttributesBase IAmbient.GlobalAttributes
		{
			get { return GlobalAttributes; }
		}

		bool IAmbient.HasEvent
		{
			get { return AttachedClick; }
		}

		bool IAmbient.HasExtensions
		{
			get { return extensions != null && extensions.Count != 0; }
		}

		bool IAmbient.IsSeriesVisible(int series)
		{
			return IsSeriesVisible(series);
		}

		ILegendItemCollection[] IAmbient.LegendBoxItems
		{
			get { return LegendBoxItems; }
		}

		void IAmbient.PrepareGraphics(IGraphicsEx gx)
		{
			PrepareGraphics(gx);
		}

		void IAmbient.ReloadLegendBox()
		{
			legendItemCollections = null;
			ProcessRepaint(RepaintFlags.Legend);
		}

		void IAmbient.Repaint(RepaintFlags flags)
		{
			ProcessRepaint(flags);
		}

		/// <summary>
		/// The series and global attributes that used prev use value from now on.
		/// </summary>
		void IAmbient.ReplaceAxis(Axis prev, Axis value)
		{
			AttributesBase attributes = globalAttributes.Attributes;
			if (attributes.axisX == prev)
				attributes.axisX = value as AxisX;
			if (attributes.axisY == prev)
				attributes.axisY = value as AxisY;
			if (seriesAttributes != null)
			{
				foreach (SeriesAttributes series in seriesAttributes)
				{
					if (series.AxisX == prev)
						series.AxisX = value as AxisX;
					if (series.AxisY == prev)
						series.AxisY = value as AxisY;
				}
			}
			ProcessRepaint(RepaintFlags.Axes | RepaintFlags.Layout);
		}

		bool IAmbient.RightToLeft
		{
			get { return Culture.TextInfo.IsRightToLeft; }
		}

		ScaleInfoBase IAmbient.ScaleInfo
		{
			get { return renderer; }
		}

		/// <summary>
		/// Brings the layout and the scale up to date, in bounds when it is given.
		/// </summary>
		void IAmbient.UpdateScaleInfo(IGraphicsEx gx, bool constrain, Rectangle bounds)
		{
			UpdateLayout(gx, renderer.IsPrinting, ref bounds);
		}

		#endregion

		#region IDataAmbient

		bool IDataAmbient.FitNewValue(Axis axis, int series, int point, double value)
		{
			return axis.ExpandRange(value);
		}

		void IDataAmbient.DataChanged(IData data)
		{
			if (seriesAttributes != null)
				seriesAttributes.a(data);
			ProcessRepaint(RepaintFlags.Invalidate | RepaintFlags.Scale | RepaintFlags.Legend);
		}

		void IDataAmbient.DataSizeChanged(IData data)
		{
			legendItemCollections = null;
			ProcessRepaint(RepaintFlags.Layout | RepaintFlags.Legend | RepaintFlags.DataGrid);
		}

		void IDataAmbient.AdjustAxesScale()
		{
			AdjustAxesScale();
		}

		void IDataAmbient.ResetAxesScale()
		{
			ResetAxesScale();
		}

		/// <summary>
		/// The series attributes, created for the series of data when there are none yet.
		/// </summary>
		SeriesAttributesCollection IDataAmbient.GetSeriesAttributes(IData data)
		{
			if (seriesAttributes == null)
			{
				seriesAttributes = new SeriesAttributesCollection(this);
				seriesAttributes.a(data);
			}
			return seriesAttributes;
		}

		ILabelCollection IDataAmbient.GetValuesLegend(IData data, bool keys)
		{
			return keys ? AxisX.KeyLabels : AxisX.Labels;
		}

		/// <summary>
		/// Shows data (the compacted copy, or the full data again) in place of the data shown.
		/// </summary>
		void IDataAmbient.SetData(DataValues data)
		{
			dataValues = data;
			renderer.GetDataSource();
			ProcessRepaint(RepaintFlags.DataArrays | RepaintFlags.Legend);
		}

		void IDataAmbient.ChangeDataSourceAtDesignTime()
		{
			ProcessRepaint(RepaintFlags.Data);
		}

		/// <summary>
		/// Reads the data the provider gives into the chart's data.
		/// </summary>
		void IDataAmbient.ReadFromDataProvider(IDataProvider dataProvider)
		{
			IDataProvider previous = DataSourceSettings.DataProvider;
			((IAssignDataProvider)DataSourceSettings).DataProvider = dataProvider;
			try
			{
				DataSourceSettings.UpdateChart();
			}
			finally
			{
				((IAssignDataProvider)DataSourceSettings).DataProvider = previous;
			}
		}

		bool IDataAmbient.IsSeriesStacked(int series)
		{
			return GetSeriesAttributes2(series).Stacked;
		}

		void IDataAmbient.RemoveSeriesAttributes(int series)
		{
			if (seriesAttributes != null && series < seriesAttributes.Count)
				seriesAttributes.RemoveAt(series);
		}

		#endregion

		#region IDualData

		IDataEx IDualData.Data
		{
			get { return dataValues; }
		}

		IDataEx IDualData.RawData
		{
			get { return seriesData; }
		}

		/// <summary>
		/// True while a copy (the compacted data) is shown in place of the chart's own data;
		/// setting false shows the chart's own data again.
		/// </summary>
		bool IDualData.DualData
		{
			get { return dataValues != seriesData; }
			set
			{
				if (!value && dataValues != seriesData)
					((IDataAmbient)this).SetData(seriesData);
			}
		}

		bool IDualData.RecalculateScaleIfNeeded()
		{
			if ((renderer.m_pendingUpdates & RepaintFlags.Invalidate) == 0)
				return false;
			renderer.m_pendingUpdates &= ~RepaintFlags.Invalidate;
			((IDataEx)dataValues).RecalculateScale();
			return true;
		}

		void IDualData.PrepareRandomDataIfNeeded()
		{
			((IDataEx)dataValues).RandomIfNeeded(RandomFlags.None);
		}

		#endregion

		#region IAmbientDisplay, IFrameAmbient, IFrameClient

		Color IAmbientDisplay.GetElementColor(ElementColor element)
		{
			return activePalette.GetElementColor(element);
		}

		Font IAmbientDisplay.AmbientFont
		{
			get { return Font; }
		}

		void IAmbientDisplay.Repaint()
		{
			Repaint();
		}

		int IAmbientDisplay.LogicalToPhysical(int n)
		{
			return renderer.LogicalToPhysical(n);
		}

		void IAmbientDisplay.RecalcLayout()
		{
			RecalcLayout(true, false, false);
		}

		void IFrameAmbient.UpdateMargin(RepaintFlags margins)
		{
			ProcessRepaint(margins | RepaintFlags.Layout);
		}

		/// <summary>
		/// The room the axes take around the plot area: left and top, then right and bottom.
		/// </summary>
		void IFrameAmbient.GetMargins(ref Size leftTop, ref Size rightBottom)
		{
			renderer.GetScaleSizes(ref leftTop, ref rightBottom);
		}

		bool IFrameAmbient.IsSerializing
		{
			get { return IsSerializing; }
		}

		void IFrameClient.GetAdornmentInfo(ref AdornmentInfo info)
		{
			info.host = this;
			info.clrBack = BackColor;
			info.clrExternal = pageColor;
			info.adornmentBack = frame.Background;
		}

		/// <summary>
		/// Paints what the frame leaves to the chart: the plot area with its axes and series.
		/// </summary>
		void IFrameClient.PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle r)
		{
			m_inRenderingObject = this;
			PaintBarPart(paint, gx);
		}

		#endregion

		#region IContainerX

		void IContainerX.AddBar(IDockableBar bar, bool known)
		{
			AddDockableBar(bar);
		}

		void IContainerX.RemoveBar(IDockableBar bar)
		{
			frame.RemoveBar(bar);
		}

		IPersistBase IContainerX.CreateBinaryReader(Stream stream)
		{
			return new BinaryPersistReader(stream);
		}

		IPersistBase IContainerX.CreateBinaryWriter(Stream stream)
		{
			return new BinaryPersistWriter(stream);
		}

		Font IContainerX.DefaultFont()
		{
			return DrawingHelper.CreateDefaultFont();
		}

		ContainerFlags IContainerX.Flags
		{
			get { return ContainerFlags.None; }
		}

		IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
		{
			IGalleryType galleryType;
			IGalleryTypeEx galleryTypeEx;
			globalAttributes.ResolveGalleryType(gallery, out galleryType, out galleryTypeEx);
			return galleryType;
		}

		Color[] IContainerX.GetPaletteColors()
		{
			return activePalette.Colors;
		}

		Rectangle IContainerX.PlotArea
		{
			get { return (Rectangle)renderer.m_rcChart; }
		}

		/// <summary>
		/// GetTopLeft turns the pixel x, y into axis values dx, dy; GetLineFromLogical turns the
		/// axis values into pixels. Both need a gallery with axes.
		/// </summary>
		bool IContainerX.SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy)
		{
			if ((renderer.m_dwTypeProp & GalleryProp.Axis) == 0)
				return false;
			bool horizontal = renderer.m_bHorizontal;
			if (operation == AttachOperation.GetTopLeft)
			{
				dx = AxisX.PixelToValue(horizontal ? y : x);
				dy = AxisY.PixelToValue(horizontal ? x : y);
			}
			else
			{
				int px = AxisX.ValueToPixel(dx);
				int py = AxisY.ValueToPixel(dy);
				x = horizontal ? py : px;
				y = horizontal ? px : py;
			}
			return true;
		}

		IFrame IContainerX.Frame
		{
			get { return frame; }
		}

		ILicense IContainerX.License
		{
			get { return licenseInfo; }
		}

		#endregion

		#region ILinkHost

		bool ILinkHost.HasUrls
		{
			get { return HasUrls; }
			set
			{
				if (value)
					stateFlags |= ChartStateFlags.HasUrls;
				else
					stateFlags &= ~ChartStateFlags.HasUrls;
			}
		}

		/// <summary>
		/// Replaces the %s, %p, %v and %l macros of a link with the series, point, value and label
		/// of the element the link belongs to.
		/// </summary>
		string ILinkHost.ExpandMacros(string text, IUIObject uiObject)
		{
			if (text == null || text.IndexOf('%') < 0 || uiObject == null)
				return text;
			object point = uiObject.GetValue(UIValue.Point);
			object series = uiObject.GetValue(UIValue.Series);
			int s = series is int ? (int)series : -1;
			int p = point is int ? (int)point : -1;
			return FormatInfoString(text, HitType.Point, s, p, GetInfoStringFlag.Url, null);
		}

		/// <summary>
		/// The position of an extension among the chart's extensions, or -1.
		/// </summary>
		int ILinkHost.GetExtensionIndex(object extension)
		{
			if (extensions == null)
				return -1;
			int index = 0;
			foreach (object item in extensions)
			{
				if (item == extension)
					return index;
				index++;
			}
			return -1;
		}

		#endregion
	}
}
