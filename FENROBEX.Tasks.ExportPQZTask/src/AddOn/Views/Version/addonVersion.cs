/*
 * Reports the add-on's version as a fixed string on every read.
 */
namespace FENROBEX.AddOn.Views.Version 
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version
        {
            get {return "1.0.0.48";}
        }
    }
}
