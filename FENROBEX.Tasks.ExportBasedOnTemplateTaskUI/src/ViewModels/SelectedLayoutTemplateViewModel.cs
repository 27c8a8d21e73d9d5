/*
 * Holds the chosen layout template, using its file name as the display name and keeping its XML
 * text. FireChanges re-raises the DisplayName notification so bindings refresh.
 */
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    public class SelectedLayoutTemplateViewModel : BaseNamedViewModel
    {
        public SelectedLayoutTemplateViewModel(string fileName, string wordTempateXML) : base(fileName)
        {
            LayoutTempateXML = wordTempateXML;
        }

        public string LayoutTempateXML { get; private set; }

        public void FireChanges()
        {
            RaisePropertyChanged("DisplayName");
        }
    }
}
