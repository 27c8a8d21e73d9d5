/*
 * Maps the navigation mode to a boolean in both directions, where true means drag-and-drop.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Investigation.Converters
{
	public class NavigationModeToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool isDragDrop = false;

			if (value != null)
			{
				// Compared by name, so both the enum and its string are accepted, and null gives
				// false.
				isDragDrop = value.ToString() == NavigationModeEnum.DragDrop.ToString();
			}

			return isDragDrop;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			NavigationModeEnum navigationMode = NavigationModeEnum.ScrollBar;

			// A null or false value maps back to ScrollBar navigation.
			if (value != null && (bool)value)
			{
				navigationMode = NavigationModeEnum.DragDrop;
			}

			return navigationMode;
		}
	}
}
