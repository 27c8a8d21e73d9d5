namespace FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages
{
    /// <summary>
    /// Ways to choose a database file: browse, or pick a detached database from the default or a
    /// custom folder.
    /// </summary>
    public enum FileBasedState
    {
        Browse,
        SelectFromExistDetachedDataBasesInDefaultFolder,
        SelectFromExistDetachedDataBasesInCustomFolder,
        // Names the server and other parts use.
        CustomDirectory,
    }
}
