using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Small helpers shared by the client views: display names of configuration parameters, number
    /// checks and sorted inserts.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Whether the password forms apply the strength rules (ValidateUtils.ValidatePassword) before a request is sent;
        /// on by default, as the server applies the same rules to every new password.
        /// </summary>
        public static bool UsePasswordConstains { get; set; } = true;

        /// <summary>
        /// The display name of a configuration parameter: the translated description of a standard
        /// configuration, or the name a custom configuration was given.
        /// </summary>
        public static string Translate(ConfigurationParameterBase parameter)
        {
            if (parameter == null)
                return string.Empty;

            StandardConfiguration standard = parameter as StandardConfiguration;
            if (standard != null)
                return standard.ParameterEnum.Description();

            return parameter.ParameterCode;
        }

        public static string TranslateConfiguration(ConfigurationParameterBase parameter)
        {
            return TranslateConfiguration(parameter, null);
        }

        /// <summary>
        /// The tooltip of a configuration parameter (a tag in the system module): its display name with its owner.
        /// </summary>
        public static string GetToolTip(ConfigurationParameterBase parameter)
        {
            return TranslateConfiguration(parameter);
        }

        /// <summary>
        /// The display name with the channel, network or feeder it belongs to: its name from the
        /// electrical map when the map has one, else its number.
        /// </summary>
        public static string TranslateConfiguration(ConfigurationParameterBase parameter, SystemElectricalMap electricalMap)
        {
            string name = Translate(parameter);
            string owner = null;

            ChannelConfiguration channel = parameter as ChannelConfiguration;
            if (channel != null && !channel.IgnoreChannelNumberInTranslation)
            {
                if (electricalMap == null || !electricalMap.TryGetChannelName(channel.Channel, out owner))
                    owner = channel.Channel.ToString();
                return name + " " + owner;
            }

            NetworkFeederConfiguration networkFeeder = parameter as NetworkFeederConfiguration;
            if (networkFeeder != null)
            {
                bool named = electricalMap != null && (networkFeeder.IsNetworkConfig
                    ? electricalMap.TryGetNetworkName(networkFeeder.NetworkFeederID, out owner)
                    : electricalMap.TryGetFeederName(networkFeeder.NetworkFeederID, out owner));
                if (!named)
                    owner = networkFeeder.NetworkFeederID.ToString();
                return name + " " + owner;
            }

            return name;
        }

        /// <summary>
        /// A frozen image read from the encoded bytes (PNG, JPEG, BMP ...).
        /// </summary>
        public static BitmapImage BitMapFromByteArray(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// True for a finite value with no fractional part.
        /// </summary>
        public static bool IsInteger(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && Math.Floor(value) == value;
        }

        /// <summary>
        /// Inserts the item before the first item that the comparer puts after it, so a sorted list
        /// stays sorted.
        /// </summary>
        public static void AddSorted<T>(IList<T> list, T item, IComparer<T> comparer)
        {
            int index = 0;
            while (index < list.Count && comparer.Compare(list[index], item) <= 0)
            {
                index++;
            }
            list.Insert(index, item);
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, or null when the
        /// root is reached without a match.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// The first ScrollViewer in the visual tree of the element (the element itself included), or null.
        /// </summary>
        public static DependencyObject GetScrollViewer(DependencyObject element)
        {
            if (element is ScrollViewer)
                return element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var result = GetScrollViewer(VisualTreeHelper.GetChild(element, i));
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// The bound item of the list item under the point, or null when the point is on no item.
        /// </summary>
        public static object GetObjectDataFromPoint(this ItemsControl source, Point point)
        {
            var element = source.InputHitTest(point) as DependencyObject;
            while (element != null && element != source)
            {
                object data = source.ItemContainerGenerator.ItemFromContainer(element);
                if (data != DependencyProperty.UnsetValue)
                    return data;
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
