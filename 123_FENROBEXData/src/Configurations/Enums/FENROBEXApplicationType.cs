namespace FENROBEX.Data.Configurations.Enums
{
    public enum FENROBEXApplicationType : int
    {
        /// <summary>
        /// Scada = 0 and Push = 1 by ordinal.
        /// </summary>
        Scada,  
        Push
    }
}
