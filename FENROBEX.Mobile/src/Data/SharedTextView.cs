/*
 * Wraps one TextView reference, which is set once in the constructor.
 */
using Android.Widget;

namespace FENROBEX.Mobile.Data
{
    public class SharedTextView
    {
        public TextView UITextView { get; private set; }

        public SharedTextView(TextView sharedTextView)
        {
            UITextView = sharedTextView;
        }
    }
}
