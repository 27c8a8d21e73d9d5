using FENROBEX.Data.Configurations.Enums;
using FENROBEX.G4.Json.Enums;

namespace FENROBEX.G4.Json
{
    /// <summary>
    /// Json parameter simple format
    /// </summary>
    /// This parameter is in simple format and doesn't hold much details
    public class JsonParameterBase
    {
        /// <summary>
        /// Gets or sets the parameter type.
        /// </summary>
        /// <value>
        /// The parameter type.
        /// </value>
        public JsonParameterType JParameterType { get; set; }

        /// <summary>
        /// Gets or sets the Param_STR.
        /// </summary>
        /// <value>
        /// The param_ STR.
        /// </value>
        public string Name { get; set; }


        /// <summary>
        /// Gets or sets the Code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        /// <value>
        /// The type of the parameter.
        /// </value>
        public FENROBEXType ParameterType { get; set; }
    }
}
