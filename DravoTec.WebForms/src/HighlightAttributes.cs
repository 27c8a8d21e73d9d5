using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Permissions;

using DravoTec.WebForms.Internal;

using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Specifies the options for Highlighting graphical elements
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class HighlightAttributes: IDisposable, IPersistable, IRequiresAmbient, IHighlightManager
	{

		/// <summary>
		/// Bits 0 to 2 hold the mode bits copied into the highlight mode through ModeMask; named
		/// flags start at bit 1, so Dimmed2 also lands inside the mode mask.
		/// </summary>
		[Flags]
		private enum HighlightFlags: int {
			Dimmed2 = 1 << 1,
			Url2 = 1 << 2,
			Pending = 1 << 8,
			Ignored = 1 << 9,
			Marked = 1 << 10,
			EnabledFlag = 1 << 11,
			Transition = 1 << 12,
			IgnorePointFlag = 1 << 13,
			/// <summary>
			/// Only these bits survive serialization; Url2, Ignored, Marked and Transition are
			/// runtime state and are dropped on save.
			/// </summary>
			Persisted = IgnorePointFlag | EnabledFlag | Pending | Dimmed2,
			Default = EnabledFlag | Pending | Dimmed2,
		}

		/// <summary>
		/// Mask of the low three bits of flags that are merged into mode; for example flags of 2
		/// (Dimmed2) contributes 2 to mode.
		/// </summary>
		private const int ModeMask = 7;

		private Internal.Highlight.HighlightModes mode;
		private HighlightSpeed speed;
		private HighlightFlags flags;
		private IHighlightSource ignoredSource;

		private Chart chart;
		private int lockCount;

		private IHighlightResolver resolver;

		private PointAttributes pointAttributes;
		private PointAttributes galleryAttributes;
		private Gallery gallery;
		private Internal.Highlight.HighlightModes galleryMode;

		private HighlightEventHandler highlighted;

		///<summary>
		///Constructor method.
		///</summary>
		public HighlightAttributes()
			: this(null)
		{}
			///<summary>
			///Constructor method.
			///</summary>
		internal HighlightAttributes(Chart ambient)
		{
			speed = HighlightSpeed.Normal;
			flags = HighlightFlags.Default;
			chart = ambient;
		}

			///<summary>
			///Clears the cached gallery highlight attributes.
			///</summary>
		private void CheckPointAttributes()
		{
			// Casting -1 to Gallery gives a value no real gallery should match, so the next
			// ApplyHighlight reloads the gallery attributes.
			galleryAttributes = null; gallery = (Gallery)(-1);
		}
		void IDisposable.Dispose()
		{
			if (pointAttributes != null) ((IDisposable)pointAttributes).Dispose();
			CheckPointAttributes();
		}

			///<summary>
			///Method for serializing the component's internal properties.
			///</summary>
		void IPersistable.Serialize(bool serializing, IPersistBase persistBase)
		{
			// The masked flags are written, and whatever is read back replaces all flags, so
			// non-persisted bits are cleared on load.
			flags = (HighlightFlags)persistBase.Serialize("Flags", flags & HighlightFlags.Persisted, HighlightFlags.Default);
			//animation
			speed = (HighlightSpeed)persistBase.Serialize("Speed", speed, HighlightSpeed.Normal);
			//point attr
			pointAttributes = (PointAttributes)persistBase.Serialize("PointAttributes", pointAttributes, null, default(ObjFlags));
		}

			///<summary>
			///Assigns an object the ambient color properties.
			///</summary>
			///<param name="ambient">The object which implements the IAmbient interface</param>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			chart = ambient as Chart;
		}

		void IHighlightManager.HighlightItem(object item, HighlightEventArgs ev)
		{
			HighlightItem(item, ev, true);
		}

		void IHighlightManager.OnMouseMove(int x, int y, IHighlightSource source)
		{}

		void IHighlightManager.OnMouseHover(object hit, IHighlightSource source)
		{}

		void IHighlightManager.OnMouseLeave(IHighlightSource source)
		{}

		void IHighlightManager.OnMouseEnter(IHighlightSource source)
		{}

		IHighlightResolver IHighlightManager.Resolver {
			get {
				return resolver;
			}
		}

		HighlightState IHighlightManager.GetState(HighlightType type, object obj)
		{
			if (resolver == null) return HighlightState.Normal;
			return resolver.GetState(type, obj);
		}

		Highlightable IHighlightManager.CanHighlight(HighlightType type, object obj)
		{
			return resolver == null? Highlightable.No: resolver.CanHighlight(type, obj);
		}

		Internal.Highlight.HighlightModes IHighlightManager.Mode {
			get {
				return mode;
			}
		}

		void IHighlightManager.ApplyHighlight(AttributesBase attr)
		{
			// Gallery attributes are cached per mode and gallery pair; changing either forces a
			// reload before applying.
			if (galleryMode != mode || gallery != attr.gallery)
			{
				galleryMode = mode; gallery = attr.gallery;
				CheckPointAttributes();
				galleryAttributes = (PointAttributes)attr.galleryType.GetAttr(attr.galleryIndex, GalleryAttribute.Highlight, this, null);
			}
			// Gallery attributes are applied first so the user's PointAttributes, applied after,
			// take precedence.
			if (galleryAttributes != null) galleryAttributes.Apply(attr);
			if (pointAttributes != null) pointAttributes.Apply(attr);
		}

		/// <summary>
		/// Marks the specified source as ignored and resets its mouse state
		/// </summary>
		/// <param name="source"></param>
		void IHighlightManager.Ignore(IHighlightSource source)
		{
			flags |= HighlightFlags.Ignored;
			ignoredSource = source;
			if (source != null) source.ResetMouse();
		}

		IUIObject IHighlightManager.GetUIObject(HighlightEventArgs ev)
		{
			return null;
		}

		/// <summary>
		/// Lock is a counter: the first positive increment clears Pending so highlights stay fixed,
		/// and returning to zero restores Pending only when highlighting is enabled.
		/// </summary>
		int IHighlightManager.Lock(int incr)
		{
			if (lockCount == 0 && incr > 0) flags &= ~HighlightFlags.Pending;
			lockCount += incr;
			// Only a decrement that lands exactly on zero restores Pending; an increment of zero
			// or a count left above zero keeps it cleared.
			if (lockCount == 0 && incr < 0)
			{
				if ((flags & HighlightFlags.EnabledFlag) != 0)
				{
					flags |= HighlightFlags.Pending;
				}
				else
				{
					flags &= ~HighlightFlags.Pending;
				}
			}
			return lockCount;
		}
		void IHighlightManager.GenerateEvent(HighlightEvent evt, IUIObject uiItem)
		{
		}

		event HighlightEventHandler IHighlightManager.Highlighted
		{
			add { highlighted += value; }
			remove { highlighted -= value; }
		}

		void IHighlightManager.ShowHighlightedObject(IHitTestElement obj, MouseButtons buttons)
		{
			IHighlightObject hlObj = obj as IHighlightObject;
			if (hlObj != null)
			{
				HighlightEventArgs hlArg = new HighlightEventArgs();
				hlArg.Resolver = resolver;
				hlArg.MouseButton = buttons;
				// The object decides whether it is highlighted and may set the resolver in hlArg;
				// with no resolver nothing is shown.
				if (hlObj.IsHighlight(chart, obj.ContextData, hlArg))
				{
					if (hlArg.Resolver != null)
					{
						HighlightItem(null, hlArg, true);
					}
				}
			}
		}

		void IHighlightManager.ClearHighlight(object sender)
		{
			ClearHighlight(sender, false);
		}

			///<summary>
			///Event handler.
			///</summary>
		internal event HighlightEventHandler Highlighted {
			// Synchronized accessors lock this instance while changing the shared delegate; the
			// interface accessors do not.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { highlighted += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { highlighted -= value; }
		}

		internal bool IsHighlighting
		{
			get {
				return ((mode & Internal.Highlight.HighlightModes.On) != 0);
			}
		}

		/// <summary>
		/// Raises Highlighted with the given arguments and returns the resolver unchanged, so
		/// callers can write it back in one statement.
		/// </summary>
		private IHighlightResolver HighlightItem(object sender, HighlightEventArgs e, IHighlightResolver r)
		{
			if (highlighted != null)
			{
				highlighted(sender, e);
			}
			return r;
		}

		private void HighlightItem(object sender, HighlightEventArgs ev, bool highlight)
		{
			if (highlighted != null && IsHighlighting)
			{
				// The resolver already showing is not highlighted again, which avoids redundant
				// events when the same element is re-highlighted.
				if (highlight && resolver.Equals(ev.Resolver))
				{
					return;
				}
				// Before switching resolvers, listeners receive a Transition event carrying the
				// previous resolver so they can remove its highlight.
				mode = (Internal.Highlight.HighlightModes)((int)flags & ModeMask);

				HighlightEventArgs defHl = new HighlightEventArgs(Internal.Highlight.HighlightModes.Transition);
				defHl.Resolver = resolver;
				resolver = ev.Resolver;
				resolver = HighlightItem(sender, defHl, resolver);
			}

			bool transition = ((flags & HighlightFlags.Transition) != 0);
			// Probes with an empty SeriesPointInfo to ask whether the new resolver highlights
			// series at all; ev.Resolver must be non-null here.
			bool canHighlight = (ev.Resolver.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No);
			// When series highlightability changes, cached gallery attributes no longer match and
			// are dropped.
			if (canHighlight != transition)
			{
				CheckPointAttributes();
			}
			if (canHighlight)
			{
				flags |= HighlightFlags.Transition;
			}else
			{
				flags &= ~HighlightFlags.Transition;
			}

			mode = ev.Mode | Internal.Highlight.HighlightModes.On;
			resolver = ev.Resolver;
			// The On bit and the event's mode are combined with the low flag bits, and the result
			// is sent back to listeners in ev.Mode.
			mode = (Internal.Highlight.HighlightModes)((int)mode | (int)flags & ModeMask);
			ev.Mode = mode;

			resolver = HighlightItem(sender, ev, resolver);
		}

		/// <summary>
		/// Passes the key to the current resolver and refreshes the highlight if the key was processed
		/// </summary>
		internal void HandleKey(bool down, KeyEventArgs key, IHighlightSource source)
		{
			if (resolver != null && resolver.OnKey(down, key))
			{
				HighlightEventArgs hl = new HighlightEventArgs(Internal.Highlight.HighlightModes.Immediate);
				hl.Resolver = resolver;
				HighlightItem(source, hl, false);
			}
		}

		internal void RefreshHighlight()
		{
			// Clears the old low bits before merging the current flag bits, so a flag turned off
			// also disappears from mode.
			mode = mode & (Internal.Highlight.HighlightModes)~ModeMask;
			mode = (Internal.Highlight.HighlightModes)((int)mode | (int)flags & ModeMask);
			HighlightItem(null, new HighlightEventArgs(mode | Internal.Highlight.HighlightModes.GlobalChange), resolver);
		}

			///<summary>
			///Gets or sets the URL highlighting flag and refreshes the highlight.
			///</summary>
		internal bool Url {
			get {
				return ((flags & HighlightFlags.Url2) != 0);
			}
			set {
				if (value)
				{
					flags |= HighlightFlags.Url2;
				}else
				{
					flags &= ~HighlightFlags.Url2;
				}
				RefreshHighlight();
			}
		}

		private void ClearHighlight(object sender, bool force)
		{
			// A forced clear first drops every lock, so a permanent highlight set by HighlightItem
			// can be removed.
			if (force && lockCount != 0)
			{
				((IHighlightManager)this).Lock(-lockCount);
			}
			if (!IsHighlighting) {
				return;
			}
			// While locked Pending is cleared, so an unforced clear leaves the locked highlight in
			// place.
			if ((flags & HighlightFlags.Pending) == 0)
			{
				return;
			}
			mode = (Internal.Highlight.HighlightModes)((int)flags & ModeMask);
			if (highlighted != null)
			{
				// Listeners get a None event with a null resolver as the signal to remove all
				// highlighting.
				HighlightItem(sender, new HighlightEventArgs(Internal.Highlight.HighlightModes.None), null);
			}
			resolver = null;
		}


		/// <summary>
		/// Converts to string simple .NET  representation
		/// </summary>
		/// <returns>Class name</returns>
		public override string ToString()
		{
			return "Highlight Attributes";
		}

		///<summary>
		///Gets or sets whether highlighting is enabled.
		///</summary>
		[EldevexDescription("HighlightAttributes.Enabled")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Enabled {
			get {
				return ((flags & HighlightFlags.EnabledFlag) != 0);
			}
			set {
				if (value)
				{
					flags |= HighlightFlags.EnabledFlag;
					// Pending follows Enabled only when unlocked; while locked, Lock restores it
					// when the count returns to zero.
					if (lockCount == 0) flags |= HighlightFlags.Pending;
				}else
				{
					flags &= ~HighlightFlags.EnabledFlag;
					if (lockCount == 0) flags &= ~HighlightFlags.Pending;
				}
			}
		}

			///<summary>
			///Represents the attribute that controls whether to dim unhighlighted points.
			///</summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("HighlightAttributes.Dimmed")]
		[DefaultValue(true)]
		public bool Dimmed {
			get {
				return ((flags & HighlightFlags.Dimmed2) != 0);
			}
			set {
				if (value)
				{
					flags |= HighlightFlags.Dimmed2;
				}else
				{
					flags &= ~HighlightFlags.Dimmed2;
				}
			}
		}
		/// <summary>
		/// Gets or sets whether point attributes are ignored when highlighting.
		/// </summary>
		[DefaultValue(false)]
		[EldevexDescription("HighlightAttributes.IgnorePointAttributes")]
		[NotifyParentProperty(true)]
		public bool IgnorePointAttributes
		{
			get {
				return ((flags & HighlightFlags.IgnorePointFlag) != 0);
			}
			set {
				if (value)
				{
					flags |= HighlightFlags.IgnorePointFlag;
				}else
				{
					flags &= ~HighlightFlags.IgnorePointFlag;
				}
			}
		}
		///<summary>
		///Determines the speed with which to draw the highlighting effects.
		///</summary>
		[EldevexDescription("HighlightAttributes.Speed")]
		[DefaultValue(HighlightSpeed.Normal)]
		[NotifyParentProperty(true)]
		public HighlightSpeed Speed {
			get {
				return speed;
			}
			set {
				speed = value;
			}
		}
			///<summary>
			///Allows to specify specific point attributes for highlighted points
			///</summary>
		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public PointAttributes PointAttributes
		{
			get {
				// Created lazily so charts that never customise highlighted points do not hold an
				// instance.
				if (pointAttributes == null) pointAttributes = new PointAttributes();
				return pointAttributes;
			}
		}


		/// <summary>
		/// Highlight the desired element of the chart
		/// </summary>
		/// <param name="item">the element to highlight; 
		/// the following objects are supported: 
		/// <br/><list type='bullet'>
		/// <item>
		/// <description>items from the hit test;</description>
		/// </item><item>
		/// <description><c>PointAttributes</c>. This will determine both series and point to highlight.</description>
		/// </item><item>
		/// <description><c>null</c> - clear the current highlight state</description>
		/// </item></list>
		/// </param>
		public void HighlightItem(object item)
		{
			// Any earlier highlight and its locks are removed first, so passing null simply
			// clears.
			ClearHighlight(null);
			IHitTestElement hitElement = item as IHitTestElement;
			if (hitElement != null)
			{
				// A PointAttributes that is also a hit-test element is replaced by a hit element
				// for its series and point.
				PointAttributes point = item as PointAttributes;
				if (point != null)
				{
					hitElement = new PointHitElement(chart, point.Series, point.Point, true, false);
				}
				((IHighlightManager)this).ShowHighlightedObject(hitElement, MouseButtons.Left);
				((IHighlightManager)this).Lock(1); //make all highlightings permanent
			}
		}
		/// <summary>
		/// 	Clear the current highlighting
		///  </summary>
		/// <param name="sender">pass null value</param>
		public void ClearHighlight(object sender)
		{
			ClearHighlight(sender, true);
		}
	}
}
