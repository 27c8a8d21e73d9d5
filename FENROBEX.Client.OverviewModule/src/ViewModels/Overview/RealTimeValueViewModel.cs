/*
 * Holds one parameter's live reading for display. Assigning Value formats it through FormatValue
 * into StrValue and Format, using the current Units. While recording, it also appends the number
 * to a rolling window of at most 15 points and recomputes the Min/Max bounds for a chart.
 * StrValue, Status and ToolTip are dependency properties; the other changes are announced through
 * PropertyChanged. Units must be set before Value. Recording is switched by StartRecording,
 * StopRecording or StartStopRecording.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.Windows;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public class RealTimeValueViewModel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under "StrValue", the name of its CLR wrapper, so bindings to StrValue
        /// resolve to this property.
        /// </summary>
        public static readonly DependencyProperty StrProperty = DependencyProperty.Register("StrValue", typeof(string), typeof(RealTimeValueViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(PQZStatus), typeof(RealTimeValueViewModel), new PropertyMetadata(PQZStatus.NotAvailable));
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(string), typeof(RealTimeValueViewModel), new PropertyMetadata(string.Empty));
        private BaseValue _value;
        private const int MAXIMUM_RT_VALUES = 15;

        /// <summary>
        /// X coordinate of the next chart point; it only grows and is reset to 0 (with the points
        /// cleared) when it reaches int.MaxValue.
        /// </summary>
        private int counter;

        private bool _onRecord;

        private OverviewComponentViewModel _parent;

        private string _name = string.Empty;

        /// <summary>
        /// Scratch bounds rebuilt on every added point; the public Min and Max receive the result.
        /// </summary>
        private double _min = double.MaxValue;

        private double _max = double.MinValue;

        /// <summary>
        /// Default chart bounds of -1..1 until the first point is recorded.
        /// </summary>
        public double Min { get; set; } = -1;

        public double Max { get; set; } = 1;

        public RealTimeValueViewModel(MeasurementParameterBase parameter, string parameterName)
        {
            Parameter = parameter;
            ParameterName = parameterName;

            RTValues = new System.Collections.ObjectModel.ObservableCollection<Point>();
            _onRecord = false;
        }

        public MeasurementParameterBase Parameter { get; private set; }

        public string Units { get; set; }

        public string ParameterName
        {
            get
            {
                return _name;
            }
            set
            {
                // PropertyChanged fires only when the name really changes.
                bool raiseEvent = _name != value;
                _name = value; 
                if(raiseEvent)
                {
                    RaisePropertyChanged(nameof(ParameterName));
                }
            }
        }

        public string GetFormattedMinValue()
        {
            return GetFormattedValue(Min);
        }

        /// <summary>
        /// Wraps the double in the same type as the current value, so float readings get the same
        /// formatting path as live ones. It returns empty until a value has been assigned; the
        /// number FormatValue produces is discarded.
        /// </summary>
        public string GetFormattedValue(double value)
        {
            // This function is used for the min/max value ONLY
            // i.e. not for regular RT values!
            string strVal = string.Empty;

            try
            {
                double d = 0;
                BaseValue minMaxVal = null;

                if (_value == null)
                    return strVal;
                
                if (_value.Type == FENROBEXType.FENROBEX_FLOAT)
                    minMaxVal = new FENROBEXValue<float>((float)value, FENROBEXType.FENROBEX_FLOAT);
                else
                    minMaxVal = new FENROBEXValue<double>(value, FENROBEXType.FENROBEX_DOUBLE);

                FormatValue(ref d, ref strVal, minMaxVal);
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
            return strVal;
        }

        public string GetFormattedMaxValue()
        {
            return GetFormattedValue(Max);
        }

        /// <summary>
        /// NotAvailable and FlickerCalculationWasNotOK show the parameter name as tooltip; every
        /// other status shows its description.
        /// </summary>
        public void SetValueStatus(PQZStatus status)
        {
            Status = status;
            switch (status)
            {
                case PQZStatus.NotAvailable:
                case PQZStatus.FlickerCalculationWasNotOK:
                    ToolTip = ParameterName;
                    break;
                default:
                    ToolTip = status.Description();
                    break;
            }
        }

        public string Format { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Point> RTValues { get; set; }

        public BaseValue Value
        {
            get { return _value; }
            set
            {
                try
                {
                    _value = value;

                    // A missing value only clears the text. No point is recorded, and Format and
                    // PropertyChanged are left as they were.
                    if (_value == null || _value is NoValue)
                    {
                        StrValue = string.Empty;
                        return;
                    }

                    // Starts as NaN so that, when FormatValue does not set a number (e.g. a NaN
                    // float or an unhandled type), the recorded point is NaN and is skipped by the
                    // bounds calculation.
                    double d = double.NaN;
                    string strValue = string.Empty;

                    BaseValue bv = _value;
                    
                    // format value
                    FormatValue(
                        ref d,
                        ref strValue,
                        bv);

                    StrValue = strValue;

                    if (_onRecord)
                        AddRTValue(d);

                    if (string.IsNullOrEmpty(Units))
                    {
                        Format = "{V}";
                    }
                    else
                    {
                        // E.g. Units "V" gives "{V} V"; the binding side fills in the value.
                        Format = "{V} " + Units;
                    }

                    // StrValue already notifies bindings as a dependency property; this also
                    // informs PropertyChanged listeners.
                    RaisePropertyChanged(nameof(StrValue));
                    RaisePropertyChanged("Format");
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        /// <summary>
        /// Produces both the text and the numeric value used for the chart, choosing decimal places
        /// by type and units.
        /// </summary>
        void FormatValue(ref double rtVal, ref string strValue, BaseValue bv)
        {
            // If this is a PF exception
            if (MeasurementParameterTranslationExtentsion.IsPFParameter(Parameter))
            {
                switch (bv.Type)
                {
                    case FENROBEXType.FENROBEX_FLOAT:
                        var val = (FENROBEXValue<float>)bv;
                        if (val.Value < 0)
                            rtVal = -1 * val.Value;
                        else
                            rtVal = val.Value;
                        strValue = NumericFormatUtils.Format(
                            rtVal,
                            Units,
                            LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                            LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        break;
                    default:
                        break;
                }

                RaisePropertyChanged(nameof(Units));
                return;
            }

            switch (bv.Type)
            {
                case FENROBEXType.FENROBEX_FLOAT:
                    var v1 = (FENROBEXValue<float>)bv;
                    // A NaN float yields empty text and leaves rtVal as the caller set it.
                    if (float.IsNaN(v1.Value))
                        strValue = string.Empty;
                    else
                    {

                        rtVal = v1.Value;

                        // Percent units use the percentage decimal setting; all other units use
                        // the general number setting.
                        if (Units == "%")
                        {
                            strValue = NumericFormatUtils.Format(
                                rtVal,
                                Units,
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), 
                                LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
                        }
                        else
                        {
                            strValue = NumericFormatUtils.Format(
                                rtVal, 
                                Units,
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), 
                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                        }
                    }
                    break;
                case FENROBEXType.FENROBEX_DOUBLE:
                    var v2 = (FENROBEXValue<double>)bv;
                    // Unlike the float case, rtVal is assigned before the NaN test, so a NaN
                    // double reaches the chart as NaN.
                    rtVal = v2.Value;
                    if (double.IsNaN(v2.Value))
                        strValue = string.Empty;
                    else
                    {
                        if (Units == "%")
                        {
                            strValue = NumericFormatUtils.Format(
                                rtVal,
                                Units,
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                        }
                        else
                        {
                            strValue = NumericFormatUtils.Format(
                                rtVal,
                                Units,
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

                        }
                    }
                    break;
                case FENROBEXType.FENROBEX_BYTE:
                    var v3 = (FENROBEXValue<byte>)bv;
                    rtVal = v3.Value;
                    strValue = v3.ToString();
                    break;
                default:
                    strValue = bv.ToString();
                    break;
            }
        }

        /// <summary>
        /// Appends a point, trims the window to MAXIMUM_RT_VALUES by dropping the oldest, and
        /// recomputes the bounds over the remaining points, ignoring NaN. Any exception is
        /// swallowed silently.
        /// </summary>
        private void AddRTValue(double value)
        {
            try
            {
                if (counter == int.MaxValue)
                {
                    RTValues.Clear();
                    counter = 0;
                }

                RTValues.Add(new Point(counter++, value));

                if (RTValues.Count > MAXIMUM_RT_VALUES)
                    RTValues.RemoveAt(0);

                _min = double.MaxValue;
                _max = double.MinValue;

                for (int i = 0; i < RTValues.Count; i++)
                {
                    if (double.IsNaN(RTValues[i].Y))
                        continue;

                    _min = RTValues[i].Y < _min ? RTValues[i].Y : _min;
                    _max = RTValues[i].Y > _max ? RTValues[i].Y : _max;
                }

                // A flat window is widened by half its magnitude each way, e.g. all readings 10
                // gives bounds 5..15, so the chart has a visible range.
                if (Math.Abs(_max - _min) < 0.00001)
                {
                    double diff = Math.Abs(_max);
                    _max += diff / 2;
                    _min -= diff / 2;
                }

                if (double.IsNaN(_min))
                    _min = -1;
                if (double.IsNaN(_max))
                    _max = 1;

                // Min and Max are plain properties, so the explicit notifications are what update
                // their bindings.
                Min = _min;
                Max = _max;

                RaisePropertyChanged(nameof(Min));
                RaisePropertyChanged(nameof(Max));
            }
            catch (Exception)
            {
            }
        }

        #region Dependencies

        public string StrValue
        {
            get => (string)GetValue(StrProperty);
            set => SetValue(StrProperty, value);
        }

        public PQZStatus Status
        {
            get => (PQZStatus)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        /// <summary>
        /// Clears the window in both directions. The counter and scratch bounds are kept, so x
        /// coordinates keep rising across recording sessions.
        /// </summary>
        internal void StartStopRecording(bool value)
        {
            RTValues.Clear();
            _onRecord = value;
        }

        public string ToolTip
        {
            get => (string)GetValue(ToolTipProperty);
            set => SetValue(ToolTipProperty, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// Unlike StartStopRecording(true), any points left from before are not cleared.
        /// </summary>
        public void StartRecording()
        {
            _onRecord = true;
        }

        /// <summary>
        /// The public Min and Max keep their last values; only the window and scratch bounds are
        /// reset.
        /// </summary>
        public void StopRecording()
        {
            _onRecord = false;
            _max = double.MinValue;
            _min = double.MaxValue;
            RTValues.Clear();
        }
    }
}
