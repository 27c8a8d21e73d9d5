/*
 * A bindable grid row for a measurement parameter that holds phase, sample, minimum and maximum as
 * strings and raises a property change on each set. It also keeps a float minimum and maximum, set
 * only through explicit getter and setter methods, that start at opposite extremes.
 */
namespace FENROBEX.Mobile.Data.DataGrid
{
    public class MsrPrmGridRow : BaseGridRow
    {
        string _phase;
        string _sample;
        string _min;
        string _max;

        float _maxFloat;
        float _minFloat;

        public MsrPrmGridRow(string phase, string sample, string min, string max): base() 
        {
            Phase = phase;
            Sample = sample;
            Max = max;
            Min = min;

            // float.MinValue is the lowest float, so any finite value is greater than the starting
            // maximum.
            _maxFloat = float.MinValue;
            // Likewise float.MaxValue starts the minimum, so any finite value is smaller.
            _minFloat = float.MaxValue;
        }

        public string Phase
        {
            set
            {
                _phase = value;
                // The name passed must match the property name, or a binding on Phase will not
                // refresh.
                RaisePropertyChanged("Phase");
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
                RaisePropertyChanged("Sample");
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
                RaisePropertyChanged("Max");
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
                RaisePropertyChanged("Min");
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
        /// Only the displayed sample, min and max are blanked. Phase and the float min and max keep
        /// their values.
        /// </summary>
        public override void ClearRowData()
        {
            Sample = "";
            Max = "";
            Min = "";
        }
    }
}
