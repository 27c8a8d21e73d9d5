using System;
using System.Windows.Data;
using System.Windows.Media;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Client.Infrastructers.Converters
{
    /// <summary>
    /// Chooses the brush for a component's database state, in the colours ConnectionStateToColorConverter
    /// gives a server's connection state.
    /// </summary>
    public class ComponentDBStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DataBaseStatus)
            {
                switch ((DataBaseStatus)value)
                {
                    case DataBaseStatus.NotAssigned:
                        return new SolidColorBrush(Colors.Gray);
                    case DataBaseStatus.Connected:
                        return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#295266"));
                    case DataBaseStatus.NotConnected:
                    case DataBaseStatus.Error:
                    case DataBaseStatus.BlackListUnit:
                    case DataBaseStatus.DatabaseNotCreated:
                        return new SolidColorBrush(Colors.Red);
                    case DataBaseStatus.UpgradeNeeded:
                        return new SolidColorBrush(Colors.Orange);
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
