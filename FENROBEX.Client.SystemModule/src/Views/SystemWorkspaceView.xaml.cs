using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views {
    /// <summary>
    /// Interaction logic for SystemWorkspaceView.xaml
    /// </summary>
    public partial class SystemWorkspaceView : UserControl {
        /// <summary>
        /// Конструктор визуального компонента рабочей среды приложения
        /// </summary>
		public SystemWorkspaceView() {
            // The XAML is empty, so this only loads an empty control.
            InitializeComponent();
       }
    }
}
