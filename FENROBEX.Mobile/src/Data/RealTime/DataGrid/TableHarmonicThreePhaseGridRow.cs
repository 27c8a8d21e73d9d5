/*
 * Android table-row form of the three-phase harmonic row, with four TextViewWithBorder cells built
 * from the inherited _context. Each setter stores its string and copies it into the matching
 * cell's Text, so the field and the display stay in step.
 */
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Widget;

namespace FENROBEX.Mobile.Data.RealTime.DataGrid
{
	public class TableHarmonicThreePhaseGridRow : TableBaseGridRow
	{
		private string _harmonicNum;
		private string _firstPhase;
		private string _secondPhase;
		private string _thirdPhase;
		private TextView _harmonicNumTxtView;
		private TextView _firstPhaseTxtView;
		private TextView _secondPhaseTxtView;
		private TextView _thirdPhaseTxtView;

		public TableHarmonicThreePhaseGridRow(string harmonicNum, string firstPhase, string secondPhase, string thirdPhase)
		{
			// Views are created first because the setters called at the end of the constructor
			// write to them.
			_harmonicNumTxtView = new TextViewWithBorder(_context);
			_firstPhaseTxtView = new TextViewWithBorder(_context);
			_secondPhaseTxtView = new TextViewWithBorder(_context);
			_thirdPhaseTxtView = new TextViewWithBorder(_context);

			// The AddView order sets the column order: harmonic number, then first, second and
			// third phase.
			AddView(_harmonicNumTxtView);
			AddView(_firstPhaseTxtView);
			AddView(_secondPhaseTxtView);
			AddView(_thirdPhaseTxtView);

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
				_harmonicNumTxtView.Text = _harmonicNum;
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

		public string SecondPhase
		{
			get { return _secondPhase; }
			set
			{
				_secondPhase = value;
				_secondPhaseTxtView.Text = _secondPhase;
			}
		}

		public string ThirdPhase
		{
			get { return _thirdPhase; }
			set
			{
				_thirdPhase = value;
				_thirdPhaseTxtView.Text = _thirdPhase;
			}
		}

		/// <summary>
		/// Leaves the harmonic number cell showing while the three phase cells become empty.
		/// </summary>
		public override void ClearRowData()
		{
			FirstPhase = "";
			SecondPhase = "";
			ThirdPhase = "";
		}
	}
}
