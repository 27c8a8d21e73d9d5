/*
 * View model for a GeographicCoordinates parameter whose value is a list of doubles: latitude at
 * index 0, longitude at index 1, with NaN marking a missing half. Latitude and Longitude are bound
 * as text. Each setter keeps the raw text, parses it, and rebuilds the stored list through the
 * private SetValue. That raises an error update unless both halves are present and in range, or
 * both are absent. GetValue reads one half back for the initial text. ValidateInput replaces the
 * base null check with numeric and range messages for the two text properties.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class GeographicCoordinatesConfigurationViewModel : ConfigurationParameterViewModel
    {
        private const int LATITUDE_INDEX = 0;
        private const int LONGTUDE_INDEX = 1;

        public GeographicCoordinatesConfigurationViewModel(IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false) : base(paramValue, shouldChangedBeIgnored, false)
        {
            // Runs after the base constructor has loaded _value. A missing list or a NaN half
            // leaves the text null.
            _latitude = GetValue(LATITUDE_INDEX)?.ToString();
            _longitude = GetValue(LONGTUDE_INDEX)?.ToString();
        }
        public bool IsLatitudeChanged { get; set; }
        public bool IsLongitudeChanged { get; set; }


        private string _latitude;
        public string Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                // Parsing uses the current culture. Text that is empty or does not parse stores
                // NaN for that half.
                if (double.TryParse(value, out var result))
                {
                    SetValue(LATITUDE_INDEX, result);
                }
                else
                {
                    SetValue(LATITUDE_INDEX, null);
                }
                // Set on every assignment, even to the same text. The base IsChanged is set only
                // when a complete, in-range pair is stored.
                IsLatitudeChanged = true;
                RaisePropertyChanged(nameof(IsLatitudeChanged));
            }
        }

        private string _longitude;
        public string Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                if (double.TryParse(value, out var result))
                {
                    SetValue(LONGTUDE_INDEX, result);
                }
                else
                {
                    SetValue(LONGTUDE_INDEX, null);
                }
                IsLongitudeChanged = true;
                RaisePropertyChanged(nameof(IsLongitudeChanged));
            }
        }
                
        private double? GetValue(int index)
        {
            if (_value != null)
            {
                var genValue = _value as FENROBEXValue<ListValuesContainer<double>>;
                if (genValue == null)
                {
                    return null;
                }
                if (genValue.Value == null)
                {
                    return null;
                }

                List<double> values = new List<double>(genValue.Value);
                // At least two entries are needed to read index 1; a shorter list yields null for
                // both halves.
                if (values.Count > 1)
                {
                    if (double.IsNaN(values[index]))
                    {
                        return null;
                    }
                    return values[index];
                }


            }

            return null;
        }
        /// <summary>
        /// Always stores a new list inside a new FENROBEXValue instead of editing the old one.
        /// Example: for stored [10, NaN], setting Longitude to "20" gives [10, 20]; both halves are
        /// in range, so IsChanged is set and a normal update fires. "200" would fire an error
        /// update instead. Clearing Latitude on [10, 20] gives [NaN, 20] and an error update.
        /// </summary>
        private void SetValue(int index, double? value)
        {
            List<double> values;
            if (value == null)
            {
                if (_value is FENROBEXValue<ListValuesContainer<double>>)
                {
                    values = new List<double>((_value as FENROBEXValue<ListValuesContainer<double>>).Value);
                    values[index] = double.NaN;
                }
                else
                {
                    values = new List<double>(2);
                    values.Add(double.NaN);
                    values.Add(double.NaN);
                }
                _value = new FENROBEXValue<ListValuesContainer<double>>(new ListValuesContainer<double>(values), FENROBEXType.GeographicCoordinates);
                // Both halves empty counts as a cleared value and is reported as a normal update.
                if (double.IsNaN(values[0]) && double.IsNaN(values[1]))
                {
                    FireUpdateValue(_value);
                }
                else
                {
                    FireErrorUpdateValue(_value);
                }
            }
            else
            {
                // With no stored pair, the other half is NaN, so setting one half always raises an
                // error update.
                if (_value == null || _value is NoValue)
                {
                    values = new List<double>(2);
                    values.Add(double.NaN);
                    values.Add(double.NaN);
                    values[index] = value.Value;
                    _value = new FENROBEXValue<ListValuesContainer<double>>(new ListValuesContainer<double>(values), FENROBEXType.GeographicCoordinates);
                    FireErrorUpdateValue(_value);
                }
                else
                {
                    var genValue = _value as FENROBEXValue<ListValuesContainer<double>>;
                    if (genValue == null)
                    {
                        // A stored value of another shape is left untouched, and no event fires.
                        return;
                    }
                    if (genValue.Value == null)
                    {
                        return;
                    }

                    values = new List<double>(genValue.Value);
                    if (values.Count > 1)
                    {
                        values[index] = value.Value;
                        _value = new FENROBEXValue<ListValuesContainer<double>>(new ListValuesContainer<double>(values), FENROBEXType.GeographicCoordinates);
                        if (double.IsNaN(values[LATITUDE_INDEX]) == false && double.IsNaN(values[LONGTUDE_INDEX]) == false)
                        {
                            if (IsCoordinatesInValidRange(values[LATITUDE_INDEX], true) && IsCoordinatesInValidRange(values[LONGTUDE_INDEX], false))
                            {
                                IsChanged = true;
                                RaisePropertyChanged(() => IsChanged);
                                FireUpdateValue(_value);
                            }
                            else
                            {
                                FireErrorUpdateValue(_value);
                            }
                        }
                        else
                        {
                            FireErrorUpdateValue(_value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only the two text columns are checked, so the base null-check message for Value never
        /// appears for this parameter.
        /// </summary>
        protected override string ValidateInput(string columnName)
        {
            if (columnName == nameof(Latitude))
            {
                return ValidateLatitudeLongitude(Latitude, true);
            }
            if (columnName == nameof(Longitude))
            {
                return ValidateLatitudeLongitude(Longitude, false);
            }
            return null;
        }
        private string ValidateLatitudeLongitude(string stringVal, bool isLatitude)
        {
            // Empty text is accepted, so a half can be cleared without an error message.
            if (string.IsNullOrEmpty(stringVal))
            {
                return null;
            }
            if (double.TryParse(stringVal, out var result))
            {
                if (IsCoordinatesInValidRange(result, isLatitude) == false)
                {
                    if (isLatitude)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_LatitudeNotInRange", "A latitude should be in range ±90°");
                    }
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_LongitudeNotInRange", "A longitude should be in range ±180°");
                }
            }
            else
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
            }

            return null;
        }

        /// <summary>
        /// Bounds are inclusive: 90 and -180 are valid, 90.0001 is not.
        /// </summary>
        private bool IsCoordinatesInValidRange(double val, bool isLatitude)
        {
            if (isLatitude)
            {
                if (val > 90 || val < -90)
                {
                    return false;
                }
            }
            else if (val > 180 || val < -180)
            {
                return false;
            }

            return true;
        }
    }
}
