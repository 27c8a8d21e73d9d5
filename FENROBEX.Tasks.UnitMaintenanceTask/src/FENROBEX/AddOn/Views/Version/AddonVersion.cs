using FENROBEX.AddOn.Views.Version;
namespace FENROBEX.AddOn.Views.Version
{
    /// <summary>
    /// This is the class that tells this AddOn adoption layer version to the system so that a pipeline can
    /// be build between two compatible adoption adapter layers.
    /// </summary>
    public class AddonVersion : IAddOnVersion
    { 
        /// <summary>
        /// The returned mayor, minor, build and revision version...
        /// </summary>
        public string Version
        {
            get
            {
                // Must match the version expected by the adapter layer on the other side of the
                // pipeline, or no pipeline is built.
                return "1.0.0.25";
            }
        }
    } 
}
