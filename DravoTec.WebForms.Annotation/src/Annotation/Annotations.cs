/*
 * Implements a non-visual web control that plugs annotation support into a Chart as an extension.
 * It owns an AnnotationList and a toolbar controller. The list holds the annotations, the
 * selection, the default colors and the UI-enabled flag. Several property setters change list
 * state and then call RefreshLayout on the toolbar. The Chart setter only registers or unregisters
 * this control in the chart's Extensions collection; the container field itself is assigned in
 * IExtensionX.Attach. During painting, the before and after passes both call ApplyAnchoring and
 * return false. State is persisted through IPersistable.Serialize, because view state is switched
 * off.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using DravoTec.WebForms.Annotation;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
	[
	PersistChildren(false),
	ToolboxItem(false),
	DefaultProperty("Chart"),
	Designer(typeof(DravoTec.WebForms.Internal.LinkedExtensionDesigner)),
	ParseChildren(true),
	NonVisualControl()
	]
	public class Annotations : System.Web.UI.Control, IPaintX, IExtensionX, IPersistable, ILinkedExtension
	{
		// IPersistable
		void IPersistable.Serialize(bool loading, IPersistBase stream)
		{
			// Stays 0 unless the stream is not a page-view save, in which case "_Build" is read or
			// written. For page-view saves, FileVersion is therefore 0 for the rest of this call.
			int saveBuild = 0;

			// The caller's FileVersion is kept so it can be restored at the end, leaving the
			// stream as this call found it.
			int saveVer = stream.FileVersion;

			if ((stream.Flags & PersFlags.SaveToPageView) == 0)
				stream.Serialize("_Build", ref saveBuild, 0);

			stream.FileVersion = saveBuild;

			FileContents contents = (FileContents)stream.FileContents;

			// The list is serialized only when the stream's FileContents include Deserialized. The
			// returned object replaces the field, so any reference to the old list held elsewhere
			// goes stale.
			if ((contents & FileContents.Deserialized) != 0)
			{
				this.annotationList = (AnnotationList)stream.Serialize("List", annotationList, null, ObjFlags.IfDifferent | ObjFlags.ExtractHint | ObjFlags.ForceBuild);
			}

			stream.Serialize("DefaultFillColor", ref annotationList.FillColor);
			stream.Serialize("DefaultBorderColor", ref annotationList.BorderColor);
			// "Enabled" persists NeedsRefresh, the same flag that EnableUI exposes, with a default
			// of false.
			stream.Serialize("Enabled", ref annotationList.NeedsRefresh, false);

			this.toolBarSupport.SerializeState(loading, stream);

			stream.FileVersion = saveVer;

			// Fix up child info
			if (!loading)
				annotationList.Annotations = this;
		}

		// build flags
		private const int					Build_UI = 0;

		// Internals
		internal System.Drawing.Graphics MeasureGraphics
		{
			get
			{
				// A 1x1 bitmap is created lazily just to obtain a Graphics for measuring. Dispose
				// releases both objects and sets them to null, so a later access creates them
				// again.
				if (measureGraphics == null)
				{
					measureImage = new Bitmap(1, 1);
					measureGraphics = Graphics.FromImage(measureImage);
				}

				return measureGraphics;
			}
		}

		/// <summary>
		/// Created in the constructor and possibly replaced by Serialize. Most public properties
		/// read or write through it.
		/// </summary>
		private AnnotationList annotationList;
		private AnnotationToolbarController toolBarSupport;
		private System.Resources.ResourceSet resources;		// String resources
		/// <summary>
		/// Assigned only in IExtensionX.Attach and cleared in Dispose. The `as Chart` cast there
		/// leaves it null for a container that is not a Chart.
		/// </summary>
		private Chart container;
		private Bitmap measureImage;
		private Graphics measureGraphics;
		/// <summary>
		/// Chart ID given through ChartId. OnInit uses it to find and link the chart.
		/// </summary>
		private String id;
		/// <summary>
		/// Backing delegates for the events below. The On* methods raise them.
		/// </summary>
		private MouseEventHandler onMouseDown;
		private MouseEventHandler onMouseUp;
		private MouseEventHandler onMouseMove;
		private AnnotationEventHandler onObjectCreated;
		private EventHandler onSelectionChanged;
		private EventHandler onSelectionDeleted;
		private AnnotationEventHandler onClick;
		private AnnotationCommandEventHandler onInternalCommand;
		private AnnotationCommandEventHandler onUserCommand;

		// constructor
		public Annotations()
			: base()
		{
			// Both helpers receive this control as their owner, so they must be created before any
			// property that touches them is used.
			annotationList = new AnnotationList(this);
			toolBarSupport = new AnnotationToolbarController(this);
		}


		public override void Dispose()
		{
			// Disposes every annotation before clearing the list and the selection. The toolbar is
			// shut down and the field set to null, then the measuring bitmap and graphics are
			// released.
			foreach (AnnotationObject annotation in annotationList)
				annotation.Dispose();

			annotationList.Clear();
			annotationList.Selection.Clear();

			if (resources != null)
			{
				resources.Dispose();
			}

			if (toolBarSupport != null)
			{
				toolBarSupport.Shutdown();
				toolBarSupport = null;
			}

			if (measureGraphics != null)
			{
				measureGraphics.Dispose();
				measureGraphics = null;
			}

			if (measureImage != null)
			{
				measureImage.Dispose();
				measureImage = null;
			}

			container = null;
		}

		/// <summary>
		/// Formats the index of the current object as an invariant string.
		/// </summary>
		internal string FormatCurrentIndex()
		{
			CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
			// For example, a current index of 1234 gives "1234" whatever the current culture.
			return string.Format(invariantCulture, "{0}", annotationList.CurrentObjectIndex);
		}

		//
		// IX member functions
		//

		// IExtensionX
		bool IExtensionX.Attach(IContainerX container)
		{
			// A null container means detach, so the toolbar is unhooked; otherwise it is hooked to
			// the new container.
			if (container == null)
				toolBarSupport.DetachFromContainer();
			else
				toolBarSupport.AttachToContainer(container);

			this.container = container as Chart;

			// Every annotation is re-owned by this control on both attach and detach.
			foreach (AnnotationObject annotation in annotationList)
				annotation.SetOwner(this);

			// Returns true only in the detach case.
			return container == null;
		}

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get
			{
				ExtensionInfo info = new ExtensionInfo();
				info.Name = "Annotation";
				info.Version = 0;
				return info;
			}
		}

		bool IExtensionX.InitializeCommands(CommandCollection coll)
		{
			// Commands are only added when the UI is enabled and a chart is attached.
			if (this.container != null && annotationList.NeedsRefresh)
			{
				toolBarSupport.AddToolbarCommand(coll);
			}

			// Always false, whether or not a command was added.
			return false;
		}

		IUIObject IExtensionX.GetUIObjectFromString(string[] context)
		{
			// The context must hold exactly one entry, a decimal index into List. For example,
			// {"3"} returns List[3]. int.Parse throws on text that is not a number.
			if (context.Length != 1)
				return null;

			int infoID = int.Parse(context[0]);
			return this.List[infoID];
		}

		// Internals
		internal static string GetQualifiedResourceName(string strID)
		{
			// For example, "Strings" becomes "DravoTec.WebForms.Annotation.Strings".
			return typeof(Annotations).Namespace + "." + strID;
		}

		internal static System.Resources.ResourceManager CreateResourceManager(string strID, Type type)
		{
			return new System.Resources.ResourceManager(GetQualifiedResourceName(strID), typeof(Annotations).Assembly, type);
		}

		internal System.Resources.ResourceSet LoadResourceSet(string strID, Type type)
		{
			System.Resources.ResourceManager manager = CreateResourceManager(strID, type);
			// With createIfNotExists and tryParents both true, lookup falls back through parent
			// cultures to the neutral resources.
			return manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
		}

		internal void EnsureStrings()
		{
			// Loaded once and then reused until Dispose.
			if (resources == null)
				resources = LoadResourceSet("Strings", null);
		}

		internal string GetLocalizedString(string id)
		{
			if (resources == null)
				EnsureStrings();

			// ResourceSet.GetString returns null for an unknown id.
			return resources.GetString(id);
		}

		internal IContainerX Container
		{
			get
			{
				return container;
			}
		}

		internal bool HasEvent
		{
			get
			{
				// Only Click handlers count here; the other events are ignored.
				return onClick != null;
			}
		}

		// public properties
		[
		DefaultValue(null),
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false),
		]
		public string ChartId
		{
			get
			{
				// Once attached, the chart's own ID wins. The setter only stores the text and does
				// not re-link an attached chart.
				return container != null ? container.ID : this.id;
			}

			set
			{
				this.id = value;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if (!string.IsNullOrEmpty(this.id))
			{
				// Searches through Parent's naming container. If the id is missing or names
				// something that is not a Chart, no link is made.
				Chart chart = this.Parent.FindControl(this.id) as Chart;

				if (chart != null)
					Chart = chart;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		]
		public Chart Chart
		{
			get
			{
				return container;
			}

			set
			{
				// Assigning the same chart again does nothing. Otherwise the control leaves the
				// old chart's Extensions and joins the new one. The container field is not changed
				// here.
				if (this.container == value)
					return;

				if (this.container != null)
				{
					this.container.Extensions.Remove(this);
				}

				if (value != null)
				{
					value.Extensions.Add(this);
				}
			}
		}

		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public Type NewObjectType
		{
			get
			{
				return annotationList.AnnotationType;
			}

			set
			{
				// The toolbar is refreshed after the change so its layout matches the new type.
				annotationList.AnnotationType = value;
				toolBarSupport.RefreshLayout();
			}
		}

		// List
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public AnnotationList List
		{
			get
			{
				return annotationList;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public AnnotationListBase SelectionList
		{
			get
			{
				return annotationList.Selection;
			}
		}

		// EnableUI
		[DefaultValue(false)]
		public bool EnableUI
		{
			get
			{
				// Backed by the list's NeedsRefresh. InitializeCommands also checks this flag, and
				// Serialize persists it as "Enabled".
				return annotationList.NeedsRefresh;
			}

			set
			{
				annotationList.NeedsRefresh = value;
				toolBarSupport.RefreshLayout();
			}
		}

		// ToolBar
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar ToolBar
		{
			get
			{
				return toolBarSupport.ToolBar;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public CommandCollection Commands
		{
			get
			{
				return toolBarSupport.Commands;
			}
		}

		// Colors
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Color DefaultFillColor
		{
			get
			{
				return annotationList.FillColor;
			}

			set
			{
				annotationList.FillColor = value;
				toolBarSupport.RefreshLayout();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color DefaultBorderColor
		{
			get
			{
				return annotationList.BorderColor;
			}

			set
			{
				annotationList.BorderColor = value;
				toolBarSupport.RefreshLayout();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool IsDirty
		{
			get
			{
				return annotationList.isDirty;
			}

			set
			{
				annotationList.isDirty = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationObject HitTest(int x, int y)
		{
			// The hit flag filled in by HitTest2 is discarded; only the object found at (x, y), if
			// any, is returned.
			HitFlag hitFlag = HitFlag.NoHit;
			return this.List.HitTest2(new Point(x, y), ref hitFlag);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override bool EnableViewState
		{
			get
			{
				// Always false, and the setter ignores assignments, so no state travels through
				// ASP.NET view state.
				return false;
			}

			set
			{
			}
		}

		// PaintX
		bool IPaintX.PaintBackground(IGraphicsEx g, Rectangle rcBounds, bool printing, int chartIndex, int pointIndex)
		{
			// Returns false so the chart paints its background as usual.
			return false;
		}

		bool IPaintX.PaintBefore(IGraphicsEx g, Rectangle rcBounds, bool printing, int chartIndex, int pointIndex)
		{
			// The true argument marks the pass before chart drawing; PaintAfter passes false for
			// the pass after it.
			annotationList.ApplyAnchoring(g, rcBounds, printing, true, chartIndex, pointIndex);
			// always draw the chart...
			return false;
		}

		bool IPaintX.PaintAfter(IGraphicsEx g, Rectangle rcBounds, bool printing, int chartIndex, int pointIndex)
		{
			annotationList.ApplyAnchoring(g, rcBounds, printing, false, chartIndex, pointIndex);
			return false;
		}

		/// <summary>
		/// No recalculation work; returns false.
		/// </summary>
		bool IPaintX.PaintRecalc(IGraphicsEx graphics, Rectangle rcBounds, bool printing)
		{
			return false;
		}

		// Events
		// OnMouseDown
		private event MouseEventHandler MouseDown
		{
			// Synchronized locks on this instance, so adds and removes of every event below are
			// serialized against each other. This and the other private events can only be
			// subscribed from inside this class.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onMouseDown += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onMouseDown -= value;
			}
		}

		// OnMouseUp
		private event MouseEventHandler MouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onMouseUp += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onMouseUp -= value;
			}
		}

		// OnMouseMove
		private event MouseEventHandler MouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onMouseMove += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onMouseMove -= value;
			}
		}

		// OnObjectCreated
		private event AnnotationEventHandler ObjectCreated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onObjectCreated += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onObjectCreated -= value;
			}
		}

		// SelectionChanged
		private event EventHandler SelectionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onSelectionChanged += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onSelectionChanged -= value;
			}
		}

		// SelectionDelete
		private event EventHandler SelectionDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onSelectionDeleted += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onSelectionDeleted -= value;
			}
		}

		// Click
		public event AnnotationEventHandler Click
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onClick += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onClick -= value;
			}
		}

		// InternalCommand
		public event AnnotationCommandEventHandler InternalCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onInternalCommand += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onInternalCommand -= value;
			}
		}

		// UserCommand
		public event AnnotationCommandEventHandler UserCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onUserCommand += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onUserCommand -= value;
			}
		}

		// event invokers
		protected internal virtual void OnMouseDown(MouseEventArgs e)
		{
			// Each invoker raises its event with this control as sender and does nothing when no
			// handler is attached.
			if (onMouseDown != null)
				onMouseDown(this, e);
		}

		protected internal virtual void OnMouseUp(MouseEventArgs e)
		{
			if (onMouseUp != null)
				onMouseUp(this, e);
		}

		protected internal virtual void OnMouseMove(MouseEventArgs e)
		{
			if (onMouseMove != null)
				onMouseMove(this, e);
		}

		protected internal virtual void OnObjectCreated(AnnotationEventArgs e)
		{
			if (onObjectCreated != null)
				onObjectCreated(this, e);
		}

		protected internal virtual void OnSelectionChanged(EventArgs e)
		{
			if (onSelectionChanged != null)
				onSelectionChanged(this, e);
		}

		protected internal virtual void OnSelectionDeleted(EventArgs e)
		{
			if (onSelectionDeleted != null)
				onSelectionDeleted(this, e);
		}

		protected internal virtual void OnInternalCommand(AnnotationCommandEventArgs e)
		{
			if (onInternalCommand != null)
				onInternalCommand(this, e);
		}

		protected internal virtual void OnUserCommand(AnnotationCommandEventArgs e)
		{
			if (onUserCommand != null)
				onUserCommand(this, e);
		}

		protected internal virtual void OnClick(AnnotationEventArgs e)
		{
			if (onClick != null)
				onClick(this, e);
		}
	}

	//
	// AnnotationEventArgs
	//
	public class AnnotationEventArgs : EventArgs 
	{
		/// <summary>
		/// Internal constructor, so only code in this assembly can create these arguments.
		/// </summary>
		internal AnnotationEventArgs(AnnotationObject annotation) 
		{
			this.annotation = annotation;
		}
 
		// Public properties
		public AnnotationObject Object 
		{
			get
			{
				return annotation;
			}
		}

		private AnnotationObject annotation;
	}
 
	//
	// AnnotationCommandEventArgs
	//
	public sealed class AnnotationCommandEventArgs : EventArgs 
	{
		internal AnnotationCommandEventArgs(Int32 ID) 
		{
			// Handled starts as false. A handler sets it to true to report the command as dealt
			// with.
			this.commandID = ID;
			this.isHandled = false;
		}

		public Boolean Handled
		{
			get
			{
				return this.isHandled;
			}

			set
			{
				this.isHandled = value;
			}
		}

		public Int32 ID
		{
			get
			{
				return this.commandID;
			}
		}

		/// <summary>
		/// Internal, so code in this assembly can read or reset the flag without going through
		/// Handled.
		/// </summary>
		internal Boolean isHandled;
		private Int32 commandID;
	}
}
