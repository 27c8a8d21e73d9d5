/*
 * Names eight states of the add-component wizard, from choosing a component type to
 * ComponentAdded, plus create-mode and database-source choices.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public enum AddComponentWizardState
    {
        ChooseComponentType,

        ChooseUnitType,

        ComponentConfiguration,

        VirtualConfiguration,

        ComponentAdded,

        ChooseTheCreateComponentMode,

        ChooseServerBasedDB,

        ChooseDBFile
    }
}
