/*
 * Pairs one historical parameter with a single float reading. Both can be replaced after
 * construction, and the property named Columns returns the parameter.
 */
namespace FENROBEX.Server.DataBase.Data
{
    class ParameterAndData
    {
        MappingHistoricalParameter _parameter;
        float _value;

        public ParameterAndData(MappingHistoricalParameter parameter,float value)
        {
            _parameter = parameter;
            _value = value;
        }

        public MappingHistoricalParameter Columns
        {
            get { return _parameter; }
            set { _parameter = value; }

        }
        public float Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
