/*
 * Android table-row form of the single-phase harmonic row, in which each property setter stores
 * the value and writes it straight into its own TextViewWithBorder cell.
 */
using Android.Widget;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class TableHarmonicSinglePhaseGridRow : TableBaseGridRow
	{
		private string _harmonicNum;
		private string _firstPhase;
		private TextView _harmonicTxtView;
		private TextView _firstPhaseTxtView;

		public TableHarmonicSinglePhaseGridRow(string harmonicNum, string firstPhase)
		{
			// The cells must exist before the setters below run, since each setter writes to its
			// view; the AddView order fixes the columns as harmonic number, then phase.
			_harmonicTxtView = new TextViewWithBorder(_context);
			_firstPhaseTxtView = new TextViewWithBorder(_context);

			AddView(_harmonicTxtView);
			AddView(_firstPhaseTxtView);

			HarmonicNum = harmonicNum;
			FirstPhase = firstPhase;
		}

		public string HarmonicNum
		{
			get { return _harmonicNum; }
			set
			{
				_harmonicNum = value;
				_harmonicTxtView.Text = _harmonicNum;
			}
		}

		public string FirstPhase
		{
			get { return _firstPhase; }
			set
			{
				_firstPhase = value;
				_firstPhaseTxtView.Text = _firstPhase;
			}
		}

		public override void ClearRowData()
		{
			FirstPhase = "";
		}
	}
}
