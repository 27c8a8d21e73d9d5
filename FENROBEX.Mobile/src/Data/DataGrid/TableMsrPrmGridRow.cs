/*
 * Shows a measurement parameter as a TableRow of four bordered text cells: phase, sample, min and
 * max. Each string property setter stores its value and writes it straight into its cell. A
 * separate float minimum and maximum are held alongside, set only through explicit methods, and
 * start at opposite extremes.
 */
using Android.Content;
using Android.Widget;

using Android;
using Android.App;
using Java.Lang;
using Android.Graphics;
using FENROBEX.Mobile.Data.RealTime.DataGrid.Table;
using Android.Content.Res;
using Android.Graphics.Drawables;


namespace FENROBEX.Mobile.Data.DataGrid
{
    public class TableMsrPrmGridRow : TableBaseGridRow
    {
        string _phase;
        string _sample;
        string _min;
        string _max;

        float _maxFloat;
        float _minFloat;

        private TextView _phaseTxtView;
        private TextView _sampleTxtView;
        private TextView _maxTxtView;
        private TextView _minTxtView;

        public TableMsrPrmGridRow(string phase, string sample, string min, string max): base() 
        {
            // The cells must exist before the property setters below run, because each setter
            // writes to its text view.
            _phaseTxtView = new TextViewWithBorder(_context);
            _sampleTxtView = new TextViewWithBorder(_context);
            _minTxtView = new TextViewWithBorder(_context);
            _maxTxtView = new TextViewWithBorder(_context);

            // The order of AddView sets the column order: phase, sample, min, max. Max is assigned
            // before Min below, but the columns are not affected by that.
            this.AddView(_phaseTxtView);
            this.AddView(_sampleTxtView);
            this.AddView(_minTxtView);
            this.AddView(_maxTxtView);


            Phase = phase;
            Sample = sample;
            Max = max;
            Min = min;

            // float.MinValue and float.MaxValue put the starting maximum below, and the starting
            // minimum above, any finite value.
            _maxFloat = float.MinValue;
            _minFloat = float.MaxValue;
        }

        public string Phase
        {
            set
            {
                _phase = value;
                // The text view always shows the same string the property returns.
                _phaseTxtView.Text = _phase;
            }
            get
            {
                return _phase;
            }
        }
        public string Sample
        {
            set
            {
                _sample = value;
                _sampleTxtView.Text = _sample;
            }
            get
            {
                return _sample;
            }
        }
        public string Max
        {
            set
            {
                _max = value;
                _maxTxtView.Text = _max;
            }
            get
            {
                return _max;
            }
        }
        public string Min
        {
            set
            {
                _min = value;
                _minTxtView.Text = _min;
            }
            get
            {
                return _min;
            }
        }

        public float GetMaxFloat()
        {
            return _maxFloat;
        }

        public float GetMinFloat()
        {
            return _minFloat;
        }

        public void SetMaxFloat(float maxFloat)
        {
            _maxFloat = maxFloat;
        }
        
        public void SetMinFloat(float minFloat)
        {
            _minFloat = minFloat;
        }

        /// <summary>
        /// Blanks the three value cells. The phase cell and the float min and max are kept.
        /// </summary>
        public override void ClearRowData()
        {
            Sample = "";
            Max = "";
            Min = "";
        }
    }
}
