/*
 * Holds one heatmap entry: a double value and an array of doubles. Both are settable, and the
 * array reference is kept exactly as given.
 */
using DevExpress.Xpf.Charts;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class DoubleHeatmapPoint
    {
        private double _value;
        private double[] _data;

        public DoubleHeatmapPoint(double value, double[] data)
        {
            this.Value = value;
            this.Data = data;
        }

        public double Value { get { return this._value; } set { this._value = value; } }
        public double[] Data { get { return this._data; } set { this._data = value; } }
    }
}
