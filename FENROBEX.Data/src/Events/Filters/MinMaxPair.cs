/*
 * Holds an immutable minimum and maximum of any type, which the filters use as one range entry. It
 * prints as "min:max" and compares and hashes by both values.
 */
namespace FENROBEX.Data.Events.Filters
{
    public class MinMaxPair<T>
    {
        private T _minValue;
        private T _maxValue;
        public MinMaxPair(T minValue, T maxValue)
        {
            _maxValue = maxValue;
            _minValue = minValue;
        }
        public T MaxValue
        {
            get { return _maxValue; }
        }
        public T MinValue
        {
            get { return _minValue; }
        }
        public override string ToString()
        {
            return _minValue.ToString() + ":" + MaxValue.ToString();
        }
        public override bool Equals(object obj)
        {
            MinMaxPair<T> pair = obj as MinMaxPair<T>;
            if (pair == null)
                return false;
            // Values are compared with their own Equals, so T's equality decides. A pair is equal
            // only to a MinMaxPair of the same T.
            if (!_minValue.Equals(pair.MinValue))
                return false;
            if (!_maxValue.Equals(pair.MaxValue))
                return false;
            return true;
        }
        public override int GetHashCode()
        {
            return _minValue.GetHashCode() ^ _maxValue.GetHashCode();
        }
    }
}
