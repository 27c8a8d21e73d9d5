/*
 * Row model for a per-phase power grid holding the phase label and the active, reactive and
 * apparent values; each setter, including those called by the constructor, passes its property
 * name to RaisePropertyChanged.
 */
using FENROBEX.Mobile.Data.DataGrid;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class PowerAmpGridRow : BaseGridRow
	{
		private string _powerPhase;
		private string _active;
		private string _reactive;
		private string _apparent;

		public PowerAmpGridRow(string phase, string active, string reactive, string apparent)
		{
			PowerPhase = phase;
			Active = active;
			Reactive = reactive;
			Apparent = apparent;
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

		public string Active
		{
			get { return _active; }
			set
			{
				_active = value; 
        RaisePropertyChanged("Active");
      }
		}

		public string Reactive
		{
			get { return _reactive; }
			set
			{
				_reactive = value; 
        RaisePropertyChanged("Reactive");
      }
		}

		public string Apparent
		{
			get { return _apparent; }
			set
			{
				_apparent = value; 
        RaisePropertyChanged("Apparent");
      }
		}

		/// <summary>
		/// Empties the three power values but keeps PowerPhase, so the row stays identifiable.
		/// </summary>
		public override void ClearRowData()
		{
			Active = "";
			Reactive = "";
			Apparent = "";
		}
	}
}
