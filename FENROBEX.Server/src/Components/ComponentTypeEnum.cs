namespace FENROBEX.Server.Components
{
    /// <summary>
    /// The role a component is given in its GENERAL_COMPONENT_TYPE configuration (a byte); a push
    /// component gets its data pushed to the server instead of fetched.
    /// </summary>
    public enum ComponentTypeEnum : byte
    {
        Push
    }
}
