/*
 * Builds the info text that a chart shows for one series and point by expanding percent codes in a
 * mask, and also supplies license status keys and localized resource strings. FormatInfoString
 * chooses a mask when the caller passes none, either from the gallery type or through ResolveMask.
 * It then copies the mask character by character and replaces each code with chart data formatted
 * by the axis value formats. ResolveMask looks in the instance cache before the shared resource
 * set, calling EnsureBratetoStrings while that set is null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DravoTec.WebForms.Internal;
using System.Text;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace DravoTec.WebForms
{
	/// <summary>Main control that represents DravoTec component for server-side (WebForms) use.</summary>
    public partial class Chart
	{
		#region private operations
		/// <summary>
		/// Negative series or point indexes are clamped to zero, so the method always reads from a
		/// real position.
		/// </summary>
		internal string FormatInfoString(string mask, HitType hitType, int series, int point, GetInfoStringFlag flags, string newLine)
		{
			series = Math.Max(series, 0);
			point = Math.Max(point, 0);
			IData data = this.seriesData;
			SeriesAttributes attributes = this.GetSeriesAttributes2(series);
			Axis axisX = attributes.AxisX;
			Axis axisY = attributes.AxisY;
			Gallery gallery = attributes.Gallery;
			GalleryProp galleryProp = attributes.TypeProp;
			CultureInfo culture = this.Culture;
			ValueFormat formatX = axisX.GetActiveValueFormat();
			ValueFormat formatY = axisY.GetActiveValueFormat();
			// Percentages use the Y axis decimal count, so with Decimals 2 a share of 1 in 3
			// prints as 33.33 in the chart culture.
			string percentFormat = "N" + formatY.Decimals.ToString(CultureInfo.InvariantCulture);

			bool hasIniValues = data.YFrom.HasData && ((galleryProp & GalleryProp.UseIniValues) != 0);
			bool hasX = data.X.HasData;

			if (mask == null)
			{
				if ((galleryProp & GalleryProp.InfoString) != 0)
				{
					// The hit type is reused as a flag set, and X and initial-value flags are
					// added so the gallery can return a mask that matches the data present.
					GalleryAttrFlag attrFlags = (GalleryAttrFlag)hitType;
					if (hasX)
						attrFlags |= GalleryAttrFlag.XData;
					if (hasIniValues)
						attrFlags |= GalleryAttrFlag.IniData;
					mask = (string)attributes.GalleryType.GetAttr((int)attributes.Gallery, GalleryAttribute.InfoString, (int)attrFlags, null);
				}
				else
				{
					string maskKey;
					// Percentage galleries win over initial values, which win over X data, which
					// wins over the Between hit type.
					if ((galleryProp & GalleryProp.Percentage) != 0)
						maskKey = "Mask.Percentage";
					else if (hasIniValues)
						maskKey = "Mask.Ini";
					else if (hasX)
						maskKey = "Mask.XY";
					else if (hitType == HitType.Between)
						maskKey = "Mask.Between";
					else
						maskKey = "Mask.Default";
					mask = this.ResolveMask(maskKey);
				}
			}

			object seriesPaint = attributes.GalleryType.GetAttr((int)attributes.Gallery, GalleryAttribute.NumSeriesPaint, null, null);
			// This is the number of series that a digit after a code can select; it falls back to
			// RequiredSeries when the gallery gives no count.
			int seriesPerGroup = (seriesPaint != null) ? (int)seriesPaint : attributes.RequiredSeries;

			// Both totals start hidden and are computed at most once per call, then reused by
			// every later %P, %T, %p or %t code.
			double seriesTotal = Chart.Hidden;
			double pointTotal = Chart.Hidden;
			double seriesAux1, seriesAux2, pointAux1, pointAux2;
			// These counters move to the next point each time their code repeats, and they reset
			// when a code selects a series by digit.
			int valueIndex = 0;
			int xIndex = 0;
			int fromIndex = 0;
			int legendIndex = 0;
			int iniLegendIndex = 0;
			int index = 0;
			int length = mask.Length;
			bool multiGallery = this.globalAttributes.HasMultiFlag(MultiFlag.Gallery);
			int points = data.Points;
			int groupStart = -1;
			int baseSeries = series;
			StringBuilder builder = new StringBuilder(128);

			while (index < length)
			{
				bool skipSeparators = false;
				char c = mask[index];
				if (c != '%')
				{
					if ((newLine != null) && (c == '\n'))
						builder.Append(newLine);
					else
						builder.Append(c);
				}
				else
				{
					index++;
					c = (index < length) ? mask[index] : '\0';
					// A lowercase hex digit after % is not a code, so it is written back as
					// literal text.
					bool isHexDigit = ((c >= '0') && (c <= '9')) || ((c >= 'a') && (c <= 'f'));
					// Series goes back to the caller's series for every code, so a digit selection
					// affects only its own code.
					series = baseSeries;

					// A digit after the code picks a series inside the group. For example, with
					// series 4, seriesPerGroup 3 and no multi gallery, groupStart is 3 and "%v2"
					// gives offset 1, so series 4.
					if (!isHexDigit && (index + 1 < length))
					{
						char next = mask[index + 1];
						if (char.IsDigit(next))
						{
							if (groupStart == -1)
							{
								if (!multiGallery)
								{
									groupStart = series / seriesPerGroup * seriesPerGroup;
								}
								else
								{
									groupStart = series;
									// In multi-gallery charts the group starts at the earliest
									// adjacent series that shares this gallery.
									while ((groupStart > 0) && (this.GetSeriesAttributes2(groupStart - 1).Gallery == gallery))
										groupStart--;
								}
							}

							int offset = next - '1';
							index++;
							// A digit past the group size ends the output with only the text built
							// so far.
							if (offset >= seriesPerGroup)
								return builder.ToString();

							series = groupStart + offset;
							valueIndex = 0;
							xIndex = 0;
							fromIndex = 0;
							legendIndex = 0;
							iniLegendIndex = 0;
						}
					}

					string text = null;
					double value = Chart.Hidden;
					ValueFormat format = formatY;
					bool isText = false;
					ILabelCollection labels;

					switch (c)
					{
						case '%':
							builder.Append('%');
							break;

						case 'L':
							if (this.pointAttributes != null)
							{
								// Per-series point text is tried first, then the entry stored
								// under series -1.
								PointAttributes pointAttr = this.pointAttributes.a(series, point);
								if (pointAttr != null)
									text = pointAttr.Text;
								if (text == null)
								{
									pointAttr = this.pointAttributes.a(-1, point);
									if (pointAttr != null)
										text = pointAttr.Text;
								}
							}
							isText = true;
							break;

						case 'N':
							builder.Append(point);
							break;

						case 'S':
							builder.Append(series);
							break;

						case 'P':
						case 'T':
							if (DataValues.IsHiddenValue(pointTotal))
								pointTotal = data.GetPointTotal(point, out pointAux1, out pointAux2);
							if (c == 'T')
							{
								value = pointTotal;
							}
							else
							{
								// A zero total prints 0 instead of dividing by zero.
								double percent = (pointTotal == 0d) ? 0d : data.Y[series, point] / pointTotal * 100d;
								builder.Append(percent.ToString(percentFormat, culture));
							}
							break;

						case 'i':
							if (hasIniValues)
							{
								// Values are divided by the axis ScaleUnit, and the modulo wraps a
								// repeated code back to point 0.
								value = data.YFrom[series, (point + fromIndex) % points] / axisY.ScaleUnit;
								fromIndex++;
							}
							break;

						case 'k':
							isText = true;
							labels = data.GetValuesLegend(true);
							if (labels != null)
								text = labels[(point + iniLegendIndex) % points];
							iniLegendIndex++;
							break;

						case 'l':
							isText = true;
							labels = data.GetValuesLegend(false);
							if (labels != null)
								text = labels[(point + legendIndex) % points];
							legendIndex++;
							break;

						case 'p':
						case 't':
							if (DataValues.IsHiddenValue(seriesTotal))
								seriesTotal = data.GetSeriesTotal(series, out seriesAux1, out seriesAux2);
							if (c == 't')
							{
								value = seriesTotal;
							}
							else
							{
								double percent = (seriesTotal == 0d) ? 0d : data.Y[series, point] / seriesTotal * 100d;
								builder.Append(percent.ToString(percentFormat, culture));
							}
							break;

						case 's':
							isText = true;
							labels = data.GetSeriesAttributes();
							if (labels != null)
								text = labels[series];
							break;

						case 'v':
							// Like "%x" and "%i", repeated "%v" codes wrap past the last point
							// back to the first.
							value = data.Y[series, (point + valueIndex) % points] / axisY.ScaleUnit;
							valueIndex++;
							break;

						case 'x':
							if (hasX)
							{
								value = data.X[series, (point + xIndex) % points] / axisX.ScaleUnit;
								format = formatX;
								xIndex++;
							}
							break;

						default:
							// Stepping back makes the next pass copy the digit as plain text. Any
							// other unknown code is dropped together with its %.
							if (isHexDigit)
							{
								builder.Append('%');
								index--;
							}
							break;
					}

					// An empty label sets skipSeparators, so the newlines, spaces and hyphens that
					// follow it are removed.
					if (isText)
					{
						if (!string.IsNullOrEmpty(text))
							builder.Append(DrawingHelper.EncodeInfoString(culture, text, flags));
						else
							skipSeparators = true;
					}
					else if (!DataValues.IsHiddenValue(value))
					{
						builder.Append(format.FormatNumber(value));
					}
				}

				index++;
				if (skipSeparators)
				{
					while ((index < length) && ((mask[index] == '\n') || (mask[index] == ' ') || (mask[index] == '-')))
						index++;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Option1 is checked first and leaves code null. In the other cases code holds the flags
		/// in hexadecimal, so 0x12 gives "12".
		/// </summary>
		internal string GetLicenseStatus(out string code)
		{
			code = null;
			ElementFlags state = this.licenseInfo.GetFeatureFlags();
			int stateValue = (int)state;
			if ((state & ElementFlags.Option1) != 0)
				return "LicExpired";

			if ((state & ElementFlags.Option24) != 0)
			{
				code = stateValue.ToString("X", this.Culture);
				return "LicInvalid";
			}

            code = stateValue.ToString("X", this.Culture);
            return "LicError";
		}

		internal static string GetResourceString(string name)
		{
			// A resource manager is created on every call. The set falls back to parent cultures
			// and is closed once the string has been read.
			ResourceManager n = CreateResourceManager("BratetoStrings", null);
			ResourceSet resourceSet = n.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			string str = resourceSet.GetString(name);
			resourceSet.Close();

			return str;
		}

		internal static string FormatResource(string name, params object[] args)
		{
			// Lookup uses CurrentUICulture while argument formatting uses CurrentCulture.
			return String.Format(Thread.CurrentThread.CurrentCulture, DravoTec.WebForms.Chart.GetResourceString(name), args);
		}

		private string ResolveMask(string key)
		{
			string rm;
			// A key that is missing from the cache falls through to the shared resource set.
			if ((this.cache != null) && ((rm = (string) cache[key]) != null))
			{
				return rm;
			}

			if (Chart.bratetoStringsResourceSet == null)
			{
				this.EnsureBratetoStrings();
			}
			return Chart.bratetoStringsResourceSet.GetString(key);
		}
        #endregion
    }
}
