/*
 * Pairs a parameter name with a table name, and prints both joined by a dashed separator.
 */
using System;

namespace FENROBEX.Node.Common.Data {
    public class SupportedParameter {
        public String ParameterName;
        public String ParameterTable;
        public override string ToString() {
            return
                ParameterName + " ----- " + ParameterTable;
        }
    }
}
