/*
 * Holds the settings for one set of axis gridlines and for the gridline pair an axis owns.
 * GridLine adds visibility and a tick-mark setting to the color and style it inherits from Line.
 * Its defaults depend on the major flag: a major line defaults to visible and dotted, and a minor
 * line defaults to hidden and solid. Grids owns a major GridLine, built in its constructor, and a
 * minor one that its Minor getter creates on first read. Grids also holds an interlacing switch
 * and color, and passes its ambient to its lines so that repaints and ambient colors resolve
 * through it.
 */
namespace DravoTec.WebForms
{
	using DravoTec.WebForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Text;

	/// <summary>
	/// Gridlines attributes.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class GridLine : Line, IPersistable
	{
		/// <summary>
		/// Set only through the internal Major property; it drives both DefaultVisible and
		/// DefaultStyle.
		/// </summary>
		bool major;
		bool visible;
		TickMark tickMark;

		public GridLine()
			: this(null)
		{
		}


		internal GridLine(IAmbient ambient)
			: base(ambient, ElementColor.GridLineMajor)
		{
			// Outside matches both the DefaultValue attribute on TickMark and the default passed
			// in Serialize.
			tickMark = TickMark.Outside;
		}


		/// <summary>
		/// Colors and styles go through the base Line.Serialize, and visibility and tick mark go
		/// under the General flag, so a file can hold either group alone.
		/// </summary>
		void IPersistable.Serialize(bool p, IPersistBase ps)
		{
			if ((((FileContents)ps.FileContents) & FileContents.ColorsAndStyles) != 0)
			{
				Serialize(ps);
			}
			if ((((FileContents)ps.FileContents) & FileContents.General) != 0)
			{
				ps.Serialize("Visible", ref visible, DefaultVisible);
				// The Enum overload returns the resulting value, which is cast back and stored.
				tickMark = (TickMark)ps.Serialize("TickMark", (Enum)tickMark, TickMark.Outside);
			}
		}


		/// <summary>
		/// A major line is shown by default and a minor one hidden, so the persisted default
		/// follows the major flag.
		/// </summary>
		bool DefaultVisible
		{
			get
			{
				return major;
			}
		}


		internal bool Major
		{
			get
			{
				return major;
			}
			set
			{
				major = value;
			}
		}


		/// <summary>
		/// For example, a major line with no explicit style draws dotted, and a minor one draws
		/// solid.
		/// </summary>
		protected override DashStyle DefaultStyle
		{
			get
			{
				if (!major)
					return DashStyle.Solid;
				return DashStyle.Dot;
			}
		}


		public override string ToString()
		{
			return "Gridlines and Tickmarks attributes";
		}

		/// <summary>
		/// Shows or hides the gridlines.
		/// </summary>
		[EldevexDescription("GridLine.Visible"), NotifyParentProperty(true)]
		public bool Visible 
		{
			get 
			{
				return visible;
			}
			set 
			{
				visible = value;
				Repaint();
			}
		}

	
		/// <summary>
		/// Allows you to specify what type of tick the application displays (if any) in the appropriate gridline zone.
		/// </summary>
		[EldevexDescription("GridLine.TickMark"), DefaultValue(TickMark.Outside), NotifyParentProperty(true)]
		public TickMark TickMark 
		{
			get 
			{
				return tickMark;
			}
			set 
			{
				tickMark = value;
				Repaint();
			}
		}

		#region ShouldSerialize
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVisible()
		{
			// The designer persists Visible only when it differs from the major-dependent default,
			// for example a minor line that has been switched on.
			return visible != DefaultVisible;
		}
		#endregion ShouldSerialize
	}
	/// <summary>
	/// Gridlines and tickmarks attributes.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Grids : IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Null when the public constructor is used and until SetAmbient runs; Repaint checks for
		/// this.
		/// </summary>
		IAmbient ambient;
		GridLine major;
		GridLine minor;
		AmbientColor interlacedColor;
		bool interlaced;

		public Grids()
		{
			major = new GridLine();
			// Major is set first so that the line's defaults are the major ones; the dotted style
			// repeats that default explicitly.
			major.Major = true;
			major.Visible = true;
			major.Style = DashStyle.Dot;
			interlacedColor = new AmbientColor(ElementColor.Interlaced);
		}


		internal Grids(IAmbient ambient) : this()
		{
			// Minor is not created here, so it gets the ambient later, when Minor is first read.
			this.ambient = ambient;
			AmbientUtils.SetAmbient(major, ambient);
		}


		void IRequiresAmbient.SetAmbient(IAmbient a)
		{
			 ambient = a;
			 AmbientUtils.SetAmbient(major, a);
			 AmbientUtils.SetAmbient(minor, a);
		}


		void IPersistable.Serialize(bool p, IPersistBase ps)
		{
			// The returned objects replace the current lines, so callers must not keep references
			// to the old ones.
			major = (GridLine)ps.Serialize("Major", major, "GridLine", ObjFlags.None);
			minor = (GridLine)ps.Serialize("Minor", minor, "GridLine", ObjFlags.None);
			// GridLine does not store its major flag, so when p is false it is set again on the
			// returned major line.
			if (!p)
				major.Major = true;
			if ((((FileContents)ps.FileContents) & FileContents.General) != 0)
			{
				ps.Serialize("Interlaced", ref interlaced, false);
			}
			if ((((FileContents)ps.FileContents) & FileContents.ColorsAndStyles) != 0)
			{
				interlacedColor.Serialize("InterlacedColor", ps);
			}
		}


		/// <summary>
		/// Does nothing while no ambient is attached.
		/// </summary>
		void Repaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}


		public override string ToString()
		{
			return "Gridlines and Tickmarks";
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		, EldevexDescription("Grids.Major"), NotifyParentProperty(true)]
		public GridLine Major
		{
			get
			{
				return major;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		, NotifyParentProperty(true)
		, EldevexDescription("Grids.Minor")]
		public GridLine Minor
		{
			get
			{
				// Reading Minor creates the line, and from then on ShouldSerializeMinor reports
				// true.
				if (minor == null)
					minor = new GridLine(ambient);
					
				return minor;
			}
		}

		[DefaultValue(false), NotifyParentProperty(true)]
		[EldevexDescription("Axis.Interlaced")]
		public bool Interlaced
		{
			get
			{
				return interlaced;
			}
			set
			{
				interlaced = value;
				// Interlacing fills bands behind the graphs, so both axes and graphs are
				// invalidated; a color change at 248 invalidates only the axes.
				Repaint(RepaintFlags.InvalidateAxes | RepaintFlags.InvalidateGraphs);
			}
		}



		[NotifyParentProperty(true), EldevexDescription("Axis.InterlacedColor")]
		public Color InterlacedColor
		{
			get
			{
				// Resolves through the ambient unless a color has been set explicitly.
				return interlacedColor.Get(ambient);
			}
			set
			{
				interlacedColor.Set(value);
				Repaint(RepaintFlags.InvalidateAxes);
			}
		}

		#region ShouldSerialize
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMinor()
		{
			return minor != null;
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeInterlacedColor()
		{
			// Only an explicitly set color is persisted; one inherited from the ambient is not.
			return !interlacedColor.IsFromAmbient;
		}
		#endregion ShouldSerialize
	}
}
