/*
 * Keeps an ordered list of conditional point styles and assigns them to data points. Recalculate
 * walks every point and series of the current data, picks the first item whose Matches succeeds,
 * lets the chart's OnConditionalAttributes handler change that choice, and writes the result into
 * the point table bound by BindPoints. Add, Insert, AddRange, Remove and RemoveAt each repaint and
 * recalculate. SuspendUpdate and ResumeUpdate share a counter that blocks recalculation while it
 * is above zero, and earlier items win over later ones for the same point.
 */
using System.Collections;

namespace DravoTec.WebForms
{
    using Internal;

    /// <include file='RC.xml' path="Item[@id='Object:ConditionalAttributesCollection']/*" />
    public class ConditionalAttributesCollection : PointAttributesAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable
    {
        /// <summary>
        /// The chart's per-point attribute table, taken from Chart.Points once an ambient is set;
        /// Recalculate clears and refills it.
        /// </summary>
        PointAttributesCollection m_points;
        /// <summary>
        /// Nesting count for SuspendUpdate and ResumeUpdate; recalculation runs only while it is
        /// zero.
        /// </summary>
        int m_suspendCount;
        bool m_showInLegend;

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.#ctor']/*" />
        public ConditionalAttributesCollection()
            : this(null,(PointAttributesCollection)null)
        {
        }

        internal ConditionalAttributesCollection(IAmbient ambient,PointAttributesCollection points) : base(ambient,RepaintFlags.NeedBackgroundReset | RepaintFlags.NeedLegendRearrange | RepaintFlags.ResetScaleData)
        {
            m_showInLegend = true;
            m_points = points;
        }

