using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WebForms
{
    ///<summary>
    ///	<para> Represents the collection of panes.</para>
    ///</summary>
    public sealed class PaneCollection : DravoTec.WebForms.Internal.RequiresAmbientCollection, DravoTec.WebForms.Internal.IListPersist, DravoTec.WebForms.Internal.ICollectionEditable
    {
        internal PaneCollection(DravoTec.WebForms.Internal.IAmbient ambient, bool createDefault)
            : base(ambient, true, DravoTec.WebForms.Internal.RepaintFlags.Default)
        {
            if (createDefault)
            {
                Add(NewItem());
            }
        }

        internal PaneCollection(DravoTec.WebForms.Internal.IAmbient ambient)
            : this(ambient, true)
        {
        }

        ///<summary>
        ///	This is used internally by the designer to edit the collection.
        ///	<para>Refer to the DravoTec Programmer's Guide for details.</para>
        ///</summary>
        int DravoTec.WebForms.Internal.IListPersist.GetIndexes(out string[] index)
        {
            index = new string[] { "index" };
            return 1;
        }

        ///<summary>
        ///	This is used internally by the designer to edit the collection.
        ///	<para>Refer to the DravoTec Programmer's Guide for details.</para>
        ///</summary>
        void DravoTec.WebForms.Internal.IListPersist.SetItem(int[] indexes, object item)
        {
            this.Add((Pane)item);
        }

        ///<summary>
        ///	This is used internally by the designer to edit the collection.
        ///	<para>Refer to the DravoTec Programmer's Guide for details.</para>
        ///</summary>
        void DravoTec.WebForms.Internal.IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object effectiveItem)
        {
            indexes = new int[1];
            effectiveItem = item;
            // A null item leaves the index at 0.
            if (item != null)
            {
                indexes[0] = ((Pane)item).Index;
            }
        }

        ///<summary>
        ///	This is used internally by the designer to edit the collection.
        ///	<para>Refer to the DravoTec Programmer's Guide for details.</para>
        ///</summary>
        object DravoTec.WebForms.Internal.IListPersist.ItemFromIndex(int[] indexes)
        {
            int index = indexes[0];
            // Only one pane is added per call, so index must be at most Count for the lookup below
            // to reach it.
            if (index >= Count)
            {
                Add(new Pane());
            }
            return this[index];
        }

        void DravoTec.WebForms.Internal.ICollectionEditable.EndEdit()
        {
            // Series that point to a pane no longer in the collection are reset to no pane.
            foreach (SeriesAttributes attr in ((Chart)Ambient).Series)
            {
                if (IndexOf(attr.Pane) == -1)
                {
                    attr.Pane = null;
                }
            }
        }

        ///<summary>
        ///	<para>Creates a new item on the pane collection. Refers to a new Pane object.</para>
        ///</summary>
        protected override object NewItem()
        {
            return new Pane(Ambient);
        }

        internal void PaintPanes(DravoTec.WebForms.Internal.ScaleInfoBase si, DravoTec.WebForms.Internal.IGraphicsEx scale, DravoTec.WebForms.Internal.RepaintFlags repaint, ref Rectangle rcBounding)
        {
            Rectangle boundAll = rcBounding;
            Rectangle boundTemp;
            foreach (Pane pane in this)
            {
                // Each pane starts from the incoming rectangle, so one pane's changes do not feed
                // into the next.
                boundTemp = rcBounding;
                pane.PaintAxes(si, scale, repaint, ref boundTemp);
                // Each field keeps its largest value seen across panes. For example, X values of
                // 10 and 14 keep 14.
                boundAll.X = Math.Max(boundAll.X, boundTemp.X);
                boundAll.Y = Math.Max(boundAll.Y, boundTemp.Y);
                boundAll.Width = Math.Max(boundAll.Width, boundTemp.Width);
                boundAll.Height = Math.Max(boundAll.Height, boundTemp.Height);
            }
            DrawingHelper.CopyRectangle(out rcBounding, ref boundAll);
        }

        internal void LayoutPanes(DravoTec.WebForms.Internal.ScaleInfoBase info, DravoTec.WebForms.Internal.IGraphicsEx g, int cxBar, int cyBar)
        {
            int n = 0;
            int accumCyBar = 0;
            double accumProportion = 0;
            bool first = true;

            // The first pass covers visible panes only. It sums their measured sizes and
            // proportions, and only the first visible pane is measured with first set.
            foreach (Pane tempPane in this)
            {
                if (tempPane.Visible)
                {
                    tempPane.UpdateTitleDock(info);
                    accumCyBar += tempPane.MeasureSize(g, first);
                    accumProportion += tempPane.Proportion;
                    first = false;
                }
            }
            // What is left after the measured sizes is shared by proportion. For example, cyBar
            // 400 with 100 measured leaves 300, split over a total proportion of 4 when the panes
            // hold 1 and 3.
            int remCyBar = cyBar - accumCyBar;
            if (cyBar > 0)
            {
                // leftSpace shrinks by each pane's proportion, so each later pane is laid out
                // against the share still unassigned.
                double leftSpace = accumProportion;
                foreach (Pane panePrep in this)
                {
                    if (panePrep.Visible)
                    {
                        panePrep.LayoutOffsets(remCyBar, leftSpace, accumProportion, ref n, ref accumCyBar);
                        leftSpace -= panePrep.Proportion;
                    }
                }
            }
            else
            {
                // With no height available, every pane's offsets are reset, hidden ones included.
                foreach (Pane paneLast in this)
                {
                    paneLast.ResetOffsets();
                }
            }
            // Axes are painted for every pane, whether visible or not.
            foreach (Pane paneHV in this)
            {
                paneHV.PaintAllAxes(info, g, cxBar, cyBar);
            }
        }

        internal DravoTec.WebForms.Internal.AxisPaint PaintAxes(MarkerPainter obj, Rectangle[] bounding, DravoTec.WebForms.Internal.AxisPaint ap)
        {
            Rectangle[] boundAll = new Rectangle[bounding.Length];
            bounding.CopyTo(boundAll, 0);

            Rectangle[] boundingTemp = new Rectangle[bounding.Length];

            DravoTec.WebForms.Internal.AxisPaint painted = DravoTec.WebForms.Internal.AxisPaint.None;

            foreach (Pane pane in this)
            {
                // Each pane works on a fresh copy of the starting bounds, while bounding only
                // grows to the largest rectangles any pane produced.
                boundAll.CopyTo(boundingTemp, 0);
                // The result combines the paint flags of every pane.
                painted |= pane.ResolveAxisPaint(obj, boundingTemp, ap);
                DrawingHelper.CopyLargerRectangles(bounding, boundingTemp);
            }

            return painted;
        }

        internal void PaintAdornments(MarkerPainter obj, DravoTec.WebForms.Internal.IAdornment a, bool bDoAdorn)
        {
            foreach (Pane pane in this)
            {
                pane.PaintContent(obj, a, bDoAdorn);
            }
        }

        internal DravoTec.WebForms.Internal.IUIObject FindUIObject(MarkerPainter obj, Rectangle[] bounding, int chartTop, int chartBottom, bool elementsInsideChartArea)
        {
            Rectangle[] boundAll = new Rectangle[bounding.Length];
            bounding.CopyTo(boundAll, 0);

            Rectangle[] boundingTemp = new Rectangle[bounding.Length];

            DravoTec.WebForms.Internal.IUIObject ao = null;

            foreach (Pane pane in this)
            {
                // Each pane is tested against the starting bounds. The first hit is returned at
                // once, so bounding is only grown for panes tested before it.
                boundAll.CopyTo(boundingTemp, 0);
                ao = pane.HitTest(obj, boundingTemp, chartTop, chartBottom, elementsInsideChartArea);
                if (ao != null)
                {
                    return ao;
                }
                DrawingHelper.CopyLargerRectangles(bounding, boundingTemp);
            }

            return null;
        }

        internal SplitterTrack FindPaneGap(int x, int y)
        {
            // Points outside the chart area, or inside any pane, are not in a gap.
            if (!Ambient.ScaleInfo.m_rcChart.Contains(x, y))
            {
                return null;
            }

            bool horizontal = Ambient.ScaleInfo.m_bHorizontal;
            Pane previous = null;
            Rectangle rcBounding;
            foreach (Pane pane in this)
            {
                rcBounding = pane.BoundingRectangle;
                if (rcBounding.Contains(x, y))
                {
                    return null;
                }
                // The first pane has no pane before it, so it is never the second side of a gap.
                if (previous != null)
                {
                    if (horizontal)
                    {
                        // In horizontal layout, the gap belongs to the first later pane that
                        // starts left of x and spans y.
                        if (rcBounding.X < x && y > rcBounding.Y && y < rcBounding.Bottom)
                        {
                            return new SplitterTrack(previous, pane, horizontal);
                        }
                    }
                    else
                    {
                        // In vertical layout, the gap belongs to the first later pane whose top is
                        // below y and that spans x.
                        if (rcBounding.Y > y && x > rcBounding.X && x < rcBounding.Right)
                        {
                            return new SplitterTrack(previous, pane, horizontal);
                        }
                    }
                }
                previous = pane;
            }
            return null;
        }

        public override string ToString()
        {
            return "Panes";
        }

        ///<summary>
        ///	Gets the pane object in the specified index.
        ///</summary>
        public Pane this[int index]
        {
            get
            {
                return (Pane)base[index];
            }
        }

        ///<summary>
        ///	<para> Tests if the points specified by the x and y coordinates are in the bounding rectangle of any pane</para>
        ///</summary>
        public Pane HitTest(int x, int y)
        {
            Pane last = null;
            Rectangle rcBounding;
            // The first pane containing the point wins. The result is null when no pane contains
            // it.
            foreach (Pane internalPane in this)
            {
                rcBounding = internalPane.BoundingRectangle;
                if (rcBounding.Contains(x, y))
                {
                    last = internalPane;
                    break;
                }
            }
            return last;
        }

        ///<summary>
        ///	Removes all the pane objects in the collection except the main pane.
        ///</summary>
        public override void Clear()
        {
            // The first pane is saved and put back, so clearing never leaves the collection
            // without its main pane.
            Pane master = this[0];	// save master
            base.Clear();	// clear
            base.Add(master);
        }

        ///<summary>
        ///	Removes the pane object in the specific index.
        ///</summary>
        public override void RemoveAt(int index)
        {
            // Index 0 is ignored without error, so the first pane can never be removed by
            // position.
            if (index != 0)
            {
                base.RemoveAt(index);
            }
        }

        ///<summary>
        ///	Adds a group of panes to the collection.
        ///</summary>
        public void AddRange(Pane[] items)
        {
            foreach (Pane pane in items)
                Add(pane);
        }

        ///<summary>
        ///	Adds a single pane to the collection.
        ///</summary>
        public void Add(Pane pane)
        {
            // A pane reporting Index 0 takes the first slot instead of being appended, so the
            // collection keeps exactly one pane at position 0.
            if (pane.Index != 0)
            {
                base.Add(pane);
            }
            else
            {
                base[0] = pane;
            }
        }

        ///<summary>
        ///	Inserts a pane at the specified index.
        ///</summary>
        public void Insert(int index, Pane pane)
        {
            // Inserting at 0 is moved to 1, so the first pane stays first.
            if (index == 0)
            {
                ++index;
            }
            base.Insert(index, pane);
        }

        ///<summary>
        ///	Copies the elements of the <see cref="PaneCollection"/> to an
        ///	array, starting at a particular index.
        ///</summary>
        ///<param name="items"> The one-dimensional array that is the destination of the
        ///	elements copied from <see cref="PaneCollection"/>. The array must
        ///	have zero-based indexing.
        ///</param>
        ///<param name="index"> The zero-based index in <c>array</c> at which copying
        ///	begins.
        ///</param>
        ///<seealso cref="ICollection.CopyTo"></seealso>
        public void CopyTo(Pane[] items, int index)
        {
            base.CopyTo(items, index);
        }

        ///<summary>
        ///	<para> Removes the pane object specified from the pane collection.</para>
        ///</summary>
        ///<param name="pane">
        ///	<para> The pane object to remove from the pane collection.</para>
        ///</param>
        public void Remove(Pane pane)
        {
            // The pane at index 0 is silently kept.
            if (pane.Index != 0)
            {
                base.Remove(pane);
            }
        }
    }
}
