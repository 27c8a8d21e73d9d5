using System;
using System.Diagnostics;
using System.Drawing;

using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Specifies the highlighting options for a legend.
	/// </summary>
	public class HighlightLegendAttributes: IPersistable, IRequiresAmbient
	{
		#region fields
        [Flags]
        internal enum LegendFlags: int
        {
            /// <summary>
            /// Not included in AllFlags, so it is never persisted.
            /// </summary>
            Flagged             = 1 << 5,
            EnabledBit          = 1 << 8,
            ActiveBit           = 1 << 9,
            PendingBit          = 1 << 10,
            /// <summary>
            /// Enabled, active and pending all start set, matching the values treated as default
            /// when serializing.
            /// </summary>
            DefaultFlags        = (EnabledBit | ActiveBit | PendingBit),
            AllFlags            = (EnabledBit | ActiveBit | PendingBit),
        }
		private LegendFlags flags;

        private LegendTarget target;
		#endregion fields


		/// <summary>
		/// Returns a new legend attributes instance
		/// </summary>
		public HighlightLegendAttributes()
		{
            Init();
		}

        internal HighlightLegendAttributes(LegendTarget target) 
		{
            Init();
			this.target = target;
		}

        void IPersistable.Serialize(bool serializing, IPersistBase persistBase) 
		{
			SerializeFlags(persistBase);
		}
		
		internal LegendTarget Target {
			get {
				return this.target;
			}
			set {
				this.target = value;
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) 
		{
		}
		#region core
		internal IAmbient Ambient {
			get { return null; }
		}

		internal void SerializeFlags(IPersistBase persist)
		{
			// Only AllFlags bits are written, and the value read replaces flags entirely.
			flags = (LegendFlags)persist.Serialize("Flags", flags & LegendFlags.AllFlags, LegendFlags.DefaultFlags);
		}

		private void Init()
		{
			flags = LegendFlags.DefaultFlags;
		}
		#endregion core

		#region props
		/// <summary>
		/// Enables or disables highlighting on this legend
		/// </summary>
		public bool Enabled
		{
			get {
				return ((flags & LegendFlags.EnabledBit) != 0);
			}
			set {
				if (value) {
					// Enabled and Active are always set or cleared together.
					flags |= LegendFlags.EnabledBit | LegendFlags.ActiveBit;
				}else{
					flags &= ~(LegendFlags.EnabledBit | LegendFlags.ActiveBit);
				}
			}
		}
				#endregion props


        /// <summary>
        /// Calls to this method are removed unless the NEVER symbol is defined.
        /// </summary>
        [Conditional("NEVER")]
		internal void NotifyLegendChanged(bool new_value)
		{
		}
		internal IHighlightManager HighlightManager
		{
			get	{
				return null;
			}
		}

	}


	/// <summary>
	/// Specifies the highlighting options for a data grid.
	/// </summary>
	public sealed class HighlightDataGridAttributes: HighlightLegendAttributes, IPersistable
	{
		#region fields
        [Flags]
        internal enum DataGridFlags: int
        {
            ImmediateFlag   = 1 << 0,
            DimTextFlag     = 1 << 1,
        }
        private AmbientColor color;
        private AmbientColor borderColor;
        private AmbientColor textColor;           // text color
        private System.Drawing.FontStyle fontStyle;
        private DataGridFlags gridFlags;
        private DataGridHighlightStyle cell;

		#endregion fields


		/// <summary>
		/// Returns a new dataGridAttributes instance
		/// </summary>
		public HighlightDataGridAttributes()
		{
            Init();
		}

        internal HighlightDataGridAttributes(LegendTarget target) : base(target)
        {
            Init();
		}

        /// <summary>
        /// Hides the base Init; the base class runs its own Init in each of its constructors.
        /// </summary>
        private void Init()
        {
            gridFlags = DataGridFlags.ImmediateFlag;
            cell = DataGridHighlightStyle.Marker;
            textColor = new AmbientColor(ElementColor.HighlightText);
            color = new AmbientColor(ElementColor.HighlightBack);
            borderColor = new AmbientColor(ElementColor.HighlightBorder);
        }

        void IPersistable.Serialize(bool serializing, IPersistBase persistBase) 
		{
            // Base flags are saved under the same stream so legend and grid settings restore
            // together.
            base.SerializeFlags(persistBase);
            gridFlags = (DataGridFlags)persistBase.Serialize("GridFlags", gridFlags, DataGridFlags.ImmediateFlag);
		    this.cell = (DataGridHighlightStyle)persistBase.Serialize("DataCells", this.cell, DataGridHighlightStyle.Marker);
            color.Serialize("Color", persistBase);
            borderColor.Serialize("BorderColor", persistBase);
            textColor.Serialize("TextColor", persistBase);
            fontStyle = (System.Drawing.FontStyle)persistBase.Serialize("FontStyle", fontStyle, System.Drawing.FontStyle.Regular);
		}

		#region props

        /// <summary>
		/// The color of the selected suffix of the datagrid/legend
		/// </summary>
        public Color Color
        {
            // Colours resolve through Ambient, which returns null here, so AmbientColor falls back
            // to its stored or element colour.
            get  { return color.Get(Ambient); }
            set  { color.Set(value); } 
        }
        /// <summary>
		/// The color of the selected suffix border of the datagrid/legend
		/// </summary>
        public Color BorderColor
        {
            get  { return borderColor.Get(Ambient); }
            set  { borderColor.Set(value); }
        }
        /// <summary>
		/// the color to take on the item with associated text in the legend
		/// </summary>
        public Color TextColor
        {
            get  { return textColor.Get(Ambient); }
            set  { textColor.Set(value); }
        }

        /// <summary>
        /// The fontStyle property will be be used to be applied to the font of the legend when a highlight occurs
        /// </summary>
        public System.Drawing.FontStyle FontStyle
        {
            get  { return this.fontStyle; }
            set  { this.fontStyle = value; }
        }

        /// <summary>
		/// Indicates that the legend row must be immediately updated, false indicates update when the host control is idle.
		/// </summary>
        public bool Immediate
        {
            get  { return (this.gridFlags & DataGridFlags.ImmediateFlag) != 0; }
            set  { 
                if (value) gridFlags |= DataGridFlags.ImmediateFlag;
                else gridFlags &= ~DataGridFlags.ImmediateFlag; 
            } 
        }
        /// <summary>
		/// If false, datagrid and legend text won't dimmed when highlight is on other legend rows or datagrid cells
		/// </summary>
        public bool DimText
        {
            get  { return (this.gridFlags & DataGridFlags.DimTextFlag) != 0; }
            set  { 
                if (value) this.gridFlags |= DataGridFlags.DimTextFlag;
                else this.gridFlags &= ~DataGridFlags.DimTextFlag; 
            }
        }

        /// <summary>
		/// Gets and sets the cell highlight behavior
		/// </summary>
        public DataGridHighlightStyle DataCells
        {
            get  { return this.cell; }
            set  { this.cell = value; }
        }
		#endregion props

        internal void ApplyStyle(HighlightResources res)
	    {
            res.Brush = new SolidBrush(this.Color);
            res.Pen = new Pen(this.BorderColor);
            res.Color = this.TextColor;
            // A transparent text colour becomes Empty, which consumers can treat as keeping the
            // normal text colour.
            if (res.Color == Color.Transparent)
            {
                res.Color = Color.Empty;
            }
            // A new font is made only for a non-regular style, and OwnsFont marks that the
            // resources must dispose it.
            if (this.fontStyle != System.Drawing.FontStyle.Regular)
            {
                res.Font = new System.Drawing.Font(res.Font, this.fontStyle);
                res.OwnsFont = true;
            }
            res.IsActive = this.DimText;
        }

	}
}
