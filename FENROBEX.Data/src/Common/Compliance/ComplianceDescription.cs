/*
 * Holds a compliance code and its name, both set once by the constructor and read-only outside the
 * class.
 */
namespace FENROBEX.Data.Common.Compliance
{
    public class ComplianceDescription
    {
        public ComplianceDescription(string code, string name)
        {
            ComplianceName = name;
            ComplianceCode = code;
        }

        public string ComplianceName { get; private set; }
        public string ComplianceCode { get; private set; }
    }
}
