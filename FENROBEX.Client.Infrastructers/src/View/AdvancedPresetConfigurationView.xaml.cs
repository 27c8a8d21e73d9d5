/*
 * Code-behind for the advanced preset view that resizes the grid row holding the auxiliary
 * expander. Expanding gives the row a 12-star share and scrolls the auxiliary list back to the
 * top; collapsing returns the row to auto height. Both handlers log and swallow any exception.
 */
using FENROBEX.CommonUI.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENROBEX.Client.Infrastructers.View
{
    /// <summary>
    /// Lógica de interacción para AdvancedPresetConfiguraionView.xaml
    /// </summary>
    public partial class AdvancedPresetConfiguraionView : UserControl
    {
        public AdvancedPresetConfiguraionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// método que añade espacio vertical posterior al Expander para evitar su scroll
        /// </summary>
        private void Auxilary_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AuxilaryRow.Height = new GridLength(12, GridUnitType.Star);
                // The list's first visual child is expected to be a Decorator wrapping a
                // ScrollViewer; if the template differs the casts yield null and scrolling is
                // skipped, and if there is no child the exception is logged below.
                Decorator border = VisualTreeHelper.GetChild(this.AuxilaryList, 0) as Decorator;
                if (border != null)
                {
                    ScrollViewer scrollViewer = border.Child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToVerticalOffset(0);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        /// <summary>
        /// Restaura Configuración previa
        /// </summary>
        private void Auxilary_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AuxilaryRow.Height = new GridLength(1, GridUnitType.Auto);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
