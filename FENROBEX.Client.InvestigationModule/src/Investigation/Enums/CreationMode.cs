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
        // Names the server and other parts use.
        InsertNew,
    }
}
