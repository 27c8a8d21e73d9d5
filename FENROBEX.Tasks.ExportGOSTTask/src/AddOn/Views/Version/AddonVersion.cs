
/*
 * Reports a fixed add-on version string through the IAddOnVersion interface.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version
        {
            get
            {
                // A literal, so the reported version changes only when this string is edited.
                return "1.0.0.49";
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public AddonVersion()
        {

        }
    }
}
