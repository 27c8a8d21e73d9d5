/*
 * Filter-kind codes stored in a byte, numbered 0 to 15 by position.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public enum ObjectFilterType : byte
    {
        /// <summary>
        /// Pinned to 0, so an unset field reads as ConfigurationOnly, not NoFilter (2).
        /// </summary>
        ConfigurationOnly = 0,
        ConfigurationAndValue,
        NoFilter,
        ObjectAndSubObjects,
        // Names the server and other parts use.
        HasConfigurationParam,
        HasConfigurationParamWithValue,
        ByConfigurationAndValue,
        ObjectsWithConfiguration,
        ListOfAllObjectConfigurations,
        KeyAsKeys,
        TypeIDs,
        Components,
        All,
        FilterByOwnerType,
        FilterSelected,
        UseFilter
    }
}
