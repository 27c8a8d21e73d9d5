namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Indexes of application tool bar 
    /// </summary>
    public enum ModulesToolBarIndex
    {
        /// <summary>
        /// Explicit values give the toolbar order; for example PQ is 2 and Setup is 7, unlike the
        /// order they are declared in.
        /// </summary>
        Overview = 1,
        System = 5,
        Setup = 7,
        Investigation = 3,
        Schedule = 6,
        PQ = 2,
        Energy = 4
    }
}
