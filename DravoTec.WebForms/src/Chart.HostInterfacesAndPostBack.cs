/*
 * Host-side glue for the Chart web control. It answers the callbacks that the rendering core makes
 * through interfaces such as the container, adornment, frame and data-ambient hosts, and many of
 * those answers do nothing on a server control. Postback and callback URL templates are built
 * lazily and cached in clientId, clientState and clientScript; SerializeState saves clientState
 * and rebuilds clientScript after a load. Incoming postbacks and callbacks pass through
 * DispatchPostBack. GetCallbackResult then returns either a stored error message or a view state
 * script. Rendering runs RenderImage, then RenderTo, then RenderInto, then LayoutChart, and layout
 * is redone only when it is needed.
 */
using DravoTec.WebForms.Internal;
namespace DravoTec.WebForms {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Reflection;
	using System.Globalization;
	using System.Web;
	using System.Web.Caching;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.Design.WebControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;

	using DravoTec.WebForms;
	using DravoTec.WebForms.Internal;
	using DravoTec.WebForms.Adornments;
	using DravoTec.WebForms.DataProviders;
	using DravoTec.WebForms.Dhtml;

	public partial class Chart : DataBoundControl, IDeserializationCallback, IFrameClient, IAdornmentHost,
		IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, IServerControl, IMapHost {

#pragma warning disable 1591
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BorderColor {
			get { return base.BorderColor; }
			set {
				base.BorderColor = value;
				// Setting the color also replaces Border with a simple color border built from the
				// same value.
				Border = new SimpleBorder(SimpleBorderType.Color, value);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string CssClass {
			get { return base.CssClass; }
			set { base.CssClass = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string ToolTip {
			get { return base.ToolTip; }
			set { base.ToolTip = value; }
		}

		internal static PointAttributes GetPointAttributes(Gallery gallery, object item) {
			return null;
		}

		#region IContainerX implementation

		void IContainerX.NavigateToHyperlink(ILink link, bool newWindow) {
		}

		/// <summary>
		/// Each call makes a new off-screen buffer the size of imageSettings; only the Graphics
		/// inside the GraphicsEx wrapper is returned.
		/// </summary>
		Graphics IContainerX.CreateGraphics() {
			return this.CreateGraphicsEx().Graphics;
		}

		void IContainerX.Invalidate(Rectangle rect) {
		}

		object IContainerX.Window { get { return null; } }

		#endregion

		#region ILinkHost

		string ILinkHost.ResolveUrl(string url) { return ResolveUrl(url); }

		/// <summary>
		/// The postback reference is built once, with {0} standing for the action URL and {1} for
		/// the argument. Its double quotes become &amp;quot; so it can sit in an HTML attribute.
		/// Later calls only format the cached template, filling {0} with the resolved client URL
		/// and {1} with the bare callback script that carries Argument.
		/// </summary>
		string ILinkHost.GetCrossPostUrl(string ActionUrl, string Argument) {
			if (clientId == null) {
				PostBackOptions options = new PostBackOptions(this);
				options.ActionUrl = "{0}";
				options.Argument = "{1}";
				options.RequiresJavaScriptProtocol = true;

				clientId = Page.ClientScript.GetPostBackEventReference(options).Replace("\"", "&quot;");
			}

			return string.Format(
				CultureInfo.InvariantCulture,
				clientId,
				this.ResolveClientUrl(ActionUrl),
				this.BuildPostBackUrl(Argument, false));
		}

		/// <summary>
		/// The URL takes the forced-callback script only when xpost differs from
		/// UseCallbacksForEvents. For example, with UseCallbacksForEvents false and xpost true, the
		/// result is "javascript:" plus the callback script. Otherwise BuildPostBackUrl is called
		/// with xpost set to true, so it returns the javascript:-prefixed clientScript form.
		/// </summary>
		string ILinkHost.GetPostBackUrl(string ActionUrl, bool xpost) {
			if (xpost != this.UseCallbacksForEvents)
				return string.Format(CultureInfo.InvariantCulture, "javascript:" + ChartScripts.BuildCallbackScript(this.UniqueID, "{0}", true), ActionUrl);

			return this.BuildPostBackUrl(ActionUrl, true);
		}

		/// <summary>
		/// On first use this builds clientState, a script template with a {0} placeholder, and
		/// derives clientScript from it. Without a Page nothing can be built, so it returns null.
		/// When xpost is true the javascript: form is used, as an href needs; when it is false the
		/// bare script is used.
		/// </summary>
		private string BuildPostBackUrl(string ActionUrl, bool xpost) {
			if (clientState == null) {
				if (this.Page == null) {
					return null;
				}
				clientState = ChartScripts.BuildCallbackScript(this.UniqueID, "{0}", this.UseCallbacksForEvents);
				this.BuildPostBackScript();
			}

			string fmt =
				(xpost) ?
				clientScript :
				clientState;

			return string.Format(CultureInfo.InvariantCulture, fmt, ActionUrl);
		}

		private void BuildPostBackScript() {
			// clientState can be null after a state load that stored no URL; in that case
			// clientScript keeps its previous value.
			if (this.clientState != null) {
				this.clientScript = "javascript:" + this.clientState;
			}
		}

		#endregion

		#region IAdornmentHost implementation

		internal event EventHandler AdornmentDirty {
			// The synchronized accessors lock the instance, so concurrent subscribe and
			// unsubscribe calls are serialized.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				adornmentDirty += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				adornmentDirty -= value;
			}
		}

		/// <summary>
		/// The dirty and needsLayout flags are ignored; every notification raises AdornmentDirty
		/// with a null sender.
		/// </summary>
		void IAdornmentHost.OnAdornmentDirty(bool dirty, bool needsLayout) {
			if (adornmentDirty != null)
				adornmentDirty(null, EventArgs.Empty);
		}

		void IAdornmentHost.RecalcLayout(bool adornmentsOnly) {
		}

		void IAdornmentHost.Refresh() {
		}

		#endregion

		#region IFrameClient

		/// <summary>
		/// Only the Layout state is handled. It marks the axes layout as pending and paints the
		/// scale, passing the rectangle by ref so PaintScale can change the rectangle held in args.
		/// Print mode comes from the LayoutFlag.Print bit.
		/// </summary>
		void IFrameClient.LayoutClient(BarLayoutEventArgs args, LayoutClientState state) {
			switch (state) {
			case LayoutClientState.Layout:
				renderer.m_pendingUpdates |= RepaintFlags.AxesLayout;
				renderer.PaintScale(args.m_gx, 0 != (args.m_flags & LayoutFlag.Print), ref args.m_rect);
				break;
			}
		}

		#endregion

		#region IAmbientDisplay

		void IAmbientDisplay.ShowContextMenu(Point pt, IUIObject uiObject, bool showOnDoubleClick) {

		}

		bool IAmbient.ShowPropertiesDialog(object oFocused, int nPageIndex) {
			return false;
		}

		void IAmbient.SetFocus() {

		}

		#endregion

		#region IDataAmbient - no-ops for ASP .NET

		void IDataAmbient.InvalidatePoint(int gallery, GalleryProp type, bool move, bool check, int arg) { }
		void IDataAmbient.ScrollPlotArea(int gallery, bool up, bool page) { }

		PropertyDescriptorCollection IDataAmbient.CurrentDataSourceColumns {
			get {
				// The NoData message is cleared first, so an error text from an earlier failure
				// does not carry over.
				SetMessageText("NoData", null);

				IDataProvider provider = this.DataSourceSettings.ResolveDataProvider();
				object dataSource = DataSource;

				// At design time with a DataSourceID, the columns come from the designer's view of
				// that data source; in every other case they come from the resolved provider, or
				// null if there is none.
				if (this.IsDesignMode && this.IsBoundUsingDataSourceID) {
					// design-time IDataSource
					try {
						return ((IDataAmbient)this).GetDataSourceColumns(this.DataSourceID);
					} catch (Exception exception) {
						string error = GetMessageText("NoData");
						// The exception text is appended under the current message. For example, a
						// message "No data" and an exception "Bad query" give "No data\r\nBad
						// query".
						SetMessageText("NoData", string.Format(Culture, "{0}\r\n{1}", error, exception.Message));
						// the designer needs an IDataSource property at design time to read the DataSouceID
						if (this.IsDesignMode)
							return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
						else {
							throw;
						}
					}
				} else {
					// data provider attached to the control
					if (provider != null)
						return provider.GetItemProperties();
					else
						return null;
				}
			}
		}

		/// <summary>
		/// Only a non-empty string id is handled, and any other value yields null. The chain goes
		/// from the nearest site to the IDesignerHost, then to the component with that id, its
		/// IDataSourceDesigner, and the view for DataMember. An XmlDataSource supplies design-time
		/// data to an XML provider, while other sources supply their static schema fields. A
		/// missing step or an empty schema gives null.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.GetDataSourceColumns(object ds) {
			string dataSourceId = ds as string;
			if (!string.IsNullOrEmpty(dataSourceId)) {
				// look up the data source on the site
				ISite site = this.GetNearestSite();
				if (site != null) {

					// lookup the data source at design-time
					IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));

					if (host != null) {
						IComponent dataSourceControl = host.Container.Components[dataSourceId];
						if (dataSourceControl != null) {
							IDataSourceDesigner designer = host.GetDesigner(dataSourceControl) as IDataSourceDesigner;

							// now extract the schema from the data source designer
							if (designer != null) {
								DesignerDataSourceView dv = designer.GetView(DataMember);
								if (dv != null) {
									IDataProvider value = null;
									if (dataSourceControl is XmlDataSource) {
										// dynamic design-time data (sample)
										bool useSampleData;
										IEnumerable data = dv.GetDesignTimeData(0, out useSampleData);
										if (data != null)
											value = DravoTec.WebForms.DataSourceSettings.CreateXmlProvider(data);
									} else if (dv.Schema != null) {
										// design time schema (statically defined)
										IDataSourceFieldSchema[] staticFields = dv.Schema.GetFields();
										if (staticFields.Length > 0)
											value = new FieldSchemaDataProvider(staticFields);
									}
									if (value != null)
										return value.GetItemProperties();
								}
							}
						}
					}
				}
			}
			return null;
		}

		#endregion

		/// <summary>
		/// The walk climbs through the parents until some control has a Site, and returns null when
		/// none has one.
		/// </summary>
		private ISite GetNearestSite() {
			Control control = this;
			ISite site = null;
			do {
				site = control.Site;
				control = control.Parent;
			} while (site == null && control != null);
			return site;
		}

		private Rectangle GetClientRectangle() {
			return (Rectangle)this.renderer.m_rcControl;
		}

		/// <summary>
		/// Before any layout sets OutsideRectangle, its size is empty, meaning both width and
		/// height are zero. In that case the image settings size is used instead.
		/// </summary>
		internal Size Size {
			get {
				System.Drawing.Size size = frame.OutsideRectangle.Size;
				if (size.IsEmpty) {
					size = new System.Drawing.Size(imageSettings.Width, imageSettings.Height);
				}
				return size;
			}
		}

		/// <summary>
		/// ForceProtect is only ever set here, never cleared.
		/// </summary>
		private void MarkStateDirty(bool check) {
			if (check && this.ShouldRenderStandalone(true))
				stateFlags |= ChartStateFlags.ForceProtect;
		}

		/// <summary>
		/// Ambient settings are applied on every call, so settings that already exist are still
		/// attached to this control.
		/// </summary>
		private void CreateImageSettings() {
			if (this.imageSettings == null) {
				this.imageSettings = new ImageSettings(this);
			}
			AmbientUtils.SetAmbient(this.imageSettings, this);
		}

		/// <summary>
		/// One routine both writes and reads, depending on storing. The ID is serialized through a
		/// local variable, so a loaded ID is never applied to the control. ProxyUri is present only
		/// from file version 6 onward.
		/// </summary>
		private void SerializeState(IPersistBase ajxbasse, bool storing) {
			string uniqueID = this.UniqueID;
			ajxbasse.Serialize("ID", ref uniqueID);

			ajxbasse.Serialize("PostBackURL", ref clientState);

			if (ajxbasse.FileVersion >= 6) {
				ajxbasse.Serialize("ProxyUri", ref proxyUri);
			}

			this.imageSettings = (ImageSettings)ajxbasse.Serialize("ImageSettings", this.imageSettings, "ImageSettings", ObjFlags.None);
			ajxbasse.Serialize("RenderFormat", ref this.renderFormat);

			ajxbasse.Serialize("Visible", ref isInitialized, true);

			// After a load, clientScript is rebuilt from the restored clientState, and
			// outputWriter2 is reset.
			if (!storing)
			{
				this.BuildPostBackScript();
				outputWriter2 = null;
			}
		}

		/// <summary>
		/// The finally block makes base.Dispose run even if releasing resources throws.
		/// ControlStyle is disposed only if it was created, so it is never created just to be
		/// disposed.
		/// </summary>
		public override void Dispose() {
			try {
				this.DisposeResources();
				if (this.ControlStyleCreated) {
					this.ControlStyle.Dispose();
				}
				this.DisposeStateAndOutput();
			} finally {
				base.Dispose();
			}
		}

		private IGraphicsEx CreateGraphicsEx() {
			GraphicsBuffer buffer = OutputSettings.CreateGraphicsBuffer();
			Graphics graphics = buffer.RequestBuffer(null, this.imageSettings.Width, this.imageSettings.Height);
			return new GraphicsEx(graphics);
		}

		internal void RenderImage(bool imageChanged) {
			IGraphicsEx graphics = this.CreateGraphicsEx();
			this.RenderTo(graphics, imageChanged);
			graphics.Dispose();
		}

		internal void RenderTo(IGraphicsEx gg, bool imageChanged) {
			this.RenderInto(gg, new Rectangle(0, 0, this.imageSettings.Width, this.imageSettings.Height), imageChanged);
		}

		internal void RenderInto(IGraphicsEx gg, Rectangle rcImage, bool imageChanged) {
			// Outside design mode, layout is recalculated before anything is drawn.
			if (!this.IsDesignMode)
				this.RecalcLayout(true, false, true);

			this.ReleaseSpecialObjects();

			// Layout is redone only when the image changed or a layout update is pending;
			// otherwise the previous layout is kept.
			if (imageChanged || (this.renderer.m_pendingUpdates & RepaintFlags.MarkerImage) != 0) {
				frame.OutsideRectangle = rcImage;

				ChartStyles desStyle = chartStyles;
				// The Designer style bit is cleared during layout and restored afterward, so
				// design-time styling does not shape the rendered image.
				this.SetStyles(this.chartStyles & ~ChartStyles.Designer);
				this.LayoutChart(gg);
				this.SetStyles(desStyle);

				frame.HasSize = true;
			}
		}

		private void LayoutChart(IGraphicsEx gg) {
			// A full layout is requested. An invalid license adds IgnoreBars, and an interactive
			// chart adds Interactive.
			LayoutFlag layoutFlags = LayoutFlag.FullLayout;
			if (this.licenseInfo.IsInvalid())
				layoutFlags |= LayoutFlag.IgnoreBars;
			if (this.Interactive)
				layoutFlags |= LayoutFlag.Interactive;
			this.renderer.Refresh();
			// The pending layout flag is cleared before layout, so the pending update is consumed by
			// this layout.
			this.renderer.m_pendingUpdates &= ~(RepaintFlags.MarkerImage);
			this.frame.RecalcLayout(gg, layoutFlags);
		}

		private void ArrangeChart(IGraphicsEx gg, bool printing) {
			// Because this goes through Size, it falls back to the image settings size before the
			// first layout.
			frame.OutsideRectangle = new Rectangle(Point.Empty, this.Size);
			this.LayoutChart(gg);
		}

		/// <summary>
		/// For example, an interactive chart with a valid license yields HTML | ControlGraphics.
		/// </summary>
		PaintBar GetPaintBarFlags() {
			PaintBar pb = PaintBar.HTML;
			if (Interactive)
				pb |= PaintBar.ControlGraphics;
			if (licenseInfo.IsInvalid())
				pb |= PaintBar.IgnoreBars;
			return pb;
		}

		internal bool IsInitializingFromDesignerOutput {
			get {
				// The result is false once the control has a Page and is initialized, or while the
				// Initializing flag is set. Otherwise it is true when there are no data values or
				// they hold no real data.
				if ((this.Page != null && this.initialized) || (stateFlags & ChartStateFlags.Initializing) != 0)
					return false;
				else
					return this.dataValues == null || !this.dataValues.HasRealData;
			}
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgs) {
			try {
				this.DispatchPostBack(eventArgs);
			} catch (Exception ex) {
				// The error is stored as output instead of being rethrown.
				callbackOutput = CommandSerializer.BuildErrorMessage(ex);
			}
		}

		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgs) {
			// The output is cleared so that GetCallbackResult can tell whether this callback
			// failed. The AJAXCallback flag stays set after dispatch.
			this.callbackOutput = null;
			try {
				this.stateFlags |= ChartStateFlags.AJAXCallback;
				this.DispatchPostBack(eventArgs);
			} catch (Exception e) {
				this.callbackOutput = CommandSerializer.BuildErrorMessage(e);
			}
		}

