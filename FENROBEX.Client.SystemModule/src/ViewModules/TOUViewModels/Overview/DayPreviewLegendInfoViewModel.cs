/*
 * Holds one day-preview legend entry: a brush, and a name shown with the fixed prefix "Name - ",
 * for example "Name - Peak".
 */
using System.Windows.Media;
using SystemLocalization = FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    public class DayPreviewLegendInfoViewModel : ViewModelBase
    {
        public string Name { get; private set; }
        public Brush Color { get; private set; }
        public DayPreviewLegendInfoViewModel(string name, Brush color)
        {
            Name = "Name - " + name;
            Color = color;
        }
    }
}
