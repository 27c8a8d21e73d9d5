using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Web.UI;
using System.Security.Permissions;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Dhtml;
using DravoTec.WebForms.Internal;


namespace DravoTec.WebForms {
	/// <summary>
	/// The base class for the <see cref="Axis"/> section
	/// </summary>
	public abstract class AxisSectionBase : MarshalByRefObject, IRequiresAmbient, IUIObject {

		private IAmbient m_ambient;
		private AmbientColor m_textColorA;
		private Grids m_grids;
		private Link m_link;

        /// <summary>
        /// The base constructor	
        /// </summary>
        internal AxisSectionBase() : this(null){
        }

        /// <summary>
        /// The constructor	
        /// </summary>
        /// <param name="ambient"></param>
        internal AxisSectionBase(IAmbient ambient){
			m_ambient = ambient;
			m_grids = new Grids(ambient);
			m_textColorA = new AmbientColor(ElementColor.Text);
		}

        /// <summary>
        /// Set an ambient object
        /// </summary>
        /// <exclude/>
        protected void SetAmbient(IAmbient ambient){
			m_ambient = ambient;
			AmbientUtils.SetAmbient(m_grids, Ambient);
			if (m_link!=null){
				// The link is rebound only if it already exists; a link created later through the
				// Link property picks up the current ambient when it is built.
				m_link.Init(this, m_ambient);
			}
		}

        void IRequiresAmbient.SetAmbient(IAmbient A_0) {
            SetAmbient(A_0);
        }

		int m_repaintDisable;
		/// <summary>
		/// Gets or sets a value indicating whether repaint functionality is disabled.
		/// </summary>
		protected int RepaintDisable{
			get {return m_repaintDisable;}
			set {m_repaintDisable = value;}
		}

        /// <summary>
        /// Repaint relevant objects	
        /// </summary>
        protected void Repaint() {
			// No repaint happens without an ambient or while RepaintDisable is nonzero; callers
			// raise and lower the count around batched changes.
			if (this.m_ambient!=null && m_repaintDisable==0){
				this.m_ambient.Repaint();
			}
		}

        /// <summary>
        /// Repaint relevant objects	
        /// </summary>
        /// <param name="flags"></param>
		protected void Repaint(RepaintFlags flags) {
			if (this.m_ambient!=null && m_repaintDisable==0){
				this.m_ambient.Repaint(flags);
			}
		}

		// Ambient	

        /// <summary>
        /// Gets an IAmbient object
        /// </summary>
        internal IAmbient Ambient {
			// May be null when built through the parameterless constructor and not yet given an
			// ambient.
			get {return this.m_ambient;}
		}

        /// <summary>
        /// Serialize section parameters
        /// </summary>
		protected void SerializeSectionBase(IPersistBase persistence){
			FileContents flags = (FileContents) persistence.FileContents;
			// The grids and link are read back through the returned values, so loading may replace
			// these instances; only the text color depends on the ColorsAndStyles flag.
			m_grids = (Grids) persistence.Serialize("Grids",m_grids, "Grids", ObjFlags.None);
			m_link = (Link) persistence.Serialize("Link", m_link, "Link", ObjFlags.None);
			if ((flags & FileContents.ColorsAndStyles)!=0){
				m_textColorA.Serialize("TextColor", persistence);
			}
		}
		
        /// <summary>
        /// Gets or sets a series text color
        /// </summary>
        [EldevexDescriptionAttribute("AxisSectionBase.TextColor")]
		[NotifyParentProperty(true)]
		public Color TextColor {
			get {
				return m_textColorA.Get(m_ambient);
			}
			set {
				m_textColorA.Set(value);
				Repaint();
			}
		}

        /// <summary>
        /// Gets or sets whether the TextColor property should be serialized
        /// </summary>
        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor() {
			// A color still inherited from the ambient is not written, so it keeps following the
			// ambient palette after loading.
			return (!m_textColorA.IsFromAmbient);			
		}
				
        /// <summary>
        /// Gets a grid object for an axis
        /// </summary>
        [NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[EldevexDescriptionAttribute("AxisSectionBase.Grid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Grids Grids {
			get {
				return m_grids;
			}
		}

        /// <summary>
        /// Gets the <see cref="Link"/> object defining Url links on this axis
        /// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Link Link {
			get {
				if (m_link == null){
					// Created lazily so sections that never use links keep m_link null, and
					// GetValue then returns null for LinkObject.
					m_link = new Link(this, Ambient, false);
				}
				return m_link;
			}
		}

		/// <summary>
		/// This section is never a hit target itself, so hit testing reports no type and no context
		/// data.
		/// </summary>
		HitType IHitTestElement.HitType {
			get {
				return HitType.None;
			}
		}

		object IHitTestElement.ContextData {
			get { return null; }
		}

		int IUIObject.GetCommandMenu() {
			// A value of -1 means this section offers no context menu.
			return -1;
		}

		void IUIObject.OnCommandEvent(object A_0, CommandsEventArgs A_1, ref bool A_2) {}

		string IUIObject.GetString(UIString A_0) {
			return null;
		}

		object IUIObject.GetValue(UIValue A_0) {
			switch(A_0){
				case UIValue.LinkObject:
					return m_link;
				case UIValue.TextColor:
					return this.TextColor;
			}
			return null;
		}

        internal void HandleCommand(object sender, CommandsEventArgs ce) {
            CommandId cmd = (CommandId)ce.nID;
            switch (cmd) {
                case CommandId.AxisGrid:
                    // Toggles only the major gridlines; minor gridlines are left as they are.
                    this.Grids.Major.Visible = !this.Grids.Major.Visible;
                    break;
                case CommandId.TextColor:
                    Color current = this.TextColor;
                    // Only the RGB comes from the chosen palette entry; the current alpha is kept,
                    // so a half-transparent text color stays half-transparent.
                    this.TextColor = DrawingHelper.ColorWithAlpha(current.A, Ambient.GetPaletteColor(ce.nID2));
                    break;
                default:
                    // Commands not handled here are passed on by setting bContinue.
                    ce.bContinue = true;
                    break;
            }
        }

        bool IUIObject.MouseTrack(int A_0, int A_1) {
            return false;
        }
	}
}
