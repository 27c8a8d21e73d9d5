namespace FENROBEX.Node.DataCoordinator
{
    /// <summary>
    /// Written for the build: the component name the service passes as the user name of its log
    /// entries, which the other log calls of the part give as "system".
    /// </summary>
    internal static class ComponentNames
    {
        public const string SYSTEM = "system";
    }
}
