using System;

using Android.Content;
using Android.Content.Res;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FENROBEX.Mobile.Preferences
{
    /// <summary>
    /// A preference whose value is a whole number picked with a NumberPicker (1 to 1000), kept as an
    /// int under its key; PQNumberPickerPreference and SystemNumberPickerPreference set the number of
    /// PQ and system events asked for per device.
    /// </summary>
    public class NumberPickerPreference : DialogPreference
    {
        const int MIN_VALUE = 1;
        const int MAX_VALUE = 1000;
        const int DEFAULT_VALUE = 100;

        NumberPicker _picker;
        int _value = DEFAULT_VALUE;

        public NumberPickerPreference(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public NumberPickerPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NumberPickerPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = Math.Max(MIN_VALUE, Math.Min(MAX_VALUE, value));
                PersistInt(_value);
                Summary = _value.ToString();
            }
        }

        protected override Java.Lang.Object OnGetDefaultValue(TypedArray a, int index)
        {
            return DEFAULT_VALUE;
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Value = restorePersistedValue ? GetPersistedInt(DEFAULT_VALUE) : (defaultValue as Java.Lang.Integer)?.Value ?? DEFAULT_VALUE;
        }

        protected override View OnCreateDialogView()
        {
            _picker = new NumberPicker(Context)
            {
                MinValue = MIN_VALUE,
                MaxValue = MAX_VALUE,
                WrapSelectorWheel = false,
            };
            return _picker;
        }

        protected override void OnBindDialogView(View view)
        {
            base.OnBindDialogView(view);
            _picker.Value = _value;
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            if (positiveResult)
            {
                Value = _picker.Value;
            }
        }
    }
}
