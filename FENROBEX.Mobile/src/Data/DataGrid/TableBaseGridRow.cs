/*
 * Base for rows placed in an Android TableLayout. It builds each row on the application context
 * with a centred wrap-content layout and a shared background drawable, and leaves the data reset
 * to subclasses.
 */
using Android.Content;
using Android.Widget;

using Android;
using Android.App;
using Android.Views;
using Java.Lang;
using Android.Graphics;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace FENROBEX.Mobile.Data.DataGrid
{
    public abstract class TableBaseGridRow : TableRow
    {
        protected Context _context;

        public TableBaseGridRow() : base(Android.App.Application.Context)
        {
            _context = Android.App.Application.Context;

            // This constructor sets only the width to wrap content.
            TableRow.LayoutParams tableRow = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent);
            tableRow.Gravity = GravityFlags.Center;
            LayoutParameters = tableRow;

            // Every row subclass gets the same background drawable.
            SetBackgroundResource(Resource.Drawable.RealTimeGridDataRowDrawable);
        }

        public abstract void ClearRowData();

    }
}
