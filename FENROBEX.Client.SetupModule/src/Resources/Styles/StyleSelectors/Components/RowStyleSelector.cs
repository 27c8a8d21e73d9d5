/*
 * Picks alternating row styles for an ItemsControl's item containers. The static constructor
 * merges the module's Styles.xaml into the application resources once. For each container,
 * SelectStyle walks up the visual tree to the owning ItemsControl and reads the container's index.
 * It then looks up the style key for that index in Application.Current.Resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FENROBEX.Client.SetupModule.Resources.Styles.StyleSelectors.Components
{
    public class RowStyleSelector : StyleSelector
    {
        const string EVEN_ROW = "EvenRowStyle";
        const string ODD_ROW = "OddRowStyle";

        static RowStyleSelector()
        {
            LoadResources();
        }

        private static void LoadResources()
        {
            var resDict = new ResourceDictionary();
            var uri = new System.Uri($"/FENROBEX.Client.SetupModule;component/Resources/Styles/Styles.xaml", System.UriKind.Relative);
            resDict.Source = uri;
            // SelectStyle finds the row styles through Application.Current.Resources, which only
            // works after this merge.
            Application.Current.Resources.MergedDictionaries.Add(resDict);
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Even indexes map to OddRowStyle: index 0 gets OddRowStyle, index 1 gets
            // EvenRowStyle, and index 2 gets OddRowStyle again.
            var key = FindAncestor<ItemsControl>(container).ItemContainerGenerator.IndexFromContainer(container) % 2 == 0
                    ? ODD_ROW : EVEN_ROW;
            return Application.Current.Resources[key] as Style;
        }

        public T FindAncestor<T>(DependencyObject obj) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            // When no ancestor of type T is found, the loop ends with parent null, and the cast
            // returns null.
            return (T)parent;
        }
    }
}
