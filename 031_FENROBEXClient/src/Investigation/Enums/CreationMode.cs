namespace FENROBEX.Client.Investigation.Enums {
    /// <summary>
    /// How an investigation, view or chart was created.
    /// </summary>
    public enum CreationMode {
        Regular,
        LoadFromWorkspace,
        Import,
        DragAndDrop,
        Clone,
    }
}
