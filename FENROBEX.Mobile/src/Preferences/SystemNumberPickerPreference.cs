/*
 * Declares another subclass of NumberPickerPreference with no members of its own, so it behaves
 * like the base wherever it is used.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;

namespace FENROBEX.Mobile.Preferences
{
    public class SystemNumberPickerPreference : NumberPickerPreference
    {
        public SystemNumberPickerPreference(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Used when the preference is inflated from XML attributes.
        /// </summary>
        public SystemNumberPickerPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SystemNumberPickerPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
