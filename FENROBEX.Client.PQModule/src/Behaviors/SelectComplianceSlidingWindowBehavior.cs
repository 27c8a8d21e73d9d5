/*
 * Opens a modal list of aggregated sliding windows when the button is pressed with the left mouse
 * button. The work happens in the preview handler, before the button itself processes the press.
 * The handler hides the button's tooltip, shows ListOfSlidingWindowsView positioned from the
 * button's screen coordinates, and restores the tooltip once the modal dialog has returned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Client.PQModule.ViewModels.Dialogs;
using FENROBEX.Client.PQModule.Views.Dialogs;

namespace FENROBEX.Client.PQModule.Behaviors
{
    /// <summary>
    /// SelectComplianceSlidingWindowBehavior opens the list of aggregated sliding windows when the button is clicked
    /// </summary>
    public class SelectComplianceSlidingWindowBehavior : Behavior<Button>
    {
        private readonly IEventAggregator _eventAggregator;
        public SelectComplianceSlidingWindowBehavior()
        {
            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.MouseDown += AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SlidingWindowViewModule sw = this.AssociatedObject.Tag as SlidingWindowViewModule;

            //Hide tooltip because when the mouse is on the Button, tooltip is still showed 
            ToolTip tooltip = ToolTipService.GetToolTip(this.AssociatedObject) as ToolTip;
            // Hiding and closing both are needed, since an open tooltip would otherwise stay over
            // the dialog.
            if (tooltip != null)
            {
                tooltip.Visibility = Visibility.Collapsed;
                if (tooltip.IsOpen)
                    tooltip.IsOpen = false;
            }

            if (sw != null)
            {
                try
                {
                    // Opens only for a sliding window that is not single and has at least one
                    // aggregated entry. Count() enumerates the sequence to get that number.
                    if (sw.AggregatedSlidingWindows != null && sw.AggregatedSlidingWindows.Count() > 0 && !sw.IsSingleSlidingWindow)
                    {
                        Point loc = this.AssociatedObject.PointToScreen(new Point(0, 0));
                        var viewModel = new ListOfSlidingWindowsViewModel(sw.AggregatedSlidingWindows);
                        ListOfSlidingWindowsView window = new ListOfSlidingWindowsView()
                        {
                            Left = loc.X,
                            Top = loc.Y + 10, // this number 10 is to fix problem at "loc" varibale, if it is without +10,  after the user clicks and moves mouse, Button disappears and this Dialog happens at position where Button is  
                            DataContext = viewModel
                        };
                        // ShowDialog blocks until the dialog closes, so the tooltip restore below
                        // runs afterwards.
                        window.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
                // Visibility is restored only in this branch, that is, only when Tag held a
                // SlidingWindowViewModule.
                if (tooltip != null)
                    tooltip.Visibility = Visibility.Visible;

            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        { }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            base.OnDetaching();
        }
    }
}
