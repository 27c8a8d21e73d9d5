/*
 * Gives visibility for a workspace's content or, with the parameter "ErrorMessage", for its error
 * message, based on the workspace state. The two are complementary except while loading:
 * FailedToLoad shows the error and hides the content, Loading hides both, and NotInitialized,
 * Loaded or any other state show the content and hide the error.
 */
using System;
using PQSCD = FENROBEX.CommonUI.Commands;
using PQSE = FENROBEX.CommonUI.Enums;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class WorkspaceStateToVisibilityConverter : IValueConverter
    {
        #region [Const]

        private const string ERROR_MESSAGE_VISIBILITY = "ErrorMessage";

        #endregion //Const

        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retVal = Visibility.Visible;
            // A null value, or a value that is not a WorkspaceState, leaves both targets Visible,
            // the error message included.
            if (value == null)
            {
                return retVal;
            }
            if (value is PQSE.WorkspaceState)
            {
                // The parameter is compared by its ToString text, so any other parameter, or none,
                // gets the content behaviour.
                bool isErrorMessageVisibility = parameter != null && parameter.ToString() == ERROR_MESSAGE_VISIBILITY;
                switch ((PQSE.WorkspaceState)value)
                {
                    case PQSE.WorkspaceState.FailedToLoad:
                        if (isErrorMessageVisibility)
                        {
                            retVal = Visibility.Visible;
                        }
                        else
                        {
                            // Hidden rather than Collapsed keeps the element's layout space, so
                            // surrounding elements do not shift when the state changes.
                            retVal = Visibility.Hidden;
                        }
                        break;
                    case PQSE.WorkspaceState.Loading:
                        retVal = Visibility.Hidden;
                        break;
                    case PQSE.WorkspaceState.NotInitialized:
                    case PQSE.WorkspaceState.Loaded:
                    default:
                        if (isErrorMessageVisibility)
                        {
                            retVal = Visibility.Hidden;
                        }
                        else
                        {
                            retVal = Visibility.Visible;
                        }
                        break;
                }
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //Public Methods
    }
}
