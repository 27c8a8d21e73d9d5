/*
 * Stateless rectangle and segment helpers for annotation geometry. ClipSegment trims a line to a
 * rectangle by calling two private intersection helpers once per edge; these report a miss as
 * Point.Empty. SerializeBounds reads or writes a rectangle as four prefixed integers, with the
 * direction chosen by its flag. The other helpers change a DragState flag set or a Rectangle in
 * place.
 */
namespace DravoTec.WebForms.Annotation

{
    using DravoTec.WebForms.Internal;
    using System;
    using System.Drawing;

    internal class RectangleGeometry
    {
        /// <summary>
        /// A_2 chooses between setting and clearing the bits of A_1 in A_0. For example, with A_1 =
        /// 2, the value 6 becomes 4 when A_2 is false and stays 6 when it is true.
        /// </summary>
        internal static DragState ApplyFlags(DragState A_0, DragState A_1, bool A_2)
        {
            if (!A_2)
            {
                return (A_0 & ~A_1);
            }
            return (A_0 | A_1);
        }

        /// <summary>
        /// A rectangle may have a negative width or height. Flipping the sign keeps the growth away
        /// from the centre: X = 10, Width = -4, A_1 = 2 gives Inflate(-2), so X = 12 and Width =
        /// -8, and the span grows from 4 to 8.
        /// </summary>
        internal static void InflateOutward(ref Rectangle A_0, int A_1, int A_2)
        {
            A_0.Inflate((A_0.Left <= A_0.Right) ? A_1 : -A_1, (A_0.Top <= A_0.Bottom) ? A_2 : -A_2);
        }

        internal static bool IsDegenerate(Rectangle A_0)
        {
            return ((A_0.Width == 0) || (A_0.Height == 0));
        }

        /// <summary>
        /// Returns false only when neither endpoint is inside; Rectangle.Contains excludes the
        /// Right and Bottom edges. Otherwise each edge the segment crosses moves the endpoint
        /// beyond it onto the crossing point, and the method returns true.
        /// </summary>
        internal static bool ClipSegment(ref Point A_0, ref Point A_1, ref Rectangle A_2)
        {
            Point empty = Point.Empty;
            if (!A_2.Contains(A_0) && !A_2.Contains(A_1))
            {
                return false;
            }
            // The endpoint with the smaller X is the one left of the edge, so that is the one
            // replaced.
            if ((A_0.X < A_2.Left) || (A_1.X < A_2.Left))
            {
                empty = IntersectVertical(ref A_0, ref A_1, ref A_2, A_2.Left);
                // (0,0) also marks a miss, so a real hit at the origin leaves both endpoints
                // unchanged.
                if (!empty.IsEmpty)
                {
                    if (A_0.X < A_1.X)
                    {
                        A_0 = empty;
                    }
                    else
                    {
                        A_1 = empty;
                    }
                }
            }
            if ((A_0.X > A_2.Right) || (A_1.X > A_2.Right))
            {
                empty = IntersectVertical(ref A_0, ref A_1, ref A_2, A_2.Right);
                if (!empty.IsEmpty)
                {
                    if (A_0.X >= A_1.X)
                    {
                        A_0 = empty;
                    }
                    else
                    {
                        A_1 = empty;
                    }
                }
            }
            if ((A_0.Y < A_2.Top) || (A_1.Y < A_2.Top))
            {
                empty = IntersectHorizontal(ref A_0, ref A_1, ref A_2, A_2.Top);
                if (!empty.IsEmpty)
                {
                    if (A_0.Y < A_1.Y)
                    {
                        A_0 = empty;
                    }
                    else
                    {
                        A_1 = empty;
                    }
                }
            }
            if ((A_0.Y > A_2.Bottom) || (A_1.Y > A_2.Bottom))
            {
                empty = IntersectHorizontal(ref A_0, ref A_1, ref A_2, A_2.Bottom);
                if (!empty.IsEmpty)
                {
                    if (A_0.Y >= A_1.Y)
                    {
                        A_0 = empty;
                    }
                    else
                    {
                        A_1 = empty;
                    }
                }
            }
            return true;
        }

        private static Point IntersectVertical(ref Point A_0, ref Point A_1, ref Rectangle A_2, int A_3)
        {
            if (A_1.X != A_0.X)
            {
                // Integer interpolation that truncates toward zero. With A_0 = (0,0), A_1 = (10,5)
                // and A_3 = 4, it gives 5*4/10 = 2, so the result is (4,2). Vertical segments skip
                // this step, which avoids dividing by zero.
                int num = A_0.Y + ((((A_1.Y - A_0.Y) * (A_3 - A_0.X)) / (A_1.X - A_0.X)));
                // A crossing beyond Top or Bottom is outside the rectangle, so it counts as a
                // miss.
                if ((num >= A_2.Top) && (num <= A_2.Bottom))
                {
                    return new Point(A_3, num);
                }
            }
            return Point.Empty;
        }

        private static Point IntersectHorizontal(ref Point A_0, ref Point A_1, ref Rectangle A_2, int A_3)
        {
            if (A_1.Y != A_0.Y)
            {
                int num = A_0.X + ((((A_1.X - A_0.X) * (A_3 - A_0.Y)) / (A_1.Y - A_0.Y)));
                if ((num >= A_2.Left) && (num <= A_2.Right))
                {
                    return new Point(num, A_3);
                }
            }
            return Point.Empty;
        }

        /// <summary>
        /// A_0 false loads the four values from A_1 into A_3; A_0 true saves A_3. Both directions
        /// use the same keys, so a saved rectangle reloads.
        /// </summary>
        internal static void SerializeBounds(bool A_0, IPersistBase A_1, string A_2, ref Rectangle A_3)
        {
            int num = 0;
            int top = 0;
            int width = 0;
            int height = 0;
            if (!A_0)
            {
                A_1.Serialize(A_2 + "Left", ref num, 0);
                A_1.Serialize(A_2 + "Top", ref top, 0);
                A_1.Serialize(A_2 + "Width", ref width, 0);
                A_1.Serialize(A_2 + "Height", ref height, 0);
                A_3.X = num;
                A_3.Y = top;
                A_3.Width = width;
                A_3.Height = height;
            }
            else
            {
                num = A_3.X;
                top = A_3.Y;
                width = A_3.Width;
                height = A_3.Height;
                A_1.Serialize(A_2 + "Left", ref num, 0);
                A_1.Serialize(A_2 + "Top", ref top, 0);
                A_1.Serialize(A_2 + "Width", ref width, 0);
                A_1.Serialize(A_2 + "Height", ref height, 0);
            }
        }

        internal static void ScaleRectangle(ref Rectangle A_0, Point A_1, Point A_2)
        {
            // Each axis is scaled by A_1/A_2, multiplying before dividing to keep integer
            // precision. For example, X = 30 with 2/3 gives 20. If either point is (0,0), the
            // rectangle is left unchanged.
            if (!A_1.IsEmpty && !A_2.IsEmpty)
            {
                A_0.X = (A_0.X * A_1.X) / A_2.X;
                A_0.Width = (A_0.Width * A_1.X) / A_2.X;
                A_0.Y = (A_0.Y * A_1.Y) / A_2.Y;
                A_0.Height = (A_0.Height * A_1.Y) / A_2.Y;
            }
        }
    }
}
