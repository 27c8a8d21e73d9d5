/*
 * Maps a value's text to a chart preview image, loaded from the application's Chart resource
 * folder, for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Investigation.Converters
{
	public class ChartDisplayTypeToChartImageConverter : IValueConverter
	{
		private const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.InvestigationModule\\Chart\\";
		private const string IMAGE_POSTFIX = "ChartImage";
		private const string IMAGE_EXTENSION = ".png";

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BitmapImage image = null;

			string resourceName = value.ToString();

			if (!String.IsNullOrEmpty(resourceName))
			{
				// The file name is the value text plus "ChartImage.png", so Trend loads
				// "Resources_FENROBEX.Client.InvestigationModule\Chart\TrendChartImage.png". An
				// empty text skips loading and returns null.
				image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + resourceName + IMAGE_POSTFIX + IMAGE_EXTENSION);
			}

			return image;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
