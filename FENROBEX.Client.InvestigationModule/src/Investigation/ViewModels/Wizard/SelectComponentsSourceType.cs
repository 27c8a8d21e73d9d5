/*
 * Source kinds for component selection: component tree, server tree, workspace, data source.
 */
namespace FENROBEX.Client.Investigation.ViewModels.Wizard {
    public enum SelectComponentsSourceType {
        ComponentTreeItem,
        ServerTreeItem,
        Workspace,
        DataSource
    }
}
