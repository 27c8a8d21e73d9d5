namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Hierarchy level written to a component's HierarcyLevel configuration (one byte); the client marks the
    /// components it builds from uploaded files as Investigation.
    /// </summary>
    public enum HierarchyLevel : byte
    {
        Investigation
    }
}
