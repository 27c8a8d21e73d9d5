using System.Collections.Generic;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    public class ucPrefConfigBase : ucConfigBase
    {
        /// <summary>
        /// Hides rather than overrides the base method; a call made through a ucConfigBase
        /// reference skips this wrapper.
        /// </summary>
        public void LoadData()
        {
            base.LoadData();
        }

        /// <summary>
        /// Display the data on the screen from the preferences
        /// </summary>
        /// <remarks></remarks>
        public void ApplyData(List<string> Components)
        {
            base.ApplyData(Components);
        }

        public virtual void DisableButtons()
        {
        }

        public virtual void EnableButtons()
        {
        }
    }
}
