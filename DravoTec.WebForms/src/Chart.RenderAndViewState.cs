/*
 * Renders the chart's output and carries its state across postbacks. RenderOutput walks a chain of
 * output writers. Enhancer writers render the image and are stacked for a second pass. Other
 * writers get a shared, in-memory or handler-created stream and then either paint the chart as an
 * image or write markup, optionally with the binary state embedded. Render and RenderToWriters
 * prepare writers and streams for it. SaveViewState and LoadViewState turn the chart's binary
 * export into a string and back: Base64 when inline output is set, otherwise through
 * StateAndOutputHandler. A posted template and personalization Save/Load are applied on top of
 * that state.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DravoTec.WebForms.Internal;

#endregion

namespace DravoTec.WebForms
{
	// "Chart" class

	#region Class ChartWebControl
	public partial class Chart 
			: DataBoundControl,
			IDeserializationCallback, DravoTec.WebForms.Internal.IFrameClient, DravoTec.WebForms.Internal.IAdornmentHost,
			DravoTec.WebForms.Internal.IContainerX, DravoTec.WebForms.Internal.IDualData, DravoTec.WebForms.Internal.IDataAmbient, DravoTec.WebForms.Internal.IPaintDCHost,
			DravoTec.WebForms.Internal.IPersistable, IPersonalizable,
			IStateManager, IPostBackEventHandler, ICallbackEventHandler, DravoTec.WebForms.Internal.IServerControl,
			DravoTec.WebForms.Internal.IMapHost
	{
		#region WebForms.Chart internal methods and properties

		/// <summary>
		/// Each pass of the loop fills info for the current writer, picks a stream, and then either
		/// paints an image or writes markup. When the caller supplied a stream, only one pass runs,
		/// not counting ChainNext hand-offs.
		/// </summary>
		private void RenderOutput(Stream stream, DravoTec.WebForms.Internal.IOutputWriter writer, DravoTec.WebForms.Internal.OutputText mapText, DravoTec.WebForms.Internal.OutputText tagText, DravoTec.WebForms.Internal.OutputInfo info)
		{
			Stream originalStream = null;
			Stack enhancers = null;
			DravoTec.WebForms.Internal.IOutputWriter mainWriter = null;
			DravoTec.WebForms.Internal.IGraphicsEx graphics = null;
			Stream enhancerStream = null;

			// A failure stored earlier (SaveViewState keeps encoding errors in lastException) is
			// written to the tag output instead of the chart. It is then cleared, so the next
			// render tries again.
			if (lastException != null)
			{
				DravoTec.WebForms.Internal.OutputSettings.WriteError(tagText, lastException, this);
				lastException = null;
				return;
			}

			// originalStream keeps the caller's stream throughout. stream is reassigned per writer
			// and compared against it to decide what this method closes or disposes.
			originalStream = stream;
			enhancers = null;

			EnsureStateAndOutput();
			RenderImageAttributes(writer, info);

			for (;;)
			{
				mainWriter = writer;
				info.outputWriterFlags = writer.Flags;
				info.control = this;
				info.serverControl = this;
				info.imgSettings = imageSettings;

				try
				{
					// Enhancer writers render the image now but write nothing yet. They are pushed
					// on a stack and finished after the main chain, most recent first.
					if ((info.outputWriterFlags & OutputWriterFlags.Enhancer) != 0)
					{
						RenderImage(false);

						if (enhancers == null)
							enhancers = new Stack();

						// A separate stream is created only when the caller gave none; otherwise
						// the enhancer keeps the current stream.
						if (originalStream == null && (info.outputWriterFlags & OutputWriterFlags.SeparateStream) != 0)
							stream = stateAndOutputHandler.CreateOutputStream(tagText, writer, info);

						enhancers.Push(new DravoTec.WebForms.Internal.EnhancerInfo(writer, stream, info.contentUrlName));
					}
					else
					{
						if (originalStream != null || (info.outputWriterFlags & OutputWriterFlags.SharedStream) != 0)
						{
							stream = originalStream;
						}
						else
						{
							// Inline output forces MemoryOutput, so the content goes to a
							// MemoryStream rather than to a stream from the state handler.
							if ((outputFlags & OutputInfoFlags.InlineOutput) != 0)
								info.outputWriterFlags |= OutputWriterFlags.MemoryOutput;

							if ((info.outputWriterFlags & OutputWriterFlags.MemoryOutput) != 0)
								stream = new MemoryStream();
							else
								stream = stateAndOutputHandler.CreateOutputStream(tagText, writer, info);
						}

						if ((info.outputWriterFlags & OutputWriterFlags.Wrapped) != 0)
							writer = WrapOutputWriter(writer);
					}
				}
				catch (Exception ex)
				{
					// A failure while choosing a stream or wrapping the writer ends the whole
					// chain; the error goes to the tag output instead.
					DravoTec.WebForms.Internal.OutputSettings.WriteError(tagText, ex, this);
					break;
				}

				if ((info.outputWriterFlags & OutputWriterFlags.ImageOutput) != 0)
				{
					// OwnGraphics writers create their own surface; otherwise the unwrapped writer
					// must itself implement IGraphicsEx. Either way the surface is disposed right
					// after painting.
					if ((info.outputWriterFlags & OutputWriterFlags.OwnGraphics) != 0)
						graphics = writer.CreateGraphics(mapText, info);
					else
						graphics = mainWriter as DravoTec.WebForms.Internal.IGraphicsEx;

					writer.StartStream(stream, tagText, info);
					PaintChart(graphics, new Rectangle(0, 0, imageSettings.Width, imageSettings.Height), true);
					writer.EndStream(stream, tagText, info);
					((IDisposable)graphics).Dispose();
				}
				else
				{
					ApplyOutputInfo(info);
					info.clientControlClass = ClassId;
					info.flags |= outputFlags;
					writer.StartStream(stream, tagText, info);

					// ChainNext means this writer hands off without finishing. A stream it created
					// is closed, the next writer (or the one resolved from renderFormat) is taken,
					// and the per-pass flags are cleared so state and paint happen again for it.
					// EndStream is skipped.
					if ((info.flags & OutputInfoFlags.ChainNext) != 0)
					{
						if (originalStream == null)
						{
							stream.Close();
							stream = null;
						}

						writer = writer.NextWriter;
						if (writer == null)
							writer = DravoTec.WebForms.Internal.OutputSettings.ResolveWriter(renderFormat, false, this, null);

						info.flags &= ~(OutputInfoFlags.StateWritten | OutputInfoFlags.PaintAfterState | OutputInfoFlags.ChainNext);
						continue;
					}

					// The binary state is embedded unless StartStream already reported writing it;
					// PaintAfterState then also paints onto the writer cast to IGraphicsEx.
					if ((info.outputWriterFlags & OutputWriterFlags.EmbedState) != 0 && (info.flags & OutputInfoFlags.StateWritten) == 0)
					{
						byte[] state;
						int length;

						state = GetStateBytes(false, true, out length);
						stream.Write(state, 0, length);

						if ((info.flags & OutputInfoFlags.PaintAfterState) != 0)
						{
							PaintChart(writer as DravoTec.WebForms.Internal.IGraphicsEx, new Rectangle(0, 0, imageSettings.Width, imageSettings.Height), true);
						}
					}

					writer.EndStream(stream, tagText, info);
				}

				// A writer that has no successor ends the loop unless it is an enhancer. An
				// enhancer with no successor falls back to the writer resolved from renderFormat.
				if ((info.outputWriterFlags & OutputWriterFlags.Enhancer) == 0 && writer.NextWriter == null)
					break;

				if (originalStream != null)
					break;

				writer = writer.NextWriter;
				if (writer == null)
					writer = DravoTec.WebForms.Internal.OutputSettings.ResolveWriter(renderFormat, false, this, null);
			}

			// Second pass: each stacked enhancer gets StartStream/EndStream with Enhancing set. It
			// uses its own stream if SeparateStream is set, otherwise the caller's stream, which
			// is never closed here.
			if (enhancers != null)
			{
				info.flags |= OutputInfoFlags.Enhancing;

				while (enhancers.Count > 0)
				{
					DravoTec.WebForms.Internal.EnhancerInfo enhancer;

					enhancer = (DravoTec.WebForms.Internal.EnhancerInfo)enhancers.Pop(); 

					writer = enhancer.OutputWriter;

					info.contentUrlName = enhancer.Name;

					OutputWriterFlags writerFlags;

					writerFlags = writer.Flags;

					if ((writerFlags & OutputWriterFlags.SeparateStream) != 0)
						enhancerStream = enhancer.Stream;
					else
						enhancerStream = originalStream;

					writer.StartStream(enhancerStream, tagText, info);
					writer.EndStream(enhancerStream, tagText, info);

					if ((writerFlags & OutputWriterFlags.SeparateStream) != 0 && enhancerStream != originalStream)
						enhancerStream.Close();
				}
			}

			// Only a stream this method created is disposed.
			if (stream != originalStream)
				stream.Dispose();

			// Reached after normal completion and after a caught stream error; only the early
			// return for lastException skips it.
			ClearFrameSize();
		}

		/// <summary>
		/// Page rendering sends both the map text and the tag text to the same HtmlTextWriter.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			DravoTec.WebForms.Internal.OutputTextWriter output;

			output = new DravoTec.WebForms.Internal.OutputTextWriter(writer);

			BuildOutputInfo(output, output, false, renderFormat, this.UniqueID);
		}

		/// <summary>
		/// An unchanged chart that already has an encoded string returns it without re-exporting.
		/// Otherwise the current state is encoded; if encoding fails, the error is kept in
		/// lastException for the next render and the previous string is returned.
		/// </summary>
		protected override object SaveViewState()
		{
			int length = 0;
			byte[] buffer = null;

			lastException = null;

			if (!this.Dirty && errorText != null)
			{
				callbackResult = null;
				return errorText;
			}

			buffer = GetStateBytes(false, true, out length);

			try
			{
				if ((outputFlags & OutputInfoFlags.InlineOutput) != 0)
				{
					errorText = Convert.ToBase64String(buffer, 0, length);
				}
				else
				{
					errorText = StateAndOutputHandler.SaveState(buffer, length);
				}
			}
			catch (Exception e)
			{
				lastException = e;
			}

			if (personalizeAttributes.AutoSave)
				personalizeAttributes.Save();

			return errorText;
		}

		protected override void LoadViewState(object savedState)
		{
			byte[] data;
			string text;
			string clientState;
			Stream stream;

			text = (string)savedState;
			// A value supplied by the client script takes precedence over the saved view state and
			// is also kept in callbackResult.
			clientState = DravoTec.WebForms.Internal.ChartScripts.GetViewStateValue(this);

			if (!string.IsNullOrEmpty(clientState))
			{
				text = clientState;
				callbackResult = text;
			}

			data = DecodeState(text);
			if (data == null)
				return;

			// The decoded bytes become the cached export, so GetStateBytes returns them without
			// re-exporting while Dirty stays false.
			outputBytes = data;
			outputLength = outputBytes.Length;
			stream = new MemoryStream(outputBytes, false);
			Import(FileFormat.Binary, stream);
			stream.Close();
			// Kept so that SaveViewState can return it unchanged when the chart isn't dirty.
			errorText = text;

			stream = GetPostedStream();

			// A posted template is imported on top of the state and marks the chart dirty, so the
			// next save re-exports; without one the chart counts as clean.
			if (stream != null)
			{
				Import(FileFormat.BinaryTemplate, stream);
				stream.Close();
				PersonalizableDirty = true;
			}
			else
			{
				Dirty = false;
			}
		}

		/// <summary>
		/// Must mirror SaveViewState's encoding: Base64 for inline output, the state handler
		/// otherwise. A null result makes LoadViewState skip loading, and malformed Base64 throws.
		/// </summary>
		internal byte[] DecodeState(string text)
		{
			if ((outputFlags & OutputInfoFlags.InlineOutput) != 0)
			{
				return Convert.FromBase64String(text);
			}

			return StateAndOutputHandler.LoadState(text);
		}

		/// <summary>
		/// A template export is fresh on every call and never cached. Otherwise the cached Binary
		/// export is reused unless it is missing or Dirty. In that case refresh false returns null
		/// with length 0, while refresh true re-exports, caches the result and clears Dirty. The
		/// array is the MemoryStream's internal buffer and can be longer than length, so callers
		/// must use length.
		/// </summary>
		private byte[] GetStateBytes(bool template, bool refresh, out int length)
		{
			if (template)
			{
				MemoryStream cm;

				cm = new MemoryStream();

				Export(FileFormat.BinaryTemplate, cm);
				length = (int)cm.Length;
				cm.Close();

				return cm.GetBuffer();
			}

			if (outputBytes == null || Dirty)
			{
				if (!refresh)
				{
					length = 0;
					return null;
				}

				MemoryStream co;

				co = new MemoryStream();

				Export(FileFormat.Binary, co);

				outputBytes = co.GetBuffer();
				outputLength = (int)co.Length;

				co.Close();

				Dirty = false;
			}

			length = outputLength;
			return outputBytes;
		}

		/// <summary>
		/// Returns null instead of throwing when there is no page, when the form field is missing
		/// or empty, or when its text is not valid Base64.
		/// </summary>
		private Stream GetPostedStream()
		{
			string text = null;
			byte[] data = null;
			Stream stream = null;

			if (this.Page == null)
				return null;

			text = this.Page.Request.Form.Get(FormatPersonalizationKey(this.UniqueID));

			if (text == null)
				return null;
			if (text.Length == 0)
				return null;

			try
			{
				data = Convert.FromBase64String(text);
				stream = new MemoryStream(data, false);
			}
			catch
			{
				return null;
			}

			return stream;
		}

		/// <summary>
		/// Stored in hasCallbackResult, the same field IPersonalizable.IsDirty reports. Setting
		/// true also marks the chart Dirty so its state is re-exported; setting false leaves Dirty
		/// as it is.
		/// </summary>
		private bool PersonalizableDirty
		{
			get
			{
				return hasCallbackResult;
			}
			set
			{
				hasCallbackResult = value;
				if (value)
					this.Dirty = true;
			}
		}

		/// <summary>
		/// A null or empty format falls back to renderFormat. With no content stream, output goes
		/// to the HTTP response with the writer's MIME type. BufferOutput writers render into a
		/// MemoryStream that is copied to the response afterwards. Map and tag text are wrapped
		/// only when given, so RenderOutput receives null for missing ones.
		/// </summary>
		private void RenderToWriters(string format, Stream content, System.IO.TextWriter imgMap, System.IO.TextWriter htmlTag)
		{
			DravoTec.WebForms.Internal.IOutputWriter cm = null;
			HttpResponse co = null;
			MemoryStream cs = null;
			DravoTec.WebForms.Internal.OutputText cr = null;
			DravoTec.WebForms.Internal.OutputText @do = null;

			if (format != null)
			{
				if (format.Length == 0)
				{
					format = this.renderFormat;
				}
			}
			else
			{
				format = renderFormat;
			}

			cm = DravoTec.WebForms.Internal.OutputSettings.ResolveWriter(format, false, this, outputWriter);

			if (content == null)
			{
				co = Context.Response;

				if ((cm.Flags & OutputWriterFlags.BufferOutput) != 0)
				{
					cs = new MemoryStream();
					content = cs;
				}
				else
				{
					content = co.OutputStream;
				}

				co.ContentType = cm.Mime;
			}

			if (imgMap != null)
			{
				cr = new DravoTec.WebForms.Internal.OutputTextWriter(imgMap);
			}

			if (htmlTag != null)
			{
				@do = new DravoTec.WebForms.Internal.OutputTextWriter(htmlTag);
			}

			RenderOutput(content, cm, cr, @do, new DravoTec.WebForms.Internal.OutputInfo
			{
				controlId = this.UniqueID,
				contentUrlFolder = contentUrlFolder
			});

			// Only cs.Length bytes are copied, since GetBuffer can include spare capacity.
			if (cs != null)
			{
				byte[] ct;

				ct = cs.GetBuffer();
				co.OutputStream.Write(ct, 0, (int)cs.Length);
			}
		}

		#endregion

		#region Internal methodes and properties

		bool IStateManager.IsTrackingViewState
		{ 
			get 
			{ 
				return this.IsTrackingViewState; 
			} 
		}

		void IStateManager.LoadViewState(object state)
		{ 
			this.LoadViewState(state); 
		}

		object IStateManager.SaveViewState() 
		{ 
			return SaveViewState(); 
		}

		void IStateManager.TrackViewState() 
		{ 
			this.TrackViewState(); 
		}

		/// <summary>
		/// Stores the BinaryTemplate export under the key "Prop" with user scope; Load reads the
		/// same key.
		/// </summary>
		public void Save(PersonalizationDictionary state)
		{
			int length;

			length = 0;

			PersonalizationEntry entry = new PersonalizationEntry(GetStateBytes(true, true, out length), PersonalizationScope.User);

			state.Add("Prop", entry); 
		}

		/// <summary>
		/// A null dictionary or a missing "Prop" entry leaves the chart unchanged; the entry value
		/// must be a byte array.
		/// </summary>
		public void Load(PersonalizationDictionary state)
		{ 
			if (state == null)
				return;

			PersonalizationEntry entry;
			MemoryStream stream;

			entry = state["Prop"];

			if (entry == null)
				return;

			stream = new MemoryStream((byte[])entry.Value, false);
			Import(FileFormat.BinaryTemplate, stream);
			stream.Close();
		}

		bool IPersonalizable.IsDirty
		{ 
			get 
			{ 
				return hasCallbackResult; 
			} 
		}

		/// <summary>
		/// A pixel width also sets the image width, truncated to int (e.g. 375.6px gives 375).
		/// Other unit types change only the control width, and every set repaints.
		/// </summary>
		[NotifyParentProperty(true)]
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				if (value.Type == UnitType.Pixel)
				{
					imageSettings.Width = (int)value.Value;
				}
				Repaint();
			}
		}

		/// <summary>
		/// Same rule as Width, applied to the image height.
		/// </summary>
		[NotifyParentProperty(true)]
		public override Unit Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				if (value.Type == UnitType.Pixel)
				{
					imageSettings.Height = (int)value.Value;
				}
				Repaint();
			}
		}

		[
			Browsable(false), 
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string ContentUrl
		{
			get
			{
				return contentUrlFolder;
			}
			set
			{
				contentUrlFolder = value;
			}
		}

		/// <summary>
		/// Renders straight to the current response's output, so a Context is required.
		/// </summary>
		public void RenderControl()
		{
			RenderControl(new HtmlTextWriter(this.Context.Response.Output));
		}

		public void RenderToStream(Stream content, System.IO.TextWriter imgMap, System.IO.TextWriter htmlTag)
		{
			RenderToWriters(null, content, imgMap, htmlTag);
		}

		public void RenderToStream()
		{
			RenderToWriters(null, null, null, null);
		}

		#endregion

		#region Construction

		/// <summary>
		/// Defaults are applied before Width and Height, because those setters write into
		/// imageSettings and repaint. isInitialized is set last, so Visible reports false until
		/// construction ends. For trial licenses, ResolveStatus runs each time the counter wraps to
		/// zero, i.e. on every 40th increment.
		/// </summary>
		public Chart()
			: base()
		{
			backColor = Color.White;
			EnsureResources();
			DravoTec.WebForms.Dhtml.Dummy.Init();
			InitializeImageSettings(375, 250);
			InitializeDefaults();

			Width = new Unit(375);
			Height = new Unit(250);

			licenseInfo = (RuntimeLicense)LicenseManager.Validate(typeof(Chart), this);

			if (((ILicense)licenseInfo).Trial)
			{
				instanceCounter = (instanceCounter + 1) % 40;
				if (instanceCounter == 0)
				{
					licenseInfo.ResolveStatus();
				}
			}

			isInitialized = true;
		}

		/// <summary>
		/// Used when the chart is rendered from code: view state is off, SkipOutputInit is set and
		/// the image is not interactive.
		/// </summary>
		public Chart(Page page)
			: this()
		{
			this.Page = page;

			this.EnableViewState = false;

			stateFlags |= ChartStateFlags.SkipOutputInit;

			this.ImageSettings.Interactive = false;
		}

		#endregion

		#region Unsorted methodes and properties

		/// <summary>
		/// The setter copies the resulting base value into isInitialized, so hiding the chart keeps
		/// the getter false until it is shown again.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (!isInitialized)
					return false;

				return base.Visible;
			}
			set
			{
				base.Visible = value;
				isInitialized = base.Visible;
			}
		}

		/// <summary>
		/// Reads and writes imageSettings directly, without repainting and without changing Width
		/// or Height.
		/// </summary>
		[ 
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Browsable(false)
		]
		public Size ExportImageSize
		{
			get 
			{ 
				return new Size(imageSettings.Width, imageSettings.Height);
			}
			set
			{
				imageSettings.Width = value.Width;
				imageSettings.Height = value.Height;
			}
		}

		[ 
			Browsable(false),	
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public int CodePage
		{
			get 
			{ 
				return codePage;
			}
			set
			{
				codePage = value;
			}
		}

		#endregion

		#region Legacy

		internal object DrawWindow
		{
			get 
			{ 
				return null; 
			} 
		}
		#endregion

		#region Private fields and methodes

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are dropped unless NEVER is
		/// defined when the caller is compiled.
		/// </summary>
		[Conditional("NEVER")]
		private static void ReservedHook(bool loading, DravoTec.WebForms.Internal.IPersistBase persist, string name, ElementFlags flags)
		{
		}

		private void UpdateLicenseState(bool notify)
		{
			if (notify && !licenseInfo.IsInvalid() && !IsDesignMode)
			{
				ShowLicenseWarning(true, false, false);
			}
		}

		private static bool AllowEvents
		{
			get
			{
				return true;
			}
		}

		private void ClearFrame(bool all)
		{
			if (frame != null)
				frame.DeleteAll(all, null);
		}

		internal System.Windows.Forms.MessageBoxOptions GetMessageBoxOptions()
		{
			return default(System.Windows.Forms.MessageBoxOptions);
		}

		/// <summary>
		/// Shares the isDataBinding field, so setting this property also changes that flag.
		/// </summary>
		internal bool SavingToWebForm
		{
			get
			{
				return isDataBinding;
			}
			set
			{
				isDataBinding = value;
			}
		}

		#endregion
	}
	#endregion
}
