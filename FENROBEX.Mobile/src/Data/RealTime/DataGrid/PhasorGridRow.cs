/*
 * Row model for a phasor grid holding a phase label, an amplitude and an angle, with each setter
 * passing its name to RaisePropertyChanged.
 */
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class PhasorGridRow : BaseGridRow
	{
		private string _phase;
		private string _amp;
		private string _angle;

		public PhasorGridRow(string phase, string amp, string angle)
		{
			Phase = phase;
			Amp = amp;
			Angle = angle;
		}

		public string Phase
		{
			get { return _phase; }
			set
			{
				_phase = value; 
        RaisePropertyChanged("Phase");
      }
		}

		public string Amp
		{
			get { return _amp; }
			set
			{
				_amp = value; 
        RaisePropertyChanged("Amp");
      }
		}

		public string Angle
		{
			get { return _angle; }
			set
			{
				_angle = value; 
        RaisePropertyChanged("Angle");
      }
		}

		/// <summary>
		/// Phase is left as is, so the row keeps its label while its values are blanked.
		/// </summary>
		public override void ClearRowData()
		{
			Amp = "";
			Angle = "";
		}
	}
}
