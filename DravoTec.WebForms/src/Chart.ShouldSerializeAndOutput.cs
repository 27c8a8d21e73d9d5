/*
 * Decides which chart properties a designer or serializer should persist, through the standard
 * ShouldSerialize and Reset method pattern, and drives how the chart is rendered. The output
 * writer is resolved lazily from renderFormat and the prototype writer, then cached in
 * outputWriter2 until the format changes. OnPreRender creates the state handler and writer, calls
 * the writer's pre-render step and, only when a Page is present, registers client scripts and
 * callbacks. BuildOutputInfo either writes just the image tag attributes or runs the full
 * RenderOutput path, and WrapOutputWriter can wrap a writer in OutputScript.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public partial class Chart : DataBoundControl, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, IServerControl, IMapHost
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePoint()
		{
			// Persisted only when pointAttributes exists and holds at least one entry.
			return pointAttributes != null && pointAttributes.Count != 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitles()
		{
			return titles != null && titles.Count != 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeConditionalAttributes()
		{
			// A null collection and an empty collection both give false.
			if (conditionalAttributes != null)
			{
				return conditionalAttributes.Count != 0;
			}
			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCommands()
		{
			return commands != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePanes()
		{
			// A single pane is not written out; only two or more panes are persisted.
			return panes.Count > 1;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLegendBox()
		{
			return legendBox != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDataGrid()
		{
			return dataGrid != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeToolBar()
		{
			return toolBar != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMenuBar()
		{
			return menuBar != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePlotAreaMargin()
		{
			// The margin is persisted only when it is not automatic; ResetPlotAreaMargin is the
			// matching reset hook.
			return !plotAreaMargin.Auto;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPlotAreaMargin()
		{
			plotAreaMargin.Reset();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeExtensions()
		{
			return extensions != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGallery()
		{
			return globalAttributes.ShouldSerializeGallery();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGalleryAttributes()
		{
			Gallery gallery = globalAttributes.Gallery;
			// Returns false when GalleryAttributes is null or not IPersistable; otherwise the
			// numeric gallery value decides, so 20 gives true and 21 gives false.
			if (GalleryAttributes == null)
			{
				return false;
			}
			if (!(GalleryAttributes is IPersistable))
			{
				return false;
			}
			return (int)gallery <= 20;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePalette()
		{
			return DravoTec.WebForms.Internal.Palette.IsCustomName(Palette);
		}

		private void InitializeImageSettings(int width, int height)
		{
			// outputWriter2 is left untouched here; EnsureOutputWriter later resolves it from the
			// format and prototype writer set in these lines.
			renderFormat = "Image";
			imageSettings = new ImageSettings(this, width, height);
			outputFlags = OutputSettings.GetOutputFlags();
			outputWriter = OutputSettings.CreatePrototypeWriter();
		}

		private void DisposeStateAndOutput()
		{
			// The handler is created lazily, so it is disposed only if it was ever created.
			if (this.stateAndOutputHandler != null)
			{
				((IDisposable)this.stateAndOutputHandler).Dispose();
			}
		}

		private IStateAndOutputHandler StateAndOutputHandler
		{
			get
			{
				// Initialization runs on every read, so callers never see the handler before
				// EnsureInitialized has been called.
				this.EnsureStateAndOutput();
				return this.stateAndOutputHandler;
			}
		}

		private string RenderFormatCore
		{
			get
			{
				return this.renderFormat;
			}
			set
			{
				this.renderFormat = value;
				// Clearing the cached writer makes the next EnsureOutputWriter resolve one for the
				// new format; without it the old format's writer would stay in use.
				this.outputWriter2 = null;
			}
		}

		private bool InteractiveImage
		{
			get
			{
				// Each check must pass: a writer in a resizable environment, interactive image
				// settings, a valid license and view state enabled. Then a Page or designer
				// initialization is enough; otherwise the Interactive bit in stateFlags decides.
				this.EnsureOutputWriter();
				if (this.outputWriter2 == null)
				{
					return false;
				}
				if ((this.outputWriter2.Flags & OutputWriterFlags.InResizableEnvir) == (OutputWriterFlags)0)
				{
					return false;
				}
				if (!this.imageSettings.Interactive)
				{
					return false;
				}
				if (this.licenseInfo.IsInvalid())
				{
					return false;
				}
				if (!base.EnableViewState)
				{
					return false;
				}
				if (base.Page != null)
				{
					return true;
				}
				if (this.IsInitializingFromDesignerOutput)
				{
					return true;
				}
				return (this.stateFlags & ChartStateFlags.Interactive) != 0;
			}
		}

		private bool Interactive
		{
			get
			{
				this.EnsureOutputWriter();
				// An interactive image always counts as interactive; otherwise the writer must
				// support interactivity and the license must be valid.
				if (this.InteractiveImage)
				{
					return true;
				}
				if (this.outputWriter2 == null)
				{
					return false;
				}
				if ((this.outputWriter2.Flags & OutputWriterFlags.SupportsInteractive) == (OutputWriterFlags)0)
				{
					return false;
				}
				return !this.licenseInfo.IsInvalid();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The handler is ensured before the writer so that outputWriter2 is non-null when its
			// OnPreRender is called.
			this.EnsureStateAndOutput();
			this.EnsureOutputWriter();
			this.outputWriter2.OnPreRender();
			// Without a Page no scripts, callbacks or view state are registered.
			if (base.Page == null)
			{
				return;
			}
			ChartScripts.RegisterClientScript(this);
			ChartScripts.RegisterCallbacks(this);
			if (this.Interactive)
			{
				// View state is saved first, then registered with errorText as its value.
				this.SaveViewState();
				ChartScripts.RegisterViewStateValue(this, this.errorText);
			}
		}

		private void EnsureStateAndOutput()
		{
			this.EnsureInitialized(false, false, false);
			if (this.stateAndOutputHandler == null)
			{
				this.stateAndOutputHandler = OutputSettings.CreateHandler(base.DesignMode);
			}
		}

		private void EnsureOutputWriter()
		{
			if (this.outputWriter2 == null)
			{
				// Resolved with useFormat false; BuildOutputInfo can resolve with useFormat true
				// when nothing is cached.
				this.outputWriter2 = OutputSettings.ResolveWriter(this.renderFormat, false, this, this.outputWriter);
			}
		}

		private bool RequiresImageMap
		{
			get
			{
				// An invalid license, URLs or any ToolTips setting requires a map even without a
				// Page, except in design mode.
				if (this.licenseInfo.IsInvalid() || this.HasUrls || this.imageSettings.ToolTips != 0)
				{
					return !this.DesignMode;
				}
				// Otherwise a map is needed only for an interactive image or when the ImageMap
				// state flag is set, and only on a Page.
				if (!this.InteractiveImage && (this.stateFlags & ChartStateFlags.ImageMap) == 0)
				{
					return false;
				}
				if (base.Page == null)
				{
					return false;
				}
				return !this.DesignMode;
			}
		}

		private void RenderImageAttributes(IOutputWriter writer, OutputInfo info)
		{
			info.page = base.Page;
			info.stateId = this.errorText;
			info.SetFlag(OutputInfoFlags.ImageMap, this.RequiresImageMap);
			info.SetFlag(OutputInfoFlags.Interactive, this.Interactive);
			info.SetFlag(OutputInfoFlags.DesignMode, this.DesignMode);
			StringBuilder stringBuilder = new StringBuilder(64);
			stringBuilder.Append(" WIDTH=\"");
			// A resizable environment with a non-sizeable image uses the pixel size from
			// imageSettings; every other case uses the control's Width and Height units. A result
			// looks like WIDTH="400" HEIGHT="300" followed by an optional style attribute.
			if ((writer.Flags & OutputWriterFlags.InResizableEnvir) != (OutputWriterFlags)0 && !this.imageSettings.Sizeable)
			{
				stringBuilder.Append(this.imageSettings.Width.ToString(this.Culture));
				stringBuilder.Append("\" HEIGHT=\"");
				stringBuilder.Append(this.imageSettings.Height.ToString(this.Culture));
			}
			else
			{
				stringBuilder.Append(this.Width.ToString(this.Culture));
				stringBuilder.Append("\" HEIGHT=\"");
				stringBuilder.Append(this.Height.ToString(this.Culture));
			}
			stringBuilder.Append("\" ");
			if (this.Style.Count != 0)
			{
				stringBuilder.Append("style=\"");
				foreach (string text in this.Style.Keys)
				{
					// Each style entry is written as key:value; with a trailing space inside one
					// quoted attribute, formatted with the chart culture.
					stringBuilder.AppendFormat(this.Culture, "{0}:{1}; ", text, this.Style[text]);
				}
				stringBuilder.Append("\" ");
			}
			info.extraTags = stringBuilder.ToString();
			this.UpdatePostBackState();
		}

		internal OutputInfo BuildOutputInfo(OutputText primaryText, OutputText secondaryText, bool useFormat, string format, string controlId)
		{
			OutputInfo info = new OutputInfo();
			info.controlId = controlId;
			// An empty format falls back to the current renderFormat.
			if (DrawingHelper.IsNullOrEmptyString(format))
			{
				format = this.renderFormat;
			}
			IOutputWriter writer;
			// A cached writer wins, so format and useFormat only matter when none has been
			// resolved yet.
			if (this.outputWriter2 != null)
			{
				writer = this.outputWriter2;
			}
			else
			{
				writer = OutputSettings.ResolveWriter(format, useFormat, this, this.outputWriter);
			}
			bool imageOnly = false;
			// With a content folder and no interactive image, a non-resizable environment or no
			// need for a map gives the image-only path; otherwise the writer is told to emit only
			// the image map during a full render.
			if (!DrawingHelper.IsNullOrEmptyString(this.contentUrlFolder) && !this.InteractiveImage)
			{
				info.contentUrlFolder = this.contentUrlFolder;
				if ((writer.Flags & OutputWriterFlags.InResizableEnvir) == (OutputWriterFlags)0 || !this.RequiresImageMap)
				{
					imageOnly = true;
				}
				else
				{
					info.outputWriterFlags = OutputWriterFlags.ImageMapOnly;
				}
			}
			if (this.GenerateLicenseUrl)
			{
				info.licenseUrl = OutputSettings.GetLicense();
			}
			// The image-only path opens and closes the stream with primaryText alone, after the
			// image attributes and settings are placed in info.
			if (imageOnly)
			{
				this.RenderImageAttributes(writer, info);
				info.clientControlClass = this.ClassId;
				info.control = this;
				info.serverControl = this;
				info.imgSettings = this.imageSettings;
				info.flags |= this.outputFlags;
				writer.StartStream(null, primaryText, info);
				writer.EndStream(null, primaryText, info);
			}
			else
			{
				// RenderOutput takes secondaryText before primaryText.
				this.RenderOutput(null, writer, secondaryText, primaryText, info);
			}
			return info;
		}

		private IOutputWriter WrapOutputWriter(IOutputWriter writer)
		{
			// The ScriptOutput flag always wraps the writer; without it, a request whose user
			// agent contains "AXCompat" is wrapped too, and with no HttpContext the writer is
			// returned as is.
			if ((this.outputFlags & OutputInfoFlags.ScriptOutput) != (OutputInfoFlags)0)
			{
				return new OutputScript(writer);
			}
			if (HttpContext.Current != null)
			{
				string userAgent = HttpContext.Current.Request.UserAgent;
				if (userAgent != null && userAgent.IndexOf("AXCompat") != -1)
				{
					return new OutputScript(writer);
				}
			}
			return writer;
		}
	}
}
