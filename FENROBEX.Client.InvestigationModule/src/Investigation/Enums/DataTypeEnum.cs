namespace FENROBEX.Client.Investigation.Enums {
    /// <summary>
    /// The kind of data source.
    /// </summary>
    public enum DataTypeEnum {
        Binary,
        Historical,
        // Names the server and other parts use.
        Disturbances
    }
}
