/*
 * Gives the home investigation view model its own tab template, HomeItemTemplate. Every other item
 * gets the shared ItemTemplate, including null, because `is` fails on null; both templates are
 * assigned from markup.
 */
using FENROBEX.Client.Investigation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Selectors {
    public class InvestigationTabTemplateSelector : DataTemplateSelector {
        public DataTemplate HomeItemTemplate {
            get;
            set;
        }
        public DataTemplate ItemTemplate {
            get;
            set;
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is HomeInvestigationViewModel) {
                return HomeItemTemplate;
            }
            return ItemTemplate;
        }
    }
}
