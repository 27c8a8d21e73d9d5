/*
 * Row model for a power factor grid with a phase label and two values, PowerFactor and
 * PowerFactorFund, with each setter passing its name to RaisePropertyChanged.
 */
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class PowerFactorGridRow : BaseGridRow
	{
		private string _powerPhase;
		private string _powerFactor;
		private string _powerFactorFund;

		public PowerFactorGridRow(string powerPhase, string powerFactor, string powerFactorFund)
		{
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
        RaisePropertyChanged("PowerPhase");
      }
		}

		public string PowerFactor
		{
			get { return _powerFactor; }
			set
			{
				_powerFactor = value; 
        RaisePropertyChanged("PowerFactor");
      }
		}

		public string PowerFactorFund
		{
			get { return _powerFactorFund; }
			set
			{
				_powerFactorFund = value; 
        RaisePropertyChanged("PowerFactorFund");
      }
		}

		/// <summary>
		/// Clears both values and keeps PowerPhase as the row label.
		/// </summary>
		public override void ClearRowData()
		{
			PowerFactor = "";
			PowerFactorFund = "";
		}
	}
}
