/*
 * Opens a SlidePuzzelGame window as a modal dialog when P, Q and S are held down together while
 * the attached DXWindow has focus. Any exception raised while creating or showing the window is
 * logged and does not propagate.
 */
using System;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.CoreModule.Views;
using FENROBEX.CommonUI.Utils;
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.CoreModule.Behaviors
{
    public class AboutInfoBehaivior : Behavior<DXWindow>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard.IsKeyDown reads the current physical key state, so the three keys must all
            // be down at the moment any key press arrives; pressing them one after another does
            // not open the window.
            if (Keyboard.IsKeyDown(Key.P) && Keyboard.IsKeyDown(Key.Q) && Keyboard.IsKeyDown(Key.S))
            {
                try
                {
                    SlidePuzzelGame newWindow = new SlidePuzzelGame();
                    newWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }

            e.Handled = true;
        }
    }
}
