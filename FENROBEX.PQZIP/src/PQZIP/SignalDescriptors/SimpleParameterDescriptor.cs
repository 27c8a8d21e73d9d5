/*
 * Signal descriptor that lists a type for each simple parameter in a dictionary keyed by int,
 * created empty in the constructor.
 */
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    class SimpleParameterDescriptor : SignalDescriptor
    {
        public const byte NUMBER_OF_PARAMETERS_LENGTH = 2;
        public const byte PARAMETER_TYPE_LENGTH = 1;

        private Dictionary<int, PQZIPEnumerations.SimpleParameterType> _ParameterTypes;
        /// <summary>
        /// This count is kept apart from the dictionary, so nothing here keeps it equal to
        /// ParameterTypes.Count.
        /// </summary>
        public ushort NumberOfParameters;
        public Dictionary<int, PQZIPEnumerations.SimpleParameterType> ParameterTypes { get { return _ParameterTypes; } }
        public SimpleParameterDescriptor()
            :base()
        {
            _ParameterTypes = new Dictionary<int, PQZIPEnumerations.SimpleParameterType>();
        }
    }
}
