/*
 * Cell view used by the Table grid rows: it sizes to its content inside a TableRow, draws dark
 * gray centred text, and pads all four sides by 5 dp converted with FENROBEXApplication.DpToPx.
 */
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Views;
using FENROBEX.Mobile.Core;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid.Table
{
	internal class TextViewWithBorder : TextView
	{
		public TextViewWithBorder(Context context) : base(context)
		{
			TableRow.LayoutParams layoutParameters = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent);
			this.LayoutParameters = layoutParameters;

			this.SetTextColor(Color.DarkGray);
			Gravity = GravityFlags.Center;
			var padDistance = FENROBEXApplication.DpToPx(5, true);
			SetPadding(padDistance, padDistance, padDistance, padDistance);
		}
	}
}
