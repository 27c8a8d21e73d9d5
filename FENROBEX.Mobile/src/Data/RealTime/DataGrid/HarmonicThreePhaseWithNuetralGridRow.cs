/*
 * Extends the three-phase harmonic row with neutral volt and amp values, and its ClearRowData
 * empties both on top of the base's three phase values.
 */
namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class HarmonicThreePhaseWithNuetralGridRow : HarmonicThreePhaseGridRow
	{
		private string _nuetralPhaseVolt;
		private string _nuetralPhaseAmp;

		/// <summary>
		/// The base receives the amp arguments, so FirstPhase to ThirdPhase hold amps; the neutral
		/// fields are set directly, so RaisePropertyChanged is not called for them here.
		/// </summary>
		public HarmonicThreePhaseWithNuetralGridRow(string harmonicNum, string firstPhaseAmp, string secondPhaseAmp,
			string thirdPhaseAmp, string nuetralPhaseAmp, string firstPhaseVolt, string secondPhaseVolt,
			string thirdPhaseVolt, string nuetralPhaseVolt) : base(harmonicNum, firstPhaseAmp, secondPhaseAmp, thirdPhaseAmp)
		{ 
			_nuetralPhaseVolt = nuetralPhaseVolt;
			_nuetralPhaseAmp = nuetralPhaseAmp;
		}

		public string NuetralPhaseVolt
		{
			get { return _nuetralPhaseVolt; }
			set
			{
				_nuetralPhaseVolt = value; 
        RaisePropertyChanged("NuetralPhaseVolt");
      }
		}

		public string NuetralPhaseAmp
		{
			get { return _nuetralPhaseAmp; }
			set
			{
				_nuetralPhaseAmp = value; 
        RaisePropertyChanged("NuetralPhaseAmp");
      }
		}

		public override void ClearRowData()
		{
			base.ClearRowData();
			NuetralPhaseVolt = "";
			NuetralPhaseAmp = "";
		}
	}
}
