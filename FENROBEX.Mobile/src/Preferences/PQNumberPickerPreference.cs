/*
 * Declares a distinct preference type that adds nothing to NumberPickerPreference; each
 * constructor only forwards its arguments to the base.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;

namespace FENROBEX.Mobile.Preferences
{
    public class PQNumberPickerPreference : NumberPickerPreference
    {
        /// <summary>
        /// The Xamarin.Android runtime calls this when it wraps an existing Java object.
        /// </summary>
        public PQNumberPickerPreference(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PQNumberPickerPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PQNumberPickerPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
