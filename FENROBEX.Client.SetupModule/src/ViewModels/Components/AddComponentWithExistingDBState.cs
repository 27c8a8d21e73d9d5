/*
 * Names the three steps of adding a component that reuses an existing database.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public enum AddComponentWithExistingDBState
    {
        ChooseDBType,

        SelectDBFromExistingComponents,

        ComponentAdded
    }
}
