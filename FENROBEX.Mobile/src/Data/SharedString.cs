/*
 * Returns its argument unchanged, including null.
 */
using Android.Widget;

namespace FENROBEX.Mobile.Data
{
    public class SharedString
    {
        public static string ToString(string st) {
            return st;
        }
    }
}
