using System.Windows;

namespace FENROBEX.CommonUI.Utils
{
    public static class LogicalTreeExtensions
    {
        /// <summary>
        /// Walks up the logical tree one parent at a time and returns the nearest ancestor of type
        /// T, or null when the root is reached without a match.
        /// </summary>
        public static T FindLogicalParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = LogicalTreeHelper.GetParent(child);
            if (parentObject == null) return null;

            T parent = parentObject as T;
            return parent ?? parentObject.FindLogicalParent<T>();
        }
    }
}
