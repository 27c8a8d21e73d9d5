using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FENROBEX.CommonUI.ExportWizard.Behaviors
{
    /// <summary>
    /// Shows hint text inside a text box while it is empty and swaps in the hint style until the
    /// box gets focus.
    /// </summary>
    public class WatermarkTextBoxBehaviorCUI : Behavior<TextBox>
    {
        /// <summary>
        /// The watermark text property
        /// </summary>
        public static readonly DependencyProperty WatermarkText = DependencyProperty.RegisterAttached("WatermarkText", typeof(string),
                typeof(WatermarkTextBoxBehaviorCUI), new UIPropertyMetadata(string.Empty, OnWatermarkTextChanged));

        /// <summary>
        /// The watermark text style property
        /// </summary>
        public static readonly DependencyProperty WatermarkTextStyle = DependencyProperty.RegisterAttached("WatermarkTextStyle", typeof(Style), typeof(WatermarkTextBoxBehaviorCUI), new UIPropertyMetadata(null,OnWatermarkTextStyleChanged));
        /// <summary>
        /// Gets or sets the origin text box style.
        /// </summary>
        /// <value>
        /// The origin text box style.
        /// </value>
        public Style OriginTextBoxStyle { get; set; }

        /// <summary>
        /// Gets the watermark text.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkText);
        }

        /// <summary>
        /// Sets the watermark text.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetWatermarkText(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkText, value);
        }

        /// <summary>
        /// Called when [watermark text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnWatermarkTextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The property is set on the behavior itself, not on the TextBox, so the sender is
            // cast to the behavior.
            WatermarkTextBoxBehaviorCUI textBoxBehavior = sender as WatermarkTextBoxBehaviorCUI;
            var textBox = textBoxBehavior.AssociatedObject;
            if (textBox != null)
            {
                // The hint is placed in Text itself, so bound values see the hint string while it
                // shows.
                textBox.Text = (string)e.NewValue;
                textBox.Style = GetWatermarkTextStyle(textBoxBehavior);
            }
        }

        /// <summary>
        /// Gets the watermark text style.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static Style GetWatermarkTextStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(WatermarkTextStyle);
        }

        /// <summary>
        /// Sets the watermark text style.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">The value.</param>
        public static void SetWatermarkTextStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(WatermarkTextStyle, value);
        }

        private static void OnWatermarkTextStyleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WatermarkTextBoxBehaviorCUI textBoxBehavior = sender as WatermarkTextBoxBehaviorCUI;
            var textBox = textBoxBehavior.AssociatedObject;
            if (textBox != null)
            {
                // The current style is saved first, so it can be put back when the user focuses
                // the box to type.
                textBoxBehavior.OriginTextBoxStyle = textBox.Style;
                textBox.Style = GetWatermarkTextStyle(textBoxBehavior);
            }
        }

        /// <summary>
        /// Called when [model attached].
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.GotFocus += OnInputTextBoxGotFocus;
            this.AssociatedObject.LostFocus += OnInputTextBoxLostFocus;
           
            //init text and style 
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                this.AssociatedObject.Text = GetWatermarkText(this);
            }
            OnWatermarkTextStyleChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Called when [detaching].
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.GotFocus -= OnInputTextBoxGotFocus;
            this.AssociatedObject.LostFocus -= OnInputTextBoxLostFocus;
        }

        /// <summary>
        /// Called when [input text box lost focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox inputTextBox = e.OriginalSource as TextBox;

            // The hint comes back only when the box is left empty; text the user typed is kept.
            if (inputTextBox != null && string.IsNullOrEmpty(inputTextBox.Text))
            {
                inputTextBox.Text = GetWatermarkText(this);
                inputTextBox.Style = GetWatermarkTextStyle(this);
            }
        }

        /// <summary>
        /// Called when [input text box got focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnInputTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox inputTextBox = e.OriginalSource as TextBox;

            // The box is cleared only when it holds exactly the hint, so real input that matches
            // the hint would also be cleared.
            if (inputTextBox != null && inputTextBox.Text == GetWatermarkText(this))
            {
                inputTextBox.Text = string.Empty;
                inputTextBox.Style = OriginTextBoxStyle;
            }
        }
    }
}
