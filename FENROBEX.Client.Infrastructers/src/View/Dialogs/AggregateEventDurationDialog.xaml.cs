/*
 * Code-behind for a WPF dialog that does nothing beyond loading its XAML markup in the
 * constructor, through InitializeComponent.
 */
using System.Windows;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for AggregateEventDurationDialog.xaml
    /// </summary>
    public partial class AggregateEventDurationDialog
    {

        public AggregateEventDurationDialog()
        {
            InitializeComponent();
        }


    }
}
