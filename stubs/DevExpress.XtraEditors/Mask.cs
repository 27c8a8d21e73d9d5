// Stand-in for DevExpress.XtraEditors.Mask (DevExpress 19.1): no registry serves DevExpress and Mono
// has none. A mask decides which text an editor accepts: numbers for a Numeric mask, a date/time
// format for a DateTime mask, a whole-text regular expression for a RegEx mask.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    /// <summary>The mask of a text editor.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MaskProperties
    {
        MaskType maskType;
        string editMask = string.Empty;

        internal event EventHandler Changed;
        void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        public MaskType MaskType { get { return maskType; } set { maskType = value; OnChanged(); } }
        public string EditMask { get { return editMask; } set { editMask = value ?? string.Empty; OnChanged(); } }
        public bool UseMaskAsDisplayFormat { get; set; }

        static CultureInfo CurrentCulture { get { return CultureInfo.CurrentCulture; } }

        public void Assign(MaskProperties source)
        {
            if (source == null) return;
            maskType = source.maskType;
            editMask = source.editMask;
            UseMaskAsDisplayFormat = source.UseMaskAsDisplayFormat;
            OnChanged();
        }

        /// <summary>Whether a numeric mask allows a fraction: a '.' in the mask, or a standard format other than d/n0/f0.</summary>
        bool NumericAllowsFraction
        {
            get
            {
                string m = editMask.Split(';')[0];
                if (m.Length == 0) return true;
                if (m.IndexOf('.') >= 0) return true;
                if (m.IndexOfAny(new[] { '#', '0' }) >= 0 && !char.IsLetter(m[0])) return false;
                return !(m.StartsWith("d", StringComparison.OrdinalIgnoreCase) || m.EndsWith("0", StringComparison.Ordinal));
            }
        }

        /// <summary>Whether a numeric mask allows a sign: its second section (after ';') or a standard format.</summary>
        bool NumericAllowsSign { get { return editMask.Contains(";") || editMask.Length == 0 || char.IsLetter(editMask[0]); } }

        /// <summary>Most digits a '#'/'0' numeric mask allows before the decimal point; 0 means no limit.</summary>
        int NumericIntegerDigits
        {
            get
            {
                string m = editMask.Split(';')[0].Split('.')[0];
                if (m.Length == 0 || char.IsLetter(m[0])) return 0;
                int n = 0;
                foreach (char c in m) if (c == '#' || c == '0') n++;
                return n;
            }
        }

        /// <summary>Whether text typed so far can still become acceptable (used keystroke by keystroke).</summary>
        internal bool IsAcceptablePartial(string text)
        {
            if (string.IsNullOrEmpty(text)) return true;
            switch (maskType)
            {
                case MaskType.Numeric:
                    NumberFormatInfo nf = CurrentCulture.NumberFormat;
                    string pattern = "^" + (NumericAllowsSign ? Regex.Escape(nf.NegativeSign) + "?" : string.Empty)
                        + "\\d*" + (NumericAllowsFraction ? "(" + Regex.Escape(nf.NumberDecimalSeparator) + "\\d*)?" : string.Empty) + "$";
                    if (!Regex.IsMatch(text, pattern)) return false;
                    int digits = NumericIntegerDigits;
                    string integerPart = text.Split(new[] { nf.NumberDecimalSeparator }, StringSplitOptions.None)[0].TrimStart(nf.NegativeSign.ToCharArray());
                    return digits == 0 || integerPart.Length <= digits;
                default:
                    return true;
            }
        }

        /// <summary>Whether the whole text is acceptable under the mask.</summary>
        internal bool IsAcceptable(string text)
        {
            if (string.IsNullOrEmpty(text)) return true;
            switch (maskType)
            {
                case MaskType.Numeric:
                    decimal d;
                    return IsAcceptablePartial(text) && decimal.TryParse(text, NumberStyles.Number, CurrentCulture, out d);
                case MaskType.RegEx:
                case MaskType.Regular:
                    return editMask.Length == 0 || Regex.IsMatch(text, "^(?:" + editMask + ")$");
                case MaskType.DateTime:
                case MaskType.DateTimeAdvancingCaret:
                    DateTime t;
                    return TryParseDateTime(text, out t);
                default:
                    return true;
            }
        }

        /// <summary>Reads a date/time typed under this mask's format, or any date the culture reads.</summary>
        internal bool TryParseDateTime(string text, out DateTime value)
        {
            if (editMask.Length > 0 && DateTime.TryParseExact(text, editMask, CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value)) return true;
            return DateTime.TryParse(text, CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value);
        }

        /// <summary>The text of a value under this mask (numbers and dates take the mask as their format).</summary>
        internal string Format(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            try
            {
                if ((maskType == MaskType.DateTime || maskType == MaskType.DateTimeAdvancingCaret) && value is DateTime && editMask.Length > 0)
                    return ((DateTime)value).ToString(editMask, CurrentCulture);
                if (maskType == MaskType.Numeric && value is IFormattable && editMask.Length > 0 && !(value is DateTime))
                {
                    // A '#' mask writes nothing for zero; the editor still shows the 0.
                    string text = ((IFormattable)value).ToString(editMask, CurrentCulture);
                    return text.Length == 0 ? "0" : text;
                }
            }
            catch (FormatException) { }
            return Convert.ToString(value, CurrentCulture);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>Mask settings built apart from an editor and copied into one with Mask.Assign.</summary>
    public class MaskData : Mask.MaskProperties { }
}
