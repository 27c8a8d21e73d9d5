using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.CoreModule.Behaviors
{
    /// <summary>
    /// Enables auto tab functionality to the TextBox and 
    /// selects all characters when receive the keyboard focus.
    /// </summary>
    public class AutoTabTextBoxBehaivior : Behavior<TextBox>
    {
        /// <summary>
        /// Gets or sets the flag if select all characters
        /// when textbox receives the keyboard focus.
        /// </summary>
        public bool SelectOnFocus
        {
            get { return (bool)GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
        }

        public static readonly DependencyProperty SelectOnFocusProperty =
            DependencyProperty.Register("SelectOnFocus", typeof(bool), typeof(AutoTabTextBoxBehaivior), new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets the flag if move focus to the next
        /// control when textbox has characters count equal 
        /// to maxlength.
        /// </summary>
        public bool AutoTab
        {
            get { return (bool)GetValue(AutoTabProperty); }
            set { SetValue(AutoTabProperty, value); }
        }

        public static readonly DependencyProperty AutoTabProperty =
            DependencyProperty.Register("AutoTab", typeof(bool), typeof(AutoTabTextBoxBehaivior), new UIPropertyMetadata(false));

        protected override void OnAttached()
        {
            AssociatedObject.PreviewGotKeyboardFocus += (s, e) =>
            {
                if (SelectOnFocus)
                {
                    // Selection is deferred to ContextIdle so it runs after the focus change and
                    // any mouse click have finished. Otherwise those would reset the selection.
                    Action action = new Action(() => 
                    {
                        try { AssociatedObject.SelectAll(); }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    });

                    AssociatedObject.Dispatcher.BeginInvoke(action,DispatcherPriority.ContextIdle);
                }
            };

            AssociatedObject.TextChanged += (s, e) =>
            {
                // Focus moves only when the box is full and the caret is at the end, so editing in
                // the middle of a full box does not jump away.
                if (AutoTab && AssociatedObject.Text.Length == AssociatedObject.MaxLength &&
                    AssociatedObject.SelectionStart == AssociatedObject.MaxLength)
                {
                    AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            };
        }
    }
}
