/*
 * Resets chart subsystems selected by ChartEventKind bits, applies a rubber-band zoom rectangle to
 * every axis, and exposes rendering and gallery settings that feed the repaint pipeline.
 * ApplyUpdateFlags either tears parts down for good or rebuilds defaults, depending on whether the
 * state flag m is set. Property setters and adornment changes pass RepaintFlags to ProcessRepaint
 * or RepaintIfReady. AccumulateRepaintFlags widens those flags by fixed implication rules and
 * merges them into renderer.m_pendingUpdates.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Runtime.Serialization;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Adornments;

namespace DravoTec.WebForms
{
	public partial class Chart : DataBoundControl, IDeserializationCallback, DravoTec.WebForms.Internal.IFrameClient, IAdornmentHost, IContainerX, DravoTec.WebForms.Internal.IDualData, DravoTec.WebForms.Internal.IDataAmbient, IPaintDCHost, DravoTec.WebForms.Internal.IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, DravoTec.WebForms.Internal.IServerControl, DravoTec.WebForms.Internal.IMapHost
	{
		private void ApplyUpdateFlags(ChartEventKind kind)
		{
			// When the m state bit is set, resources are disposed outright; when it is clear, some
			// branches rebuild defaults such as the border, background and commands.
			bool disposing = (stateFlags & ChartStateFlags.m) != 0;
			if (frame != null)
			{
				// Layout is suppressed while parts are cleared and re-enabled by the matching
				// decrement at the end of the method, so the frame does not lay out a half-reset
				// chart.
				frame.IgnoreLayout += 1;
			}
			if ((kind & ChartEventKind.a) != 0)
			{
				// One new DataValues instance backs both seriesData and dataValues, so the two
				// fields stay the same object.
				DataValues values = new DataValues(this);
				seriesData = values;
				dataValues = values;
			}
			if ((kind & ChartEventKind.g) != 0)
			{
				if (seriesAttributes != null)
				{
					((IDisposable)seriesAttributes).Dispose();
					seriesAttributes.Clear();
					seriesAttributes = null;
				}
				// Resetting series attributes also forces the point-attribute reset below, because
				// o is checked after this block.
				kind |= ChartEventKind.o;
				if (globalAttributes != null)
				{
					globalAttributes.MultiMask = 0;
				}
			}
			if ((kind & ChartEventKind.o) != 0 && pointAttributes != null)
			{
				((IDisposable)pointAttributes).Dispose();
				pointAttributes.Clear();
				pointAttributes = null;
			}
			if ((kind & ChartEventKind.d) != 0 && conditionalAttributes != null)
			{
				((IDisposable)conditionalAttributes).Dispose();
				conditionalAttributes.Clear();
				conditionalAttributes = null;
			}
			if ((kind & ChartEventKind.e) != 0)
			{
				panes.Clear();
				axesX.Clear();
			}
			if ((kind & (ChartEventKind.b | ChartEventKind.c)) != 0)
			{
				Axis[] axes = GetAllAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					Axis axis = axes[i];
					if ((kind & ChartEventKind.b) != 0)
					{
						axis.DisposeSections();
					}
					if ((kind & ChartEventKind.c) != 0)
					{
						axis.ReleaseCustomGridLines();
					}
				}
			}
			if ((kind & ChartEventKind.i) != 0 && titles != null)
			{
				((IDisposable)titles).Dispose();
				titles.Clear();
				titles = null;
			}
			if ((kind & ChartEventKind.h) != 0)
			{
				if (seriesAttributes != null)
				{
					seriesAttributes.ClearText();
				}
				Axis[] axes = GetAllAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					axes[i].ClearLabels();
				}
			}
			if ((kind & ChartEventKind.k) != 0)
			{
				toolBar = null;
				menuBar = null;
				dataGrid = null;
				legendBox = null;
				// Personalization attributes are disposed only when the chart itself is being
				// disposed; otherwise the field keeps its object.
				if (personalizeAttributes != null && disposing)
				{
					personalizeAttributes.Dispose();
				}
				commandHandler = null;
				ClearFrame(disposing);
			}
			if ((kind & ChartEventKind.p) != 0)
			{
				if (disposing)
				{
					DrawingHelper.DisposeIfPossible(Background);
					Background = null;
					DrawingHelper.DisposeIfPossible(Border);
					Border = null;
					DrawingHelper.DisposeIfPossible(adornment);
					adornment = null;
				}
				else
				{
					SetDefaultBorder();
					SetDefaultBackground();
				}
			}
			if ((kind & ChartEventKind.m) != 0)
			{
				if (commands != null)
				{
					commands.Dispose();
					commands = null;
				}
				// When kind also contains k, toolBar and menuBar were set to null above, so only
				// the command set is rebuilt here.
				if (!disposing)
				{
					EnsureCommands(false, false, false);
					if (toolBar != null)
					{
						((IToolBar)toolBar).Commands = commands;
					}
					if (menuBar != null)
					{
						((IToolBar)menuBar).Commands = commands;
					}
				}
			}
			if (extensions != null && (kind & ChartEventKind.l) != 0)
			{
				if (!disposing)
				{
					extensions.ClearAll(true);
				}
				else
				{
					// Extensions are copied to an array before ClearAll(false), so each item can
					// still be disposed after the collection has been emptied.
					object[] items = new object[extensions.Count];
					extensions.CopyTo(items, 0);
					extensions.ClearAll(false);
					for (int i = 0; i < items.Length; i++)
					{
						IDisposable disposable = items[i] as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				extensions = null;
			}
			if ((kind & ChartEventKind.q) != 0)
			{
				if (disposing)
				{
					DrawingHelper.DisposeIfPossible(dataSourceSettings);
				}
				dataSourceSettings = null;
			}
			if (frame != null)
			{
				frame.IgnoreLayout -= 1;
			}
		}

		internal void ApplyUserZoom(int x1, int y1, int x2, int y2)
		{
			UserZoomingEventArgs args = new UserZoomingEventArgs(x1, y1, x2, y2);
			OnUserZooming(args);
			if (args.Handled)
			{
				return;
			}
			// In horizontal mode the screen axes are transposed, so x and y trade places. Each
			// pair is then ordered descending, where the vertical path orders them ascending.
			if (renderer.m_bHorizontal)
			{
				DrawingHelper.SwapInts(ref x1, ref y1);
				DrawingHelper.SwapInts(ref x2, ref y2);
				if (x1 < x2)
				{
					DrawingHelper.SwapInts(ref x1, ref x2);
				}
				if (y1 < y2)
				{
					DrawingHelper.SwapInts(ref y1, ref y2);
				}
			}
			else
			{
				// Example: a drag from (300,50) to (100,200) gives x1=100, x2=300, y1=50, y2=200.
				if (x1 > x2)
				{
					DrawingHelper.SwapInts(ref x1, ref x2);
				}
				if (y1 > y2)
				{
					DrawingHelper.SwapInts(ref y1, ref y2);
				}
			}
			// BeginUpdate and EndUpdate bracket all axis zooms, so the UserZoom event fires only
			// after every axis has been changed.
			BeginUpdate();
			Axis[] axes = GetAllAxes(true);
			for (int i = 0; i < axes.Length; i++)
			{
				Axis axis = axes[i];
				if (axis == null)
				{
					continue;
				}
				double min;
				double max;
				if (axis.YAxis)
				{
					// The Y range is read with y2 as the minimum and y1 as the maximum, the
					// reverse of the X order. In the example, the minimum comes from pixel 200 and
					// the maximum from pixel 50.
					min = axis.PixelToValue(y2);
					max = axis.PixelToValue(y1);
				}
				else
				{
					min = axis.PixelToValue(x1);
					max = axis.PixelToValue(x2);
					if (!renderer.m_bUseXData && !axis.LabelsFormat.IsDateTime)
					{
						// On category X axes the range snaps inward to whole values, e.g. 2.3..7.8
						// becomes 3..7, subject to the tolerance used by the helper methods.
						min = GeometryMath.CeilingWithTolerance(min);
						max = GeometryMath.FloorWithTolerance(max);
					}
				}
				axis.Zoom(min, max);
			}
			EndUpdate();
			OnUserZoom(EventArgs.Empty);
		}

		internal ChartStateFlags InternalFlag
		{
			get
			{
				return this.stateFlags;
			}
			set
			{
				this.stateFlags = value;
			}
		}

		internal bool IgnoreBackground
		{
			get
			{
				return (this.stateFlags & ChartStateFlags.k) != 0;
			}
			set
			{
				if (value)
					this.stateFlags |= ChartStateFlags.k;
				else
					this.stateFlags &= (ChartStateFlags)(-262145);
			}
		}

		internal void SetBackground(DravoTec.WebForms.Internal.IAdornment background)
		{
			frame.Background = background;
			if (background != null)
			{
				background.Host = this;
			}
			// Setting a background triggers a repaint, while SetBorder only assigns the border and
			// its host.
			ProcessRepaint((RepaintFlags)1056800);
		}

		internal void SetBorder(DravoTec.WebForms.Internal.IAdornment border)
		{
			frame.Border = border;
			if (border != null)
			{
				border.Host = this;
			}
		}

		private void SetDefaultBackground()
		{
			GradientBackground gradientBackground = new GradientBackground((GradientType) 1);
			this.SetBackground(gradientBackground);
		}

		private void SetDefaultBorder()
		{
			ImageBorder border = new ImageBorder((ImageBorderType) 18);
			this.SetBorder(border);
		}

		private void AccumulateRepaintFlags(ref RepaintFlags flags)
		{
			// The rules below cascade. Any bit in mask 2113536 adds 4096. A set 4096 adds 47. Any
			// bit in mask 207 then adds 16. Example: flags=4096 gains 47, and 47 & 207 is nonzero,
			// so it also gains 16.
			if ((flags & (RepaintFlags)33554432) != 0)
			{
				OnAttributesChanged(EventArgs.Empty);
			}
			if ((flags & (RepaintFlags)2113536) != 0)
			{
				flags |= (RepaintFlags)4096;
			}
			if ((flags & (RepaintFlags)4096) != 0)
			{
				flags |= (RepaintFlags)47;
			}
			if ((flags & (RepaintFlags)207) != 0)
			{
				flags |= (RepaintFlags)16;
			}
			// Flags are OR-merged, so pending updates accumulate until the renderer consumes them.
			renderer.m_pendingUpdates |= flags;
		}

		private void InitializePalettes()
		{
			// The unlocked check skips the lock once palettes are set. Inside the lock, the shared
			// static array is built once and then reused by every chart.
			if (activePaletteNames != null)
			{
				return;
			}
			lock (typeof(Chart))
			{
				if (defaultSeriesNames == null)
				{
					defaultSeriesNames = new string[10];
					// Across these calls, the non-negative entries cover each of the ten slots 0
					// through 9 exactly once.
					defaultPalette.GetSubPalettes("Default", defaultSeriesNames, new int[] { 0 });
					defaultPalette.GetSubPalettes("Schemes", defaultSeriesNames, new int[] { -1, 1, 6, 8 });
					defaultPalette.GetSubPalettes("Schemes2", defaultSeriesNames, new int[] { -1, 2, 5 });
					defaultPalette.GetSubPalettes("DravoTec6", defaultSeriesNames, new int[] { -1, -1, 4, 3 });
					defaultPalette.GetSubPalettes("Schemes3", defaultSeriesNames, new int[] { 7 });
					defaultPalette.GetSubPalettes("HighContrast", defaultSeriesNames, new int[] { 9 });
				}
				activePaletteNames = defaultSeriesNames;
			}
		}

		internal bool HasMultiMask()
		{
			if (this.seriesAttributes != null)
			{
				return this.globalAttributes.MultiMask != 0;
			}
			return false;
		}

		private void LoadSeriesData()
		{
			// Data loading is skipped while designer output is being applied or while the chart is
			// serializing.
			if (this.IsInitializingFromDesignerOutput || this.IsSerializing)
			{
				return;
			}
			((IDataEx)this.dataValues).RandomIfNeeded(RandomFlags.None);
			this.seriesAttributes.a((IData)this.seriesData);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Antialiasing
		{
			get
			{
				return ((int) smoothFlags & -9) != 0;
			}
			set
			{
				SmoothFlags flags;
				if (value)
				{
					// Turning antialiasing off keeps flag 8 unless the NoTextSmoothing style is
					// set, in which case all smoothing flags are cleared.
					flags = (SmoothFlags)11;
				}
				else if (HasStyle(ChartStyles.NoTextSmoothing))
				{
					flags = (SmoothFlags)0;
				}
				else
				{
					flags = (SmoothFlags)8;
				}
				this.smoothFlags = flags;
				ProcessRepaint((RepaintFlags)1114144);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery
		{
			get
			{
				return this.globalAttributes.Gallery;
			}
			set
			{
				this.globalAttributes.Gallery = value;
			}
		}

		[Category("Attributes")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EldevexDescription("Chart.GalleryAttributes")]
		public object GalleryAttributes
		{
			get
			{
				return this.globalAttributes.GalleryType;
			}
			set
			{
				// Three inputs are handled. A plain Gallery value goes through the Gallery
				// property. An IGalleryType object is applied with its resolved id. Anything else
				// is ignored.
				if (value is Gallery)
				{
					this.Gallery = (Gallery)value;
					return;
				}
				IGalleryType galleryType = value as IGalleryType;
				if (galleryType == null)
				{
					return;
				}
				int subType = 0;
				// An id of 0 from the first lookup falls back to the extensions registry, which
				// also supplies the subtype.
				int galleryId = Extensions.d((object)galleryType);
				if (galleryId == 0)
				{
					galleryId = extensions.GetKeyOfGallery(galleryType, out subType);
				}
				// Gallery-change warnings are turned off only for the duration of
				// ApplyGalleryType.
				this.globalAttributes.WarnOfGalleryChange = false;
				this.globalAttributes.ApplyGalleryType((Gallery)galleryId, subType, galleryType, value as IGalleryTypeEx, false);
				this.globalAttributes.WarnOfGalleryChange = true;
				RepaintIfReady((RepaintFlags)983040);
				ProcessRepaint((RepaintFlags)2031679);
				if (this.IsDesignMode)
				{
					// In design mode, sample data is regenerated to suit the new gallery type.
					this.RandomData.Update();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ChartStyles ExtraStyle
		{
			get
			{
				return this.chartStyles;
			}
			set
			{
				// After the styles are applied, the chart requests a repaint with flags 48.
				SetStyles(value);
				ProcessRepaint((RepaintFlags)48);
			}
		}
	}
}
