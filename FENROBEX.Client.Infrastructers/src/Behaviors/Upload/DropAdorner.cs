/*
 * A translucent overlay for the adorned element: a gray dashed rounded rectangle with a centered
 * message, sized to the element's render size. It accepts drops itself and forwards them to the
 * handler given in the constructor. When the drag leaves it, it calls the HideAdorner callback
 * that its owner assigns.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;


namespace FENROBEX.Client.Infrastructers.Behaviors.Upload
{
    public class DropAdorner : Adorner
    {
        #region Properties
        #region HideAdorner
        /// <summary>
        /// The owner assigns this after construction. DragLeave invokes it directly, so it has to
        /// be set before any drag can leave the overlay.
        /// </summary>
        public Action HideAdorner { get; set; }
        #endregion
        #endregion

        string _message;
        #region Ctor
        public DropAdorner(UIElement adornedElement, Action<object, DragEventArgs> dropAdorne,string message) : base(adornedElement)
        {
            // The overlay sits on top of the adorned element while shown, so it must accept drops
            // itself to receive them.
            this.AllowDrop = true;
            this.Drop += dropAdorne.Invoke;
            this.DragLeave += DropFilesAdorner_DragLeave;
            _message = message;
        }
        #endregion

        #region Overrides
        protected override void OnRender(DrawingContext drawingContext)
        {
            var renderRect = new Rect(this.AdornedElement.RenderSize);

            Pen renderPen = new Pen(Brushes.Gray, 4) { DashStyle = DashStyles.Dash };

            SolidColorBrush renderBrush = new SolidColorBrush(Colors.Gainsboro) { Opacity = 0.5d };

            drawingContext.DrawRoundedRectangle(renderBrush, renderPen, renderRect, 10.0, 10.0);
            
            FormattedText text = new FormattedText(_message, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Area"), 32, Brushes.Black);

            // The text is centered horizontally: for a width of 300 and a text width of 100, x =
            // 150 − 50 = 100. y is half the height, so the top edge of the text sits at the
            // vertical middle.
            drawingContext.DrawText(text, new Point(renderRect.Width/2 - text.Width/2, renderRect.Height/2));

        }
        #endregion

        #region Helping functions
        void DropFilesAdorner_DragLeave(object sender, DragEventArgs e)
        {
            HideAdorner();
        }
        #endregion
    }
}
