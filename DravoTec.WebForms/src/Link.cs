/*
 * Holds a hyperlink's settings for one UI object: a URL, a frame target, a cross-post URL,
 * client-side script handlers, and reload and postback switches, with the switches packed into one
 * flags field. Init or CloneWith attaches the owner object and the host. The host resolves URLs,
 * expands macros, builds postback and cross-post URLs and is told when URLs are present. FinalUrl
 * prefers an explicit Url, resolved by the host and macro-expanded. Otherwise, when postback is on
 * and both owner and host are set, it asks the host for a postback URL keyed on the owner. Every
 * setter for the URL or a script calls Changed, which keeps the MacroExpansion bit in step with
 * the strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace DravoTec.WebForms
{
	/// <summary>
	/// <para>A link object associated with a distinct object</para>
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Link : Internal.ILink, Internal.IPersistable
	{
		#region Enums

		/// <summary>
		/// Bit flags stored in the single flags field. MacroExpansion is derived state that Changed
		/// recomputes from the strings and is never set directly.
		/// </summary>
		enum LinkFlags
		{
			PostBackEnabled = 0x00000001,
			MacroExpansion  = 0x00000002,
			ReloadEnabled   = 0x00000004,
			/// <summary>
			/// Records the value that ShouldSerializePostBack compares PostBack against.
			/// </summary>
			PostBackValue   = 0x00000008,
			ForceCallback   = 0x00000010
		}

		#endregion


		#region Constructors

		public Link()
		{
		}

		/// <summary>
		/// This forceCallback turns on PostBackEnabled and PostBackValue. It differs from Init's
		/// parameter of the same name, which sets ForceCallback, and Init is called here with
		/// false.
		/// </summary>
		internal Link(Internal.IUIObject owner, Internal.ILinkHost host, bool forceCallback)
		{
			Init(owner, host);
			if (forceCallback)
				flags |= LinkFlags.PostBackEnabled | LinkFlags.PostBackValue;
		}
		
		#endregion


		#region Methods

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Init(Internal.IUIObject owner, Internal.ILinkHost host)
		{
			Init(owner, host, false);
		}
		
		/// <summary>
		/// Setting ForceCallback makes FinalUrl pass true to host.GetPostBackUrl. Passing false
		/// leaves any bit already set in place.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Init(Internal.IUIObject owner, Internal.ILinkHost host, bool forceCallback)
		{
			this.owner = owner;
			this.host = host;
			if(forceCallback)
                flags |= LinkFlags.ForceCallback;
			// A Url or PostBackUrl assigned before a host existed could not set HasUrls, so the
			// check is repeated once the host is known.
			CheckUsesUrl();
		}

		#endregion
		
		#region IPersistable MbMembers

		/// <summary>
		/// Each ref call both reads and writes its field, depending on the direction of the persist
		/// object.
		/// </summary>
		void Internal.IPersistable.Serialize(bool bLoading, Internal.IPersistBase pb)
		{
			pb.Serialize("Url", ref url);
			pb.Serialize("Target", ref target);
			pb.Serialize("PostBackUrl", ref crossPostUrl);
			pb.Serialize("OnMouseOver", ref onMouseOver);
			pb.Serialize("OnMouseOut", ref onMouseOut);
			pb.Serialize("OnClick", ref onClick);
			pb.Serialize("OnMouseDown", ref onMouseDown);
			pb.Serialize("OnMouseUp", ref onMouseUp);
            pb.Serialize("OnContextMenu", ref onContextMenu);

			// When bit 2 of pb.Flags is set, only Reload and PostBack are stored, each as its own
			// named entry. The current PostBackValue bit goes along with the PostBack entry.
			if (((int)pb.Flags & 2) != 0)
			{
				uint value = (uint)flags;
				value = DrawingHelper.SerializeFlags(pb, "Reload", value, (uint)LinkFlags.ReloadEnabled, false, true);
				value = DrawingHelper.SerializeFlags(pb, "PostBack", value, (uint)LinkFlags.PostBackEnabled, (flags & LinkFlags.PostBackValue) != 0, true);
				flags = (LinkFlags)value;
				// The URL and script strings may have just been loaded, so MacroExpansion is
				// recomputed rather than persisted.
				Changed();
				return;
			}

			// Otherwise the whole flags value, including MacroExpansion, is stored as one unnamed
			// entry with 0 as the default.
			flags = (LinkFlags)pb.Serialize((string)null, flags, default(LinkFlags));
		}

		#endregion

		#region IPersistable.ToString

		/// <summary>
		/// ExpandableObjectConverter shows this text for the collapsed property in a property grid.
		/// </summary>
		public override string ToString()
		{
			return "Hyperlink";
		}

		#endregion

		#region FinalUrl

		/// <summary>
		/// Returns null when there is no Url and postback cannot run.
		/// </summary>
		string Internal.ILink.FinalUrl
		{
			get
			{
				if (!string.IsNullOrEmpty(url))
				{
					string resolvedUrl = url;
					if (host != null)
						resolvedUrl = host.ResolveUrl(url);

					return ExpandUrl(resolvedUrl);
				}

				if (!CanPostBack)
					return null;

				// For example, a key of "E,3,Home" gives the postback target "C:E,3,Home".
				string key = GetKey();
				string postBackTarget = string.Format(
					CultureInfo.InvariantCulture, "{0}:{1}", 
					UrlCodes.CallbackCode, key);

				// host is non-null here because CanPostBack checked it. The cross-post URL is used
				// only when it is non-empty.
				if (string.IsNullOrEmpty(crossPostUrl))
					return host.GetPostBackUrl(postBackTarget, (this.flags & LinkFlags.ForceCallback) != 0);

				return host.GetCrossPostUrl(crossPostUrl, postBackTarget);
			}
		}

		internal string GetKey()
		{
			return BuildKey(owner, host);
		}

		/// <summary>
		/// Returns "" without an owner. Without host or extension data, it returns the owner's
		/// string unchanged.
		/// </summary>
		internal static string BuildKey(
			Internal.IUIObject owner, 
			Internal.ILinkHost host)
		{
			string value = "";
			object data = null;
			if (owner != null)
			{
				value = owner.GetString((Internal.UIString) 1);
				data = owner.GetValue(Internal.UIValue.ExtensionData);
			}
        
			// Extension data prefixes the host's index for that data. For example, index 3 and
			// string "Home" give "E,3,Home".
			if (host != null && data != null)
			{
				value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 
					(char) 'E',
					host.GetExtensionIndex(data),
					value);
			}
        
			return value;
		}

		#endregion

		#region IsEmpty

		/// <summary>
		/// Uses url == null, so an empty non-null Url counts as content here. Target and
		/// PostBackUrl are not checked.
		/// </summary>
		bool Internal.ILink.IsEmpty
		{
			get
			{
				return url == null &&
					!CanPostBack &&
					string.IsNullOrEmpty(onMouseOver) &&
					string.IsNullOrEmpty(onMouseOut) &&
					string.IsNullOrEmpty(onClick) &&
					string.IsNullOrEmpty(onMouseDown) &&
					string.IsNullOrEmpty(onMouseUp) &&
					string.IsNullOrEmpty(onContextMenu);
			}
		}

		#endregion

		#region PostBack

		/// <summary>
		/// A non-empty Url takes precedence, so this reports false even when the PostBack switch is
		/// on.
		/// </summary>
		bool Internal.ILink.PostBack
		{
			get
			{
				return string.IsNullOrEmpty(url) && PostBack;
			}
		}

		bool CanPostBack
		{
			get
			{
				return owner != null && host != null && PostBack;
			}
		}

		#endregion

		/// <summary>
		/// A '%' counts only if another character follows it and that character is not a digit.
		/// </summary>
		static bool ContainsMacro(string text)
		{
			if (text == null)
			{
				return false;
			}

			int position = 0;
			while (true)
			{
				position = text.IndexOf('%', position);
				if (position < 0)
				{
					return false;
				}

				// For example, in "50%" the '%' is last and in "%20" a digit follows, so both give
				// false. "%X" gives true.
				if (position + 1 < text.Length && !char.IsDigit(text[position + 1]))
				{
					return true;
				}

				position++;
			}
		}

		void Changed()
		{
			if (ContainsMacro(url) ||
				ContainsMacro(onMouseOver) ||
				ContainsMacro(onMouseOut) ||
				ContainsMacro(onMouseDown) ||
				ContainsMacro(onMouseUp) ||
				ContainsMacro(onClick) ||
				ContainsMacro(onContextMenu))
			{
				flags |= LinkFlags.MacroExpansion;
			}
			else 
			{
				flags &= ~LinkFlags.MacroExpansion;
			}
		}

		/// <summary>
		/// Only ever sets HasUrls to true. Clearing Url later does not reset it.
		/// </summary>
		void CheckUsesUrl()
		{
			if ((url != null || crossPostUrl != null) && host != null)
			{
				host.HasUrls = true;
			}
		}

		/// <summary>
		/// MemberwiseClone carries over every string and flag bit, including MacroExpansion. Only
		/// owner and host are replaced, and CheckUsesUrl is not called for the new host.
		/// </summary>
		internal Link CloneWith(Internal.IUIObject owner, Internal.ILinkHost host)
		{
			Link link = (Link) MemberwiseClone();
			link.owner = owner;
			link.host = host;

			return link;
		}

		/// <summary>
		/// Returns src unchanged unless MacroExpansion is set and both host and owner are present.
		/// </summary>
		internal string ExpandUrl(string src)
		{
			if ((flags & LinkFlags.MacroExpansion) != 0 && host != null && owner != null)
			{
				return host.ExpandMacros(src, owner);
			}

			return src;
		}

		internal static Link SerializeLink(Internal.IPersistBase pb, object obj)
		{
			return (Link) pb.Serialize("Link", obj, "Link", 0);
		}


        #region Static MbMembers

        /// <summary>
        /// Single-character codes. CallbackCode is the prefix FinalUrl puts before the key.
        /// </summary>
        internal static class UrlCodes
        {
            public const char CallbackCode = 'C';
            public const char PostBackCode = 'P';
            public const char AnchorCode = 'A';
            public const char UrlCode = 'U';
            public const char HandlerCode = 'H';
        }

        internal static class ResourceCodes
        {
            public const char PostBackKey = 'P';
            public const char XKey = 'X';
            public const char YKey = 'Y';
            public const char BKey = 'B';
            public const char TKey = 'T';
            public const char GKey = 'G';
            public const char SKey = 'S';
            public const char DKey = 'D';
            public const char LowerSKey = 's';
            public const char EKey = 'E';
            public const char LowerTKey = 't';
        }
        #endregion

        #region MbMembers

		string url;
		LinkFlags flags;
		Internal.IUIObject owner;
		string target;
		Internal.ILinkHost host;
		string crossPostUrl;
		string onMouseOver;
		string onMouseOut;
		string onClick;
		string onMouseDown;
		string onMouseUp;
        string onContextMenu;
        #endregion


        #region Properties

        /// <summary>
        /// <para>Clickable URL</para>
        /// </summary>
        [System.Web.UI.UrlProperty()]
        [Internal.EldevexDescription("Link.Url")]
        [DefaultValue(null)]
		[NotifyParentProperty(true)]
        [Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string Url
        {
			get
			{
				return this.url;
			}

			// Changed runs first so MacroExpansion matches the new Url. CheckUsesUrl then notifies
			// the host if one is attached.
			set
			{
				this.url = value;
				Changed();
                CheckUsesUrl();
			}
		}

        /// <summary>
        /// <para>Frame target for URL that shouldn't be loaded into default frame</para>
        /// </summary>
        [DefaultValue(null)]
        [Internal.EldevexDescription("Link.Target")]
		[NotifyParentProperty(true)]
        public string Target
        {
			get
			{
				return target;
			}

			// Target is not scanned for macros, so it does not call Changed.
			set
			{
				this.target = value;
			}
		}

        /// <summary>
        /// <para>Reload a frame</para>
        /// </summary>
        [DefaultValue(false)]
        [Internal.EldevexDescription("Link.Reload")]
		[NotifyParentProperty(true)]
        public bool Reload
        {
			get
			{
				return (flags & LinkFlags.ReloadEnabled) != 0;
			}
			// Only the ReloadEnabled bit changes. The other bits, including MacroExpansion, stay
			// as they are.
			set
			{
				if (value)
				{
					flags |= LinkFlags.ReloadEnabled;
				}
				else
				{
					flags &= ~LinkFlags.ReloadEnabled;
				}
			}
		}

        /// <summary>
        /// <para>Fire a postback if true</para>
        /// </summary>
        [Internal.EldevexDescription("Link.PostBack")]
		[NotifyParentProperty(true)]
        public bool PostBack
        {
			get
			{
				return (flags & LinkFlags.PostBackEnabled) != 0;
			}
			// Toggles only PostBackEnabled. PostBackValue, the value compared in
			// ShouldSerializePostBack, stays as it was.
			set
			{
				if (value)
				{
					flags |= LinkFlags.PostBackEnabled;
				}
				else
				{
					flags &= ~LinkFlags.PostBackEnabled;
				}
			}
		}

        /// <summary>
        /// <para>URL which is used as an action of a generated form (when PostBack is set)</para>
        /// </summary>
        [System.Web.UI.UrlProperty()]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
		[Internal.EldevexDescription("Link.Url")]
		[Editor(typeof(UrlEditor), typeof(UITypeEditor))]
		public string PostBackUrl
		{
			get
			{
				return crossPostUrl;
			}
			// PostBackUrl is not scanned for macros, so only the host notification is needed.
			set
			{
				crossPostUrl = value;
				CheckUsesUrl();
			}
		}


        /// <summary>
        /// <para>Action on the mouse-over event</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string OnMouseOver
		{
			get
			{
				return this.onMouseOver;
			}
			// Every script setter calls Changed, because any of these strings can switch macro
			// expansion on or off for the whole link.
			set
			{
				this.onMouseOver = value;
				Changed();
			}
		}

        /// <summary>
        /// <para>Action on the mouse-out event</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string OnMouseOut
		{
			get
			{
				return this.onMouseOut;
			}
			set
			{
				this.onMouseOut = value;
				Changed();
			}
		}


        /// <summary>
        /// <para>Action on the click event</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string OnClick
		{
			get
			{
				return this.onClick;
			}
			set
			{
				this.onClick = value;
				Changed();
			}
		}
		

        /// <summary>
        /// <para>Action on mouse down</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string OnMouseDown
		{
			get
			{
				return this.onMouseDown;
			}
			set
			{
				this.onMouseDown = value;
				Changed();
			}
		}

        /// <summary>
        /// <para>Action on mouse up</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string OnMouseUp
		{
			get
			{
				return this.onMouseUp;
			}
			set
			{
				this.onMouseUp = value;
				Changed();
			}
		}

		#endregion

        /// <summary>
        /// <para>Action on mouse right button down</para>
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string OnContextMenu
        {
            get
            {
                return this.onContextMenu;
            }
            set
            {
                this.onContextMenu = value;
                Changed();
            }
        }

        /// <summary>
        /// The designer serializes PostBack only when it differs from the PostBackValue bit. For
        /// example, a link built with forceCallback true writes PostBack only after it is set to
        /// false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePostBack()
        {
            return ((flags & LinkFlags.PostBackValue) != 0) != PostBack;
        }
    }
}
