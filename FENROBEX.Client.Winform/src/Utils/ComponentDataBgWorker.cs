// Written from its caller (JobColumnsData.SetComponentStatus; the original file is not in the sources): the
// variable updates a component's data worker hands to a row, by variable name and value.
using System.Collections.Generic;

namespace FENROBEX.Client.Winform.Utils
{
    public class ComponentDataBgWorker
    {
        public class VariableID
        {
            public string Name;
        }

        public class Variable
        {
            private object _Value;
            private bool _HasValue;

            public VariableID VariableID = new VariableID();

            public void SetValue(object value)
            {
                _Value = value;
                _HasValue = true;
            }

            public bool TryGetValue(out object value)
            {
                value = _Value;
                return _HasValue;
            }
        }

        public class VariableUpdate
        {
            public Variable Variable;
        }

        public class VariableUpdateCollection : List<VariableUpdate>
        {
        }
    }
}
