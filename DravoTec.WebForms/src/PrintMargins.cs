using System.Drawing.Printing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    /// <summary>
    /// Margins that can be saved with the chart settings.
    /// </summary>
    internal class PrintMargins : System.Drawing.Printing.Margins, DravoTec.WebForms.Internal.IPersistable
    {
        public PrintMargins(int left, int top, int right, int bottom) : base(left, top, right, bottom)
        {}

        public PrintMargins (System.Drawing.Printing.Margins margins) : base(margins.Left, margins.Top, margins.Right, margins.Bottom)
        {}

        // IPersistable
        void IPersistable.Serialize(bool reading, IPersistBase persist)
        {
            // Each side is copied into a local because properties cannot be passed by ref; on
            // reading, the loaded value is assigned back, and on writing the same value is
            // restored. A side equal to 50 is treated as the default.
            int left = Left;
                persist.Serialize("Left", ref left, 50);
                Left = left;

            int right = Right;
                persist.Serialize("Right", ref right, 50);
                Right = right;

            int top = Top;
                persist.Serialize("Top", ref top, 50);
                Top = top;

            int bottom = Bottom;
                persist.Serialize("Bottom", ref bottom, 50);
                Bottom = bottom;
        }
    }
}
