/*
 * Android table-row form of the phasor row with phase, amplitude and angle cells, whose setters
 * update both the field and the cell text.
 */
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Graphics;
using Android.Widget;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class TablePhasorGridRow : TableBaseGridRow
	{
		private string _phase;
		private string _amp;
		private string _angle;
		private TextView _phaseTextView;
		private TextView _ampTextView;
		private TextView _angleTextView;

		public TablePhasorGridRow(string phase, string amp, string angle, Color phaseColor)
		{
			_phaseTextView = new TextViewWithBorder(_context);
			_ampTextView = new TextViewWithBorder(_context);
			_angleTextView = new TextViewWithBorder(_context);

			// Replaces the dark gray set by TextViewWithBorder for the phase cell only, so the
			// phase label shows in the caller's colour.
			_phaseTextView.SetTextColor(phaseColor);

			AddView(_phaseTextView);
			AddView(_ampTextView);
			AddView(_angleTextView);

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
         _phaseTextView.Text = _phase;
      }
		}

		public string Amp
		{
			get { return _amp; }
			set
			{
				_amp = value;
				_ampTextView.Text = _amp;
			}
		}

		public string Angle
		{
			get { return _angle; }
			set
			{
				_angle = value; 
        _angleTextView.Text = _angle;
      }
		}

		/// <summary>
		/// The coloured phase cell keeps its text; only amplitude and angle are blanked.
		/// </summary>
		public override void ClearRowData()
		{
			Amp = "";
			Angle = "";
		}
	}
}
