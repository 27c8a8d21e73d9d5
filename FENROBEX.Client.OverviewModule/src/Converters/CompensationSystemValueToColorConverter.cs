/*
 * Picks a background brush for a group value view model: transparent when the per-unit magnitude
 * is below 10, a red brush when it breaks the warning limits, otherwise light green. Input that is
 * not a GroupValueViewModel, and any exception raised during the checks, also give light green.
 * ConvertBack throws, so the converter works one way only.
 */
namespace FENROBEX.Client.OverviewModule.Converters
{
    using FENROBEX.Client.OverviewModule.ViewModels;
    using FENROBEX.Client.OverviewModule.ViewModels.Overview.G3;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    public class CompensationSystemValueToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var vm = value as GroupValueViewModel;

            if (vm != null)
            {
                try
                {
                    // This check runs first, so a value of 5 is transparent even when it lies
                    // below the group warning.
                    if (Math.Abs(vm.PerUnit) < 10)
                    {
                        return new SolidColorBrush(Colors.Transparent);
                    }

                    // In relative mode, red when the magnitude is below GroupWarning or above 120.
                    // For example, a PerUnit of -130 gives 130, which is above 120, so the brush
                    // is red.
                    if (vm.IsQTotalInRelativeMode && (Math.Abs(vm.PerUnit) < vm.GroupWarning || Math.Abs(vm.PerUnit) > 120))
                    {
                        return new SolidColorBrush(Color.FromRgb(0xF7, 0x74, 0x6A));
                    }

                    // This rule applies in either mode. It gives red below a third of
                    // GroupWarning, or above 40 when ExceededPerUnitTotal is set.
                    if (Math.Abs(vm.PerUnit) < vm.GroupWarning / 3 || (vm.ExceededPerUnitTotal && Math.Abs(vm.PerUnit) > 40))
                    {
                        return new SolidColorBrush(Color.FromRgb(0xF7, 0x74, 0x6A));
                    }
                }
                catch (Exception)
                {
                    return new SolidColorBrush(Colors.LightGreen);
                }
            }
            else
            {
                return new SolidColorBrush(Colors.LightGreen);
            }

            return new SolidColorBrush(Colors.LightGreen);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
