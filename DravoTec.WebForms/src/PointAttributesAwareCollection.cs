/*
 * Base for collections of point attributes that act as legend sources, one legend entry per item.
 * BeforeLoop sets the iteration range on the PaintMarkBase, reversed when hleg is set, and
 * NextItem steps through it, cloning the global attributes and applying each item's attributes,
 * highlight state and link before GDI objects are created. Label text and extents come from the
 * label-collection base, and highlight handling resolves an index to that item's attributes.
 */
using System.Drawing;
using System.Drawing.Design;

namespace DravoTec.WebForms
{
    using Internal;

    /// <include file='RC.xml' path="Item[@id='Object:PointAttributesAwareCollection']/*" />
    public abstract class PointAttributesAwareCollection : LabelAwareCollection, ILegendItemCollection, IRequiresAmbient
    {
        /// <include file='RC.xml' path="Item[@id='MethodM:PointAttributesAwareCollection.#ctor(DravoTec.WebForms.Internal.IAmbient,DravoTec.WebForms.Internal.RepaintFlags)']/*" />
        protected PointAttributesAwareCollection(IAmbient ambient, RepaintFlags repaintFlags)
            : base(ambient, true, repaintFlags)
        {
        }
        #region ILegendItemCollection
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
        }

        bool ILegendItemCollection.ShowInLegend
        {
            get
            {
                // The legend shows this collection whenever it has at least one item.
                return Count != 0;
            }
        }

        int ILegendItemCollection.CountVisible()
        {
            return Count;
        }

        void ILegendItemCollection.BeforeLoop(PaintMarkBase psl, bool hleg, bool haslabel, ref bool handled)
        {
            // Example: 3 items with hleg false give the range 0 to 2, step 1, cursor starting at
            // -1; with hleg true, 2 down to 0, step -1, starting at 3. The cursor starts one step
            // before the first item because NextItem advances before use.
            psl.m_firstSeries = 0;
            psl.m_lastSeries = Count - 1;
            if (hleg)
            {
                DrawingHelper.SwapInts(ref psl.m_firstSeries, ref psl.m_lastSeries);
            }
            psl.m_seriesSign = (hleg) ? -1 : 1;
            psl.m_currentSeries = psl.m_firstSeries - psl.m_seriesSign;
        }

        void ILegendItemCollection.AfterLoop(PaintMarkBase psl)
        {
        }

        bool ILegendItemCollection.NextItem(PaintMarkBase psl, bool hleg, out string keyText, out string labelText, out ILegendBoxItem lbi, out int itemIndex)
        {
            string text = null;
            labelText = null;
            keyText = text;
            lbi = null;
            itemIndex = -1;
            // With zero items the range is 0 to -1 and the cursor starts at -1, so this ends the
            // loop at once.
            if (psl.m_currentSeries == psl.m_lastSeries)
            {
                return false;
            }
            psl.m_currentSeries += psl.m_seriesSign;
            itemIndex = psl.m_currentSeries;
            // Cloning keeps one item's settings from leaking into the shared global attributes or
            // into the next entry.
            psl.m_attributesThis = psl.AttributesGlobal.Clone();
            ILegendItem linkedAttributes = (ILegendItem)this[psl.m_currentSeries];
            linkedAttributes.Attributes.Apply(psl.m_attributesThis);
            labelText = psl.m_attributesThis.text;
            lbi = linkedAttributes;
            if (psl.m_modeHighlight != 0)
            {
                HighlightState state = psl.m_highlightManager.GetState(Internal.Highlight.HighlightType.Attributes, linkedAttributes.Attributes);
                psl.ApplyHighlight(state);
            }
            // Only items carrying a link become the graphics context's current object.
            Link keyLink = (Link)linkedAttributes.Attributes.GetAttribute(AttributeCode.Link, false);
            if (keyLink != null)
            {
                psl.m_gx.CurrentObject = linkedAttributes.Attributes;
            }
            // Pens and brushes are created after the attributes and highlight are applied, so they
            // reflect the final state.
            psl.CreateGDIObjects(false);
            return true;
        }

        Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool ieh, out Size extent)
        {
            // extent is always empty here; the returned size comes from the label collection.
            extent = Size.Empty;
            return ((ILabelCollection)this).GetTextExtent(gx, font, false, out ieh);
        }

        bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, DravoTec.WebForms.Internal.Highlight.HighlightEventArgs args)
        {
            args.Resolver = new DravoTec.WebForms.Internal.Highlight.PointAttributesResolver(chart, ((ILegendItem)this[index]).Attributes);
            return true;
        }

        bool ILegendItemCollection.HasKeyLegends
        {
            get
            {
                return false;
            }
        }

        bool ILegendItemCollection.DrawLine(PaintMarkBase psl)
        {
            // The base never draws a legend line; ConditionalAttributesCollection supplies its own
            // rule.
            return false;
        }

        ILabelCollection ILegendItemCollection.Labels
        {
            get
            {
                return this;
            }
        }
        #endregion
    }
}
