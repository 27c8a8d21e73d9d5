using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Specifies the value format for an object.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ValueFormat : IPersistable, IRequiresAmbient
	{
		IAmbient ambient;
		[Flags]
		enum FormatFlags
		{
			HasCustomFormat = 0x00000001
		}
		FormatFlags flags;
		AxisFormat axisFormat;
		string formatString;
		int decimals;
		int separatorIndex;	// Offset of the ';' separating the date format part (-1=none)
		AmbientCulture culture;

		RepaintFlags affectedMargins;

		/// <devdoc>
		/// Default constructor.</devdoc>
		public ValueFormat()
		{
			this.RefreshFormat(false);
			this.separatorIndex = -1;
			this.culture = new AmbientCulture();
		}
		internal ValueFormat(IAmbient ambient): this()
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool writing, IPersistBase pb)
		{
			this.axisFormat = (AxisFormat)pb.Serialize("Format", this.axisFormat, AxisFormat.None);
			pb.Serialize("Decimals", ref this.decimals, 0);
			if (writing)
			{
				// When no custom format is set, formatString holds the generated default, so null
				// is written instead to keep it from loading back as a custom format.
				if ((this.flags & FormatFlags.HasCustomFormat) == 0)
				{
					string cf = null;
					pb.Serialize("CustomFormat", ref cf);
				}
				else
				{
					pb.Serialize("CustomFormat", ref this.formatString);
				}
			}
			else
			{
				// Clear these before reading, so an absent CustomFormat leaves no value from
				// earlier.
				this.formatString = null;
				this.separatorIndex = -1;
				flags &= ~FormatFlags.HasCustomFormat;
				pb.Serialize("CustomFormat", ref this.formatString);
				if (!string.IsNullOrEmpty(this.formatString))
				{
					flags |= FormatFlags.HasCustomFormat;
					this.separatorIndex = this.formatString.IndexOf(';');
				}
			}
			this.culture.Serialize("Culture", writing, pb);
			// Rebuild the default from the loaded Format and Decimals without asking for a
			// repaint.
			if (!writing)
				this.RefreshFormat(false);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// Gets or sets the repaint flags used when value format change.
		/// </summary>
		internal RepaintFlags AffectedMargins
		{
			get
			{
				return this.affectedMargins;
			}
			set
			{
				this.affectedMargins = value;
			}
		}

		internal char FirstFormatChar()
		{
			// '_' stands in for a missing format, so the before/after comparison works even when
			// the string is null or empty.
			return string.IsNullOrEmpty(this.formatString) ? '_' : this.formatString[0];
		}
		internal void RefreshFormat(bool repaint)
		{
			// While a custom format is set, the default is not rebuilt and no repaint is requested
			// here.
			if ((this.flags & FormatFlags.HasCustomFormat) == 0)
			{
				// Take the first character before the format string is replaced. If it changes,
				// e.g. from 'f' to 'C' when Format becomes Currency, label widths can change, so
				// the margin width is repainted too.
				char b = FirstFormatChar();
				this.formatString = this.GetDefaultFormat();
				if (repaint && ambient != null)
				{
					RepaintFlags repaintFlags = this.affectedMargins | RepaintFlags.Labels | RepaintFlags.ControlMargin;
					if (b != FirstFormatChar())
						repaintFlags |= RepaintFlags.ControlMarginWidth;
					ambient.Repaint(repaintFlags);
				}
			}
		}

		private string GetDefaultFormat()
		{
			switch (this.axisFormat)
			{
				case AxisFormat.None:
					// Decimals go straight into the standard format, e.g. 2 gives "f2".
					return "f" + this.decimals;

				case AxisFormat.Number:
					return "N" + this.decimals;

				case AxisFormat.Currency:
					return "C" + this.decimals;

				case AxisFormat.Scientific:
					return "E" + this.decimals;

				case AxisFormat.Percentage:
					return "P" + this.decimals;

				case AxisFormat.Date:
					return "d";

				case AxisFormat.LongDate:
					return "D";

				case AxisFormat.DateTime:
					return "G";

				case AxisFormat.Time:
					return "T";
			}
			// Any value not listed above falls back to fixed-point.
			return "f" + this.decimals;
		}

		private string FormatValue(double value, System.Globalization.CultureInfo format)
		{
			switch (this.axisFormat)
			{
				case AxisFormat.Date:
				case AxisFormat.LongDate:
				case AxisFormat.DateTime:
				case AxisFormat.Time:
					// Date/time values are held as OLE Automation date doubles.
					return this.FormatDateTime(DrawingHelper.FromOADateValue(value), format);

				case AxisFormat.Percentage:
					// Clone before changing the pattern, so the shared culture is never modified
					// and a read-only culture does not throw.
					format = (System.Globalization.CultureInfo)format.Clone();
					// Pattern 1 writes the sign right after the number with no space, e.g. 0.25
					// with "P0" gives "25%".
					format.NumberFormat.PercentPositivePattern = 1;
					break;
			}
			return value.ToString(this.formatString, format);
		}

		private double ParseValue(string s, System.Globalization.CultureInfo format)
		{
			// A divisor of 1 leaves every non-percentage value unchanged.
			double d = 1d;
			System.Globalization.NumberStyles ns = NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint;
			switch (this.axisFormat)
			{
				case AxisFormat.Number:
					ns |= NumberStyles.AllowThousands;
					break;

				case AxisFormat.Currency:
					ns |= NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;
					break;

				case AxisFormat.Scientific:
					ns |= NumberStyles.AllowExponent;
					break;

				case AxisFormat.Percentage:
					// NumberStyles has no percent-sign option, so the sign and everything after it
					// are cut off before parsing.
					int i = s.IndexOf('%');
					if (i >= 0)
						s = s.Substring(0, i);
					ns |= NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands;
					// The "P" format multiplies by 100 when it displays a value, so parsing
					// divides by 100: "25%" returns 0.25.
					d = 100d;
					break;

				case AxisFormat.Date:
				case AxisFormat.LongDate:
				case AxisFormat.DateTime:
				case AxisFormat.Time:
					return DrawingHelper.ToOADateValue(DateTime.Parse(s, format));
			}
			return double.Parse(s, ns, format) / d;
		}


		internal ValueFormat ShallowCopy()
		{
			// Reference fields such as culture and ambient end up shared by both instances.
			return (ValueFormat)MemberwiseClone();
		}

		///<summary>For internal use only.</summary>
		public override string ToString()
		{
			return this.Format.ToString();
		}

		/// <devdoc>
		/// Gets or sets a value specifying a custom format.
		/// A custom format overrides the value format.
		/// You can specify formatting from the .NET Framework (at least one character)
		/// followed by format to be output (optional).
		/// 
		/// If a .NET Framework format according to the overview below is in the beginning 
		/// the specified value of the YAxis (AxisFormat.Custom) will be formatted and if a 
		/// format is specified too it will be searched starting with the second character and 
		/// inserted where found.
		/// 
		/// Specify the placeholders (if any) you want to be replaced. Exception: "d" (see below).
		/// (no wildcards or regular expressions!)
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[EldevexDescription("ValueFormat.CustomFormat")]
		public string CustomFormat
		{
			get
			{
				// Hide the generated default when no custom format is set.
				return ((flags & FormatFlags.HasCustomFormat) == 0) ? "" : this.formatString;
			}
			set
			{
				this.formatString = value;
				if (string.IsNullOrEmpty(this.formatString))
				{
					flags &= ~FormatFlags.HasCustomFormat;
					this.separatorIndex = -1;
				}
				else
				{
					flags |= FormatFlags.HasCustomFormat;
					this.separatorIndex = this.formatString.IndexOf(';');
				}
				this.RefreshFormat(true);
			}
		}

		/// <devdoc>
		/// Gets or sets the format for that value.
		/// It is recommended to store dates as double however.</summary>
		[NotifyParentProperty(true)]
		[DefaultValue(AxisFormat.None)]
		[EldevexDescription("ValueFormat.Format")]
		public AxisFormat Format
		{
			get
			{
				return this.axisFormat;
			}
			set
			{
				this.axisFormat = value;
				this.RefreshFormat(true);
			}
		}

		/// <devdoc>
		/// Gets or sets the number of decimals displayed if value format is set to YAxis.Number,  
		/// YAxis.Currency, YAxis.Percentage or YAxis.Scientific.</summary>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		[EldevexDescription("ValueFormat.Decimals")]
		public int Decimals
		{
			get
			{
				return this.decimals;
			}
			set
			{
				this.decimals = value;
				this.RefreshFormat(true);
			}
		}

		/// <devdoc>
		/// Format a number for display.
		/// 
		/// Returns a formatted string.
		/// </summary>
		/// <param name="d">Number to format.</param>
		public string FormatNumber(double d)
		{
			return this.FormatValue(d, this.Culture);
		}

		/// <devdoc>
		/// Format a DateTime for display.
		/// 
		/// Returns a formatted string.
		/// </summary>
		/// <param name="dt">DateTime to format.</param>
		public string FormatDateTime(DateTime dt)
		{
			return this.FormatDateTime(dt, this.Culture);
		}

		/// <devdoc>
		/// Format a DateTime for display.
		/// 
		/// Returns a formatted string.
		/// </summary>
		/// <param name="dt">DateTime to format.</param>
		/// <param name="format">IFormatProvider value containing format information.</param>
		public string FormatDateTime(DateTime dt, IFormatProvider format)
		{
			// Only a ';' after the first character splits the format; a leading ';' (index 0) uses
			// the whole string. Dates are formatted with the part before the separator only.
			if (this.separatorIndex > 0)
			{	// Format contains 2 different formats...
				return dt.ToString(this.formatString.Substring(0, this.separatorIndex), format);
			}
			return dt.ToString(this.formatString, format);
		}

		/// <devdoc>
		/// Parse a formatted string.
		/// 
		/// Returns a double.
		/// </summary>
		/// <param name="s">String to parse.</param>
		public double Parse(string s)
		{
			return this.ParseValue(s, this.Culture);
		}

		/// <devdoc>
		/// Gets or sets an IFormatProvider object on which formatting is based.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture
		{
			get
			{
				return this.culture.Get(ambient);
			}
			set
			{
				this.culture.Set(value);
			}
		}

		/// <summary>
		/// Gets a value indicating if the current format is a date/time format.</summary>
		[Browsable(false)]
		public bool IsDateTime
		{
			 get
			{
				// Every enum value from Date upward counts as date/time.
				return axisFormat >= AxisFormat.Date;
			}
		}

		/// <summary>
		/// Gets a value indicating if the current format is a date format.</summary>
		[Browsable(false)]
		public bool IsDate
		{
			get
			{
				return axisFormat == AxisFormat.Date || axisFormat == AxisFormat.LongDate;
			}
		}

		/// <summary>
		/// Gets a value indicating if the current format is a time format.</summary>
		[Browsable(false)]
		public bool IsTime
		{
			get
			{
				return axisFormat == AxisFormat.DateTime || axisFormat == AxisFormat.Time;
			}
		}

		/// <summary>
		/// Gets a value indicating if the current format is percentage format.</summary>
		[Browsable(false)]
		public bool IsPercentage
		{
			get
			{
				return axisFormat == AxisFormat.Percentage;
			}
		}
		
	}
}
