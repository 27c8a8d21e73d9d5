/*
 * Row model for a single-phase harmonics grid holding a harmonic number and one phase value; each
 * setter passes its property name to RaisePropertyChanged, including the setter calls made during
 * construction.
 */
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class HarmonicSinglePhaseGridRow : BaseGridRow
	{
		private string _harmonicNum;
		private string _firstPhase;


		public HarmonicSinglePhaseGridRow(string harmonicNum,string firstPhase)
		{
			HarmonicNum = harmonicNum;
			FirstPhase = firstPhase;
		}

		public string HarmonicNum
		{
			get { return _harmonicNum; }
			set
			{
				_harmonicNum = value; 
        RaisePropertyChanged("HarmonicNum");
      }
		}

		public string FirstPhase
		{
			get { return _firstPhase; }
			set
			{
				_firstPhase = value; 
        RaisePropertyChanged("FirstPhase");
      }
		}

		/// <summary>
		/// Blanks only the value, keeping the harmonic number as the row label.
		/// </summary>
		public override void ClearRowData()
		{
			FirstPhase = "";
		}
	}
}
