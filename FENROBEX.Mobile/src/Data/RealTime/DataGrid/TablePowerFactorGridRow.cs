/*
 * Android table-row form of the power factor row, holding three TextViewWithBorder cells whose
 * text each setter keeps equal to the stored field.
 */
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Widget;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class TablePowerFactorGridRow : TableBaseGridRow
	{
		private string _powerPhase;
		private string _powerFactor;
		private string _powerFactorFund;
		private TextView _powerPhaseTextView;
		private TextView _powerFactorFundTextView;
		private TextView _powerFactorTextView;

		public TablePowerFactorGridRow(string powerPhase, string powerFactor, string powerFactorFund)
		{
			// The views must exist before the setters at the end run, because each setter writes
			// to its view.
			_powerPhaseTextView = new TextViewWithBorder(_context);
			_powerFactorTextView = new TextViewWithBorder(_context);
			_powerFactorFundTextView = new TextViewWithBorder(_context);

			// The AddView order gives the columns phase, PowerFactor, PowerFactorFund, whatever
			// order the fields are declared in.
			AddView(_powerPhaseTextView);
			AddView(_powerFactorTextView);
			AddView(_powerFactorFundTextView);

			PowerPhase = powerPhase;
			PowerFactor = powerFactor;
			PowerFactorFund = powerFactorFund;
		}

		public string PowerPhase
		{
			get { return _powerPhase; }
			set
			{
				_powerPhase = value; 
        _powerPhaseTextView.Text = _powerPhase;
      }
		}

		public string PowerFactor
		{
			get { return _powerFactor; }
			set
			{
				_powerFactor = value; 
				_powerFactorTextView.Text = _powerFactor;
			}
		}

		public string PowerFactorFund
		{
			get { return _powerFactorFund; }
			set
			{
				_powerFactorFund = value; 
				_powerFactorFundTextView.Text = _powerFactorFund;
			}
		}

		/// <summary>
		/// Keeps the phase label cell and blanks both factor cells.
		/// </summary>
		public override void ClearRowData()
		{
			PowerFactor = "";
			PowerFactorFund = "";
		}
	}
}
