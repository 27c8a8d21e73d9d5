namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Enumerates the attributes of the parameter,
    /// within the value.
    /// </summary>
    public enum ParameterAttribute
    {
        /// <summary>
        /// None is 4, not 0, so an unassigned attribute reads as Min.
        /// </summary>
        Min,
        Max,
        Avg,
        Base,
        None,
    }
}
