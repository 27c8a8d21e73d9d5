namespace FENROBEX.Data.Configurations
{
    using FENROBEX.Data.Common.Attributes;
    using FENROBEX.Data.Configurations.Enums;

    public partial class StandardConfigurationMapping
    {
        /// <summary>
        /// The standard parameter for a member, with the value type its [Type] attribute names.
        /// The sources carry no other table of these types, so a member without the attribute
        /// gets FENROBEXType.UNKNOWN.
        /// </summary>
        private static StandardConfiguration GetStandardParameterDetails(StandardConfigurationEnum parameter)
        {
            return new StandardConfiguration(parameter, parameter.GetType<FENROBEXType>());
        }
    }
}