        void IPersistable.Serialize(bool bStoring, IPersistBase pers)
        {
            Serialize(bStoring);
            // The legend flag is persisted with default true, matching the constructor.
            pers.Serialize("ShowInLegend", ref m_showInLegend, true);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
            // Rebinds m_points to the new chart's table so later recalculations write into it.
            BindPoints();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.NewItem']/*" />
        protected override object NewItem()
        {
            return new ConditionalAttributes();
        }

        #region ILegendItemCollection

        bool ILegendItemCollection.ShowInLegend
        {
            get
            {
                return m_showInLegend;
            }
        }

        int ILegendItemCollection.CountVisible()
        {
            // With the legend disabled no entries count; otherwise only items with non-empty
            // labels do.
            if (!((ILegendItemCollection)this).ShowInLegend)
            {
                return 0;
            }
            return ((ILabelCollection)this).CountNotEmpty;
        }

        bool ILegendItemCollection.DrawLine(PaintMarkBase psl)
        {
            // A legend line is drawn only when the gallery needs a pen and the 3D flag is off.
            if ((int)(psl.m_attributesThis.typeProp & GalleryProp.NeedPen) != 0)
            {
                if (!psl.IsFlag(AttributesFlags.Show3D))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        bool Active
        {
            get
            {
                // Inactive while updates are suspended or the list is empty, which makes
                // Recalculate and ApplyPointAttributes return at once.
                return m_suspendCount == 0 && Count > 0;
            }
        }
        
        /// <summary>
        /// Sets e.Attributes to the index of the first matching item and stops; if none match,
        /// e.Attributes keeps the value the args were built with. Example: if items 0 and 1 both
        /// match series 1, point 5, item 0 is chosen.
        /// </summary>
        void CalculateConditionsForItem(IData data, ConditionalAttributesEventArgs e)
        {
            int index = e.Series;
            int point = e.Point;
            int i = 0;
            foreach (ConditionalAttributes item in (IEnumerable)this)
            {
                if (item.Matches(data, index, point))
                {
                    e.Attributes = i;
                    return;
                }
                i += 1;
            }
        }

        internal void ApplyPointAttributes(IData data, int index, int point)
        {
            if (!Active)
            {
                return;
            }
            ConditionalAttributesEventArgs args = new ConditionalAttributesEventArgs(index, point);
            // The chart event runs after the default choice, so a handler can change the item
            // index and also the series and point it applies to.
            CalculateConditionsForItem(data,args);
            ((Chart) Ambient).OnConditionalAttributes(args);
            int pa = args.Attributes;
            index = args.Series;
            // The point from the args is mapped through GetPointIndex before the table is indexed.
            point = data.GetPointIndex(args.Point);
            // Any index outside 0 to Count-1 clears the point's conditional style instead of
            // failing.
            if (pa >= 0)
            {
                if (pa < Count)
                {
                    m_points[index, point] = (PointAttributes)this[pa];
                    return;
                }
            }
            m_points[index, point] = null;
        }

        /// <summary>
        /// Repaint for legend-related changes; it also rearranges the legend.
        /// </summary>
        void Repaint()
        {
            Repaint(RepaintFlags.NeedBackgroundReset | RepaintFlags.NeedLegendRearrange);
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:ConditionalAttributesCollection.item[System.Int32]']/*" />
        public new ConditionalAttributes this[int index]
        {
            get
            {
                return (ConditionalAttributes)base[index];
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:ConditionalAttributesCollection.ShowInLegend']/*" />
        public bool ShowInLegend
        {
            get
            {
                return m_showInLegend;
            }
            set
            {
                m_showInLegend = value;
                Repaint();
            }
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.Recalculate']/*" />
        public void Recalculate()
        {
            if (!Active)
            {
                return;
            }
            // Without an ambient or scale data there is nothing to evaluate, and the table is left
            // as it was.
            if (Ambient == null)
            {
                return;
            }
            if (Ambient.ScaleInfo.m_data != null)
            {
                // Clearing first makes points that no longer match lose their old style. Example:
                // 2 series and 3 points give 6 ApplyPointAttributes calls in the order series 0
                // and 1 of point 0, then of point 1, then of point 2.
                m_points.Clear();
                IData data = Ambient.ScaleInfo.m_data;
                int series = data.Series;
                int points = data.Points;
                int i = 0;
                for (; i < points; ++i)
                {
                    for (var j = 0; j < series; ++j)
                    {
                        ApplyPointAttributes(data, j, i);
                    }
                }
                // Legend rearrangement is requested only when the items appear in the legend.
                if (this.m_showInLegend)
                {
                    this.Repaint();
                }
                this.Repaint(RepaintFlags.NeedBackgroundReset);
            }
        }

        internal void BindPoints()
        {
            if (this.Ambient == null)
            {
                return;
            }
            m_points = ((Chart) this.Ambient).Points;
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.SuspendUpdate']/*" />
        public void SuspendUpdate()
        {
            m_suspendCount += 1;
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.ResumeUpdate']/*" />
        public void ResumeUpdate()
        {
            // Only lowers the count, so changes made while suspended take effect at the next
            // Recalculate.
            m_suspendCount -= 1;
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.Clear']/*" />
        public override void Clear()
        {
            // Clears both the items and the point table, since no item is left to match.
            base.Clear();
            this.Repaint(RepaintFlags.ResetPreRendering);
            if (m_points!=null)
            {
                m_points.Clear();
            }
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.RemoveAt(System.Int32)']/*" />
        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            this.Repaint(RepaintFlags.ResetPreRendering);
            // After the last item is removed the table is cleared directly, because Recalculate
            // would return early with zero items.
            if (this.Count <= 0)
            {
                if (m_points == null)
                {
                    return;
                }
                m_points.Clear();
            }
            Recalculate();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.Remove(DravoTec.WebForms.ConditionalAttributes)']/*" />
        public void Remove(ConditionalAttributes item)
        {
            base.Remove(item);
            this.Repaint(RepaintFlags.ResetPreRendering);
            if (this.Count <= 0)
            {
                if (m_points == null)
                {
                    return;
                }
                m_points.Clear();
            }
            Recalculate();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.AddRange(DravoTec.WebForms.ConditionalAttributes[])']/*" />
        public void AddRange(ConditionalAttributes[] items)
        {
            // Each addition repaints and reassigns styles so the new items' matches take effect,
            // except while updates are suspended.
            base.AddRange(items);
            this.Repaint(RepaintFlags.ResetPreRendering);
            this.Recalculate();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.Add(DravoTec.WebForms.ConditionalAttributes)']/*" />
        public void Add(ConditionalAttributes item)
        {
            base.Add(item);
            this.Repaint(RepaintFlags.ResetPreRendering);
            this.Recalculate();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.Insert(System.Int32,DravoTec.WebForms.ConditionalAttributes)']/*" />
        public void Insert(int index, ConditionalAttributes item)
        {
            base.Insert(index, item);
            this.Repaint(RepaintFlags.ResetPreRendering);
            this.Recalculate();
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributesCollection.CopyTo(DravoTec.WebForms.ConditionalAttributes[],System.Int32)']/*" />
        public void CopyTo(ConditionalAttributes[] items, int index)
        {
            base.CopyTo(items, index);
        }
    }
}