		string ICallbackEventHandler.GetCallbackResult() {

			// With no stored error, the output becomes the view state script and the
			// StateAndOutputHandler entry keyed by callbackResult is removed; an error result
			// skips that removal.
			if (this.callbackOutput == null) {
				this.callbackOutput = this.BuildViewStateScript();
				if (string.IsNullOrEmpty(this.callbackResult) == false) {
					StateAndOutputHandler.RemoveEntry(this.callbackResult);
				}
			}

			return this.callbackOutput;
		}

		/// <summary>
		/// The argument is one command letter, one separator character and then a payload. For
		/// example, "C:12,34" sends "12,34" to HandleHitTest. An unknown letter is ignored.
		/// </summary>
		private void DispatchPostBack(string postBackData) {
			if (string.IsNullOrEmpty(postBackData))
				return;

			char x = postBackData[0];
			postBackData = postBackData.Substring(2);
			switch (x) {
			case 'A':
				this.RouteEvent(postBackData); // for adornments
				break;
			case 'C':
				this.HandleHitTest(postBackData);
				break;
			case 'H':
				this.HighlightUIObject(postBackData);
				break;
			case 'P':
				this.HandlePersonalization(postBackData);
				break;
			case 'U':
				this.RaiseUserCallback(postBackData);
				break;
			}
		}

		private void RouteEvent(string arg) {
			// Selector commands change fonts, and every other command is raised as a command
			// event.
			if (CommandSerializer.IsSelectorCommand(arg))
				this.ApplyFontCommand(arg);
			else
				this.RaiseCommandEvent(arg);
		}
#pragma warning restore 1591
	}
}
