/*
 * Provides a content control that carries a string RegionName dependency property, which defaults
 * to an empty string. The change callback and OnApplyTemplate add nothing beyond the base class,
 * so its look comes entirely from the style found through DefaultStyleKey.
 */
using FENROBEX.CommonUI.Enums;


namespace FENROBEX.Client.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public sealed class RegionBorderControl : ContentControl
    {
        #region Fields

        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.Register("RegionName", typeof(string), typeof(RegionBorderControl), new PropertyMetadata(string.Empty, OnRegionNameChanged));
        #endregion  Fields

        #region Constructors

        public RegionBorderControl()
        {
            // Setting the key to this type makes WPF look up the style keyed by
            // RegionBorderControl rather than the one for ContentControl.
            this.DefaultStyleKey = typeof(RegionBorderControl);
        }

        #endregion  Constructors

        #region Properties

        public string RegionName
        {
            get { return (string)this.GetValue(RegionNameProperty); }
            set { this.SetValue(RegionNameProperty, value); }
        }

        #endregion  Properties

        #region Methods

        private static void OnRegionNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion Methods
    }
}
