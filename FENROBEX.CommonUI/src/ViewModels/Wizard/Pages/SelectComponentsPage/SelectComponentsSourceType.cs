namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    /// <summary>
    /// Define componnent source type.
    /// </summary>
    public enum SelectComponentsSourceType
    {
        /// <summary>
        /// Tells the select-components page where its component list comes from.
        /// </summary>
        ComponentTreeItem,
        ServerTreeItem,
        Workspace,
        DataSource
    }
}
