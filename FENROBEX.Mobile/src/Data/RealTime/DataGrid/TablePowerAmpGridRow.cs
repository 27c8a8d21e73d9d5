/*
 * Android table-row form of the power row: four TextViewWithBorder cells for phase, active,
 * reactive and apparent values, with each setter storing its value and writing it to its cell.
 */
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Widget;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class TablePowerAmpGridRow : TableBaseGridRow
	{
		private string _powerPhase;
		private string _active;
		private string _reactive;
		private string _apparent;
		private TextView _apparentTextView;
		private TextView _reactiveTextView;
		private TextView _activeTextView;
		private TextView _powerPhaseTextView;

		public TablePowerAmpGridRow(string phase, string active, string reactive, string apparent)
		{

			// Cells are built before the setters at the end of the constructor, which write into
			// them.
			_powerPhaseTextView = new TextViewWithBorder(_context);
			_activeTextView = new TextViewWithBorder(_context);
			_reactiveTextView = new TextViewWithBorder(_context);
			_apparentTextView = new TextViewWithBorder(_context);

			// Columns follow the AddView order (phase, active, reactive, apparent), not the
			// reversed order in which the view fields are declared.
			AddView(_powerPhaseTextView);
			AddView(_activeTextView);
			AddView(_reactiveTextView);
			AddView(_apparentTextView);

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
        _powerPhaseTextView.Text = _powerPhase;
      }
		}

		public string Active
		{
			get { return _active; }
			set
			{
				_active = value; 
        _activeTextView.Text = _active;
      }
		}

		public string Reactive
		{
			get { return _reactive; }
			set
			{
				_reactive = value; 
        _reactiveTextView.Text = _reactive;
      }
		}

		public string Apparent
		{
			get { return _apparent; }
			set
			{
				_apparent = value; 
        _apparentTextView.Text = _apparent;
      }
		}

		/// <summary>
		/// Keeps the phase cell's text and empties the three power cells.
		/// </summary>
		public override void ClearRowData()
		{
			Active = "";
			Reactive = "";
			Apparent = "";
		}
	}
}
