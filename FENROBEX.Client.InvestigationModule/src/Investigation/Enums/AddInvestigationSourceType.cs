/*
 * Lists the four ways an investigation can be added.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum AddInvestigationSourceType {
        NewInvestigationWizard,
        DragAndDropFiles,
        LoadSavedInvestigations,
        ImportAction
    }
}
