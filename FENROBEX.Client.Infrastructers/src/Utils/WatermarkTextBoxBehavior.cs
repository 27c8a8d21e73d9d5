/*
 * Shows placeholder text inside a TextBox while it is empty and unfocused. When the behavior is
 * attached, and when the box loses focus with no text, the box gets the watermark text and the
 * watermark style. When it gains focus while still showing exactly the watermark text, the text is
 * cleared and the style saved in OriginTextBoxStyle is put back. That style is captured each time
 * the watermark style is applied.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

#endregion

namespace FENROBEX.Client.Infrastructers.Utils
{
    public class WatermarkTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Holds the TextBox style that was in place before the watermark style replaced it, and is
        /// restored when the box gains focus.
        /// </summary>
        public Style OriginTextBoxStyle { get; set; }

        public static readonly DependencyProperty WatermarkText =
            DependencyProperty.RegisterAttached(
                "WatermarkText", typeof(string), typeof(WatermarkTextBoxBehavior), new UIPropertyMetadata(string.Empty, OnWatermarkTextChanged));

        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkText);
        }

        public static void SetWatermarkText(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkText, value);
        }

        private static void OnWatermarkTextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The property is set on the behavior instance, so the sender is the behavior and the
            // new text goes to its associated TextBox.
            var behavior = sender as WatermarkTextBoxBehavior;
            var textBox = behavior.AssociatedObject;
            if (textBox != null)
            {
                textBox.Text = (string)e.NewValue;
                textBox.Style = GetWatermarkTextStyle(behavior);
            }
        }

        public static readonly DependencyProperty WatermarkTextStyle =
            DependencyProperty.RegisterAttached(
                "WatermarkTextStyle", typeof(Style), typeof(WatermarkTextBoxBehavior), new UIPropertyMetadata(null, OnWatermarkTextStyleChanged));
        public static Style GetWatermarkTextStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(WatermarkTextStyle);
        }

        public static void SetWatermarkTextStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(WatermarkTextStyle, value);
        }

        private static void OnWatermarkTextStyleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var behavior = sender as WatermarkTextBoxBehavior;
            var textBox = behavior.AssociatedObject;
            if (textBox != null)
            {
                // The current style is captured before it is replaced, so focus can later restore
                // it through OriginTextBoxStyle.
                behavior.OriginTextBoxStyle = textBox.Style;
                textBox.Style = GetWatermarkTextStyle(behavior);
            }       
        }
                
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotFocus += OnInputTextBoxGotFocus;
            AssociatedObject.LostFocus += OnInputTextBoxLostFocus;

            // Reuses the style handler to save the box's own style and apply the watermark style.
            // The handler ignores its event arguments, so default ones are enough.
            OnWatermarkTextStyleChanged(this, default(DependencyPropertyChangedEventArgs));
            if (string.IsNullOrEmpty(AssociatedObject.Text))
                AssociatedObject.Text = GetWatermarkText(this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= OnInputTextBoxGotFocus;
            AssociatedObject.LostFocus -= OnInputTextBoxLostFocus;
        }

        private void OnInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;

            if (textBox != null && string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = GetWatermarkText(this);
                textBox.Style = GetWatermarkTextStyle(this);
            }
        }

        private void OnInputTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;

            // Text equal to the watermark is treated as the placeholder, so typed text that
            // matches the watermark is also cleared on focus.
            if (textBox != null && textBox.Text == GetWatermarkText(this))
            {
                textBox.Text = string.Empty;
                textBox.Style = OriginTextBoxStyle;
            }
        }
    }
}
