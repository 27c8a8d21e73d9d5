/*
 * Sets a minimum width of 80 on each column the attached DevExpress grid auto-generates, by
 * handling the grid's AutoGeneratingColumn event once the behavior is attached.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System;
    using System.Windows.Interactivity;
    using DevExpress.Xpf.Grid;
    using FENROBEX.CommonUI.Utils;

    public class MinimumColumnWithGridControlBehavior : Behavior<DevExpress.Xpf.Grid.GridControl>
    {
        #region Fields

        private const int MIN_COLUMN_WIDTH = 80;
        #endregion

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            // Only columns generated after this subscription get the minimum width.
            this.AssociatedObject.AutoGeneratingColumn += this.AssociatedObject_AutoGeneratingColumn;
        }

        private void AssociatedObject_AutoGeneratingColumn(object sender, AutoGeneratingColumnEventArgs e)
        {
            try
            {
                e.Column.MinWidth = MIN_COLUMN_WIDTH;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so it does not leave this event
                // handler.
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion
    }
}
