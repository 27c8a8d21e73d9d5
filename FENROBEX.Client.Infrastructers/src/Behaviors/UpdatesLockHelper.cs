/*
 * Defines an attached boolean property that suspends and resumes data updates on a DevExpress data
 * control. Setting it to true calls BeginDataUpdate. Setting it to false calls EndDataUpdate and,
 * on a TreeListControl, expands the first second-level node whose content is an upload component
 * view model marked as last added. WPF raises the change callback only when the value actually
 * changes, so each Begin/End pair depends on true and false alternating.
 */
using System;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Upload;
using FENROBEX.Data.Common;
 
using System.Windows;

// ReSharper disable once CheckNamespace
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    internal class UpdatesLockHelper
    {
        public static bool GetIsUpdatesLocked(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUpdatesLockedProperty);
        }
        public static void SetIsUpdatesLocked(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUpdatesLockedProperty, value);
        }

        /// <summary>
        /// The default is false, so the first assignment of true begins an update.
        /// </summary>
        public static readonly DependencyProperty IsUpdatesLockedProperty =
            DependencyProperty.RegisterAttached("IsUpdatesLocked", typeof(bool), typeof(UpdatesLockHelper),
                new PropertyMetadata(false, ChangeIsUpdatesLocked));

        /// <summary>
        /// A sender that is not a DataControlBase only stores the value, and no update calls are
        /// made.
        /// </summary>
        private static void ChangeIsUpdatesLocked(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
                if (sender is DataControlBase)
                {
                    if ((bool) e.NewValue)
                    {
                        (sender as DataControlBase).BeginDataUpdate();
                        Console.WriteLine("DXGrid: updates are locked");
                    }
                    else
                    {
                        (sender as DataControlBase).EndDataUpdate();

                        var treeControl = sender as TreeListControl;
                        
                        if (treeControl != null)
                        {
                            var treeView = treeControl.View;
                            // Root nodes are searched in order, and only their direct children are
                            // checked. The first match is expanded, and this flag then breaks both
                            // loops.
                            var noClickRequired = false;
                            if (treeView != null)
                                foreach (TreeListNode rootNodes in treeView.Nodes)
                                {
                                    foreach (TreeListNode nodes in rootNodes.Nodes)
                                    {
                                        var vm = nodes.Content as UploadFilesComponentViewModel;

                                        if (vm != null && vm.IsLastAdded)
                                        {
                                            nodes.ExpandAll();
                                            noClickRequired = true;
                                            break;
                                        }
                                    }
                                    if (noClickRequired)
                                        break;
                                }
                        }

                        Console.WriteLine("DXGrid: updates are unlocked");

                    }
                }
         
        }
    }
}
