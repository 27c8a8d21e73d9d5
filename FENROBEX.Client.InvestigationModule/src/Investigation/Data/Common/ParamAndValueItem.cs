/*
 * Plain holder pairing a parameter name with its value, both as strings; both stay settable after
 * construction.
 */
namespace FENROBEX.Client.Investigation.Data.Common
{
    public class ParamAndValueItem
    {
        public string ParameterName { get; set; }
        public string ParamValue { get; set; }

        public ParamAndValueItem(string name, string val)
        {
            ParameterName = name;
            ParamValue = val;
        }
    }

}
