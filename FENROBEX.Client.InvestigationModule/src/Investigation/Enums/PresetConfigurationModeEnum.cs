/*
 * Selects between a Basic and an Advanced preset configuration mode.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum PresetConfigurationModeEnum {
        Basic,
        Advanced,
    }
}
