using System;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation
{
    /// <summary>
    /// Represents a group of annotation objects that are selected, moved, resized, flipped and
    /// painted as one. The members leave the annotation list while grouped and come back to it
    /// when the group is broken up.
    /// </summary>
    public sealed class AnnotationGroup : AnnotationObject
    {
        internal SelectionList points;

        /// <summary>
        /// Creates an empty group.
        /// </summary>
        public AnnotationGroup()
        {
            points = new SelectionList(null);
        }

        internal void Add(AnnotationObject member)
        {
            points.Annotations = OwnerCollection;
            points.Add(member);
        }

        /// <summary>
        /// Takes the union of the members' rectangles as the group's bounds.
        /// </summary>
        internal void RecalcBounds()
        {
            Rectangle bounds = Rectangle.Empty;
            foreach (AnnotationObject member in points)
            {
                Rectangle r = member.NormalizeRect(member.Rectangle);
                bounds = bounds.IsEmpty ? r : Rectangle.Union(bounds, r);
            }
            ObjectRect = bounds;
            // The members already stand where they belong; only the group's own rectangles are
            // set, without moving them.
            CommittedRect = ObjectRect;
            DisplayRect = this.NormalizeRect(ObjectRect);
        }

        /// <summary>
        /// A group is the one kind of object the editing commands can break up again.
        /// </summary>
        internal override bool CanResize()
        {
            return true;
        }

        internal override void SetOwner(Annotations owner)
        {
            base.SetOwner(owner);
            points.Annotations = owner;
            foreach (AnnotationObject member in points)
                member.SetOwner(owner);
        }

        /// <summary>
        /// Paints the members; for hit-testing the whole group rectangle counts.
        /// </summary>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            if (hitTest)
            {
                gx.FillRectangle(FillBrush, this.NormalizeRect(r));
                return;
            }
            foreach (AnnotationObject member in points)
                member.PaintObject(gx);
        }

        /// <summary>
        /// Carries a committed move, resize, flip or rotation of the group over to its members:
        /// each member keeps its place relative to the group's rectangle.
        /// </summary>
        protected override void CommitBounds(bool reAttach)
        {
            Rectangle from = CommittedRect;
            Rectangle to = ObjectRect;
            if (!from.Equals(to))
            {
                foreach (AnnotationObject member in points)
                {
                    Rectangle m = member.Rectangle;
                    int left = MapCoordinate(m.Left, from.Left, from.Width, to.Left, to.Width);
                    int right = MapCoordinate(m.Right, from.Left, from.Width, to.Left, to.Width);
                    int top = MapCoordinate(m.Top, from.Top, from.Height, to.Top, to.Height);
                    int bottom = MapCoordinate(m.Bottom, from.Top, from.Height, to.Top, to.Height);
                    member.SetBounds(Rectangle.FromLTRB(left, top, right, bottom), true);
                }
            }
            base.CommitBounds(reAttach);
        }

        /// <summary>
        /// A group with no width or height only shifts its members.
        /// </summary>
        private static int MapCoordinate(int value, int fromStart, int fromLength, int toStart, int toLength)
        {
            if (fromLength == 0)
                return value - fromStart + toStart;
            return toStart + (int)Math.Round((double)(value - fromStart) * toLength / fromLength);
        }

        protected override void Serialize(bool saving, IPersistBase pers)
        {
            points = (SelectionList)pers.Serialize("Objects", points, null, ObjFlags.Collection | ObjFlags.KeepInstance);
            base.Serialize(saving, pers);
        }
    }
}
