/*
 * Row model for a three-phase harmonics grid: a harmonic number plus one value per phase, with
 * each setter passing its own name to RaisePropertyChanged.
 */
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class HarmonicThreePhaseGridRow : BaseGridRow
	{
		private string _harmonicNum;
		private string _firstPhase;
		private string _secondPhase;
		private string _thirdPhase;


		/// <summary>
		/// Goes through the setters, so RaisePropertyChanged is called for all four properties
		/// while the row is being built.
		/// </summary>
		public HarmonicThreePhaseGridRow(string harmonicNum, string firstPhase, string secondPhase, string thirdPhase)
		{
			HarmonicNum = harmonicNum;
			FirstPhase = firstPhase;
			SecondPhase = secondPhase;
			ThirdPhase = thirdPhase;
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

		public string SecondPhase
		{
			get { return _secondPhase; }
			set
			{
				_secondPhase = value; 
        RaisePropertyChanged("SecondPhase");
      }
		}

		public string ThirdPhase
		{
			get { return _thirdPhase; }
			set
			{
				_thirdPhase = value; 
        RaisePropertyChanged("ThirdPhase");
      }
		}

		/// <summary>
		/// Keeps HarmonicNum so the row stays labelled after clearing; only the three phase values
		/// become empty.
		/// </summary>
		public override void ClearRowData()
		{
			FirstPhase = "";
			SecondPhase = "";
			ThirdPhase = "";
		}
	}
}
