/*
 * Holds small and big X and Y bounds plus a settable XYPoint, with equality defined by comparing
 * bounds.
 */
using System;

namespace FENROBEX.CommonReport
{
    public class TrianglePos
    {
        public float BigY { get; private set; }
        public float SmallY { get; private set; }
        public float SmallX { get; private set; }
        public float BigX { get; private set; }
        public Tuple<float, float> XYPoint { get; set; }

        public TrianglePos(float smallX, float bigX, float smallY, float bigY)
        {
            BigY = bigY;
            SmallY = smallY;
            BigX = bigX;
            SmallX = smallX;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TrianglePos))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            TrianglePos pos = (TrianglePos)obj;
            // True when the other object's bounds all lie below this one's BigX and BigY. For
            // example, X 0–10 and Y 0–10 equals X 1–5 and Y 1–5, but not the reverse.
            return (pos.SmallY < BigY) && (pos.BigY < BigY) &&
                   (pos.SmallX < BigX) && (pos.BigX < BigX);
        }

        public override int GetHashCode()
        {
            // Every instance hashes to 1, so hashed collections fall back on Equals for each
            // comparison.
            return 1;
        }
    }
}
