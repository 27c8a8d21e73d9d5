namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Ordinals are implicit, running from EVE_AND = 0 to EVE_DXDT_NOTBETWEEN = 9; inserting a
    /// member renumbers all later ones.
    /// </summary>
    public enum EventOperator
    {
        /// <summary>
        /// And oparetor with XPrtbMag differential, if value is lower than XPrtbMag then trigger is false  
        /// </summary>
        EVE_AND,

        /// <summary>
        /// Just one of criteria must be true
        /// </summary>
        EVE_OR,

        /// <summary>
        /// Just one of criteria must be true and not both
        /// </summary>
        EVE_XOR,

        /// <summary>
        /// Equal
        /// </summary>
        EVE_EQUAL,

        /// <summary>
        /// Higher
        /// </summary>
        EVE_HIGHER,

        /// <summary>
        /// Lower
        /// </summary>
        EVE_LOWER,

        /// <summary>
        /// Not between
        /// </summary>
        EVE_NOTBETWEEN,



        /// <summary>
        /// Higher with XPrtbMag differential, if value is lower than XPrtbMag then trigger is false
        /// </summary>
        EVE_DXDT_HIGHER,

        /// <summary>
        /// Lower with XPrtbMag differential, if value is lower than XPrtbMag then trigger is false
        /// </summary>
        EVE_DXDT_LOWER,

        /// <summary>
        /// Not between with XPrtbMag differential, if value is lower than XPrtbMag then trigger is false
        /// </summary>
        EVE_DXDT_NOTBETWEEN


    }
}
