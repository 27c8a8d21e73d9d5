namespace FENROBEX.Client.Investigation.Converters
{
    using FENROBEX.Client.Investigation.Enums;
    using FENROBEX.Client.Infrastructers.Enums;
    using System;
    using System.Windows.Data;

    public class ExportDataStateToMessageWindowStateConverter : IValueConverter
    {
        /// <summary>
        /// Converts export data state to message window state.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns MessageWindowVisualState.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unknown states map to BeforeStart.
            MessageWindowVisualState messageWindowState = MessageWindowVisualState.BeforeStart;

            if (value != null)
            {
                // Compares by name, so either the enum or its string form matches.
                if (value.ToString() == ExportDataState.BeforeStart.ToString())
                {
                    messageWindowState = MessageWindowVisualState.BeforeStart;
                }
                else if (value.ToString() == ExportDataState.Processing.ToString())
                {
                    messageWindowState = MessageWindowVisualState.Processing;
                }
                else if (value.ToString() == ExportDataState.Failed.ToString())
                {
                    messageWindowState = MessageWindowVisualState.Aborted;
                }
                else if (value.ToString() == ExportDataState.Successful.ToString())
                {
                    messageWindowState = MessageWindowVisualState.Completed;
                }
                else if (value.ToString() == ExportDataState.CanceledByUser.ToString())
                {
                    // A cancelled export goes back to BeforeStart instead of showing Aborted.
                    messageWindowState = MessageWindowVisualState.BeforeStart;
                }
            }

            return messageWindowState;
        }

        /// <summary>
        /// Convertibacks the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns new not implemented exception</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
