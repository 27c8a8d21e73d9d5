/*
 * Decides which measurement parameter selectors are shown for the current sorting type. The bound
 * value gives the sorting type and the converter parameter names the selector.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Investigation.Converters
{
	public class MeasurementParameterSortingTypeToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Stays collapsed for null or unparsable values, for sorting types not listed below,
			// and for selector names not listed in a case.
			Visibility visibility = Visibility.Collapsed;

			string param = (string)parameter;

			MeasurementParameterSortingType sortingType;
			if (value != null && Enum.TryParse<MeasurementParameterSortingType>(value.ToString(), out sortingType))
			{
				switch (sortingType)
				{
					case MeasurementParameterSortingType.Channels:
						// Channel sorting shows the channel selector plus the shared BasedOn,
						// Quantity and Groups selectors.
						if (param == "Channels" || param == "BasedOn" || param == "Quantity" || param == "Groups")
						{
							visibility = Visibility.Visible;
						}
						break;
					case MeasurementParameterSortingType.SortByLocationAndPhases:
						// Location sorting swaps Channels for Network, Feeder and Phases.
						if (param == "Network" || param == "Feeder" || param == "Phases" || param == "BasedOn" || param == "Quantity" || param == "Groups")
						{
							visibility = Visibility.Visible;
						}
						break;
					case MeasurementParameterSortingType.ChooseCustomParameters:
						// Custom parameters show no Groups selector. For example, "Groups" is
						// visible for the two cases above but collapsed here.
						if (param == "CustomParameter" || param == "BasedOn"  || param == "Quantity")
						{
							visibility = Visibility.Visible;
						}
						break;
				}
			}
			
			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
