/*
 * Turns chart axis positions into formatted value labels, and turns plotted data objects into axis
 * positions. The range, point count and units come in through the constructor and stay fixed.
 * GetDataObjectAt maps a position linearly onto the range from minimum to maximum and formats the
 * result with the unit-dependent precision.
 */
using System;
using FENROBEX.Translator;
using Mindscape.WpfElements.Charting;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class CustomAxisValueConverter : IAxisValueConverter
    {
        private double _actualMinimum;
        private double _actualMaximum;
        private double _dataCount;
        private string _units;
        readonly ushort DEFAULT_PRECISION = 3;

        private ushort _percision;

        public CustomAxisValueConverter(double actualMinimum, double actualMaximum, double dataCount, string units)
        {
            this._actualMinimum = actualMinimum;
            this._actualMaximum = actualMaximum;
            this._dataCount = dataCount;
            this._units = units;

            // Units that equal the Percentage description use the percentage decimal places; all
            // other units use the general number decimal places.
            _percision = _units == EnumHelper.Description(UnitsEnum.Percentage) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
        }

        public double GetAxisPlotPosition(object o)
        {
            // An array is placed at its length, and an Int32 at its own value. Any other object
            // must be a boxed double for the final unboxing cast to succeed.
            if (o is float[])
            {
                return ((float[])o).Length;
            }
            if (o is double[])
            {
                return ((double[])o).Length;
            }
            if (o is Int32)
            {
                return (Int32)o;
            }

            return (double)o;
        }

        public object GetDataObjectAt(double axisPosition)
        {
            // Example: minimum 0, maximum 200, data count 100 and position 25 give a fraction of
            // 0.25, which maps to 0 + 200 * 0.25 = 50.
            double percentage = axisPosition / _dataCount;

            return NumericFormatUtils.Format(((_actualMaximum - _actualMinimum) * percentage) + _actualMinimum, _units, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), _percision, _actualMaximum);
        }
    }
}
