/*
 * Describes a point style that applies only where its condition holds, optionally limited to one
 * series. Matches checks the series filter first and then hands the point to the Condition, whose
 * owner link is set on construction, on lazy creation and after loading. The owning collection,
 * given through ILabelItem.SetOwner, is asked to recalculate when the series changes or when
 * initialization happens in design mode, and it is handed text changes together with the index set
 * through IRequiresIndex.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Web.UI;

namespace DravoTec.WebForms
{
    using Internal;

    /// <summary>
    /// Specifies the appearance attributes of a point.
    /// </summary>
    [TypeConverter(typeof(Internal.InstanceDescriptorConverter))]
    public class ConditionalAttributes : PointAttributes, IPersistable, IAmbientAware, ILegendItem, IRequiresIndex, ILabelItem
    {
        /// <summary>
        /// Owner set by ILabelItem.SetOwner and cast to ConditionalAttributesCollection when
        /// recalculating; while it is null, recalculation and text forwarding do nothing.
        /// </summary>
        ILabelTextOwner collection;
        /// <summary>
        /// m_series of -1 means every series; m_index is the position given by SetIndex and is used
        /// only when forwarding text to the owner.
        /// </summary>
        int m_series, m_index;
        Condition m_condition;

        /// <include file='RC.xml' path="Item[@id='Object:ConditionalAttributes']/*" />
        public ConditionalAttributes()
        {
            // -1 is the same "any series" value that Matches tests for and that Serialize uses as
            // the default.
            m_series = -1;
        }

        /// <include file='RC.xml' path="Item[@id='ConstructorM:ConditionalAttributes.#ctor(System.Double,System.Double,System.Drawing.Color)']/*" />
        public ConditionalAttributes(double from, double to, Color color)
            : this()
        {
            m_condition = new Condition(from, to);
            // Links the condition back to this item, the same link that Serialize restores after
            // loading.
            m_condition.owner = this;
            Color = color;
        }

        void IPersistable.Serialize(bool bStoring, IPersistBase pers)
        {
            SerializeAttributes(bStoring, pers);
            // Passes -1 as the default for the Series entry, matching the constructor.
            pers.Serialize("Series", ref m_series, -1);
            m_condition = (Condition)pers.Serialize("Condition", m_condition, "Condition", ObjFlags.None);
            // On load the condition is a newly read object, so its owner link must be restored
            // here; storing needs no rewiring.
            if (!bStoring)
            {
                if (m_condition != null)
                {
                    m_condition.owner = this;
                }
            }
        }

        void ILabelItem.SetOwner(ILabelTextOwner owner)
        {
            collection = owner;
        }

        void IAmbientAware.Initialize()
        {
            // Only design mode triggers a full recalculation of the owner's point assignments; the
            // background-reset repaint is requested in every case.
            if (this.Ambient != null && this.Ambient.DesignMode)
            {
                RecalculateCollection();
            }
            this.Repaint(RepaintFlags.NeedBackgroundReset);
        }

        PointAttributes ILegendItem.Attributes
        {
            get
            {
                return this;
            }
        }

        void IRequiresIndex.SetIndex(int index)
        {
            m_index = index;
        }

        void RecalculateCollection()
        {
            if (collection != null)
            {
                ((ConditionalAttributesCollection)collection).Recalculate();
            }
        }

        /// <summary>
        /// Text changes also go to the owner, with this item's index, before the base class records
        /// the value; other attribute codes pass straight through.
        /// </summary>
        internal protected override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
        {
            if (attributeCode == AttributeCode.Text)
            {
                if (collection != null)
                {
                    collection.a(m_index, (string)attributeValue);
                }
            }
            return base.SetAttribute(attributeCode, attributeValue);
        }

        /// <summary>
        /// True only if the series filter passes and a condition exists and holds for the point.
        /// Example: m_series 2 with iSeries 1 returns false without evaluating; m_series -1 skips
        /// the series check; with no condition the item never matches.
        /// </summary>
        internal bool Matches(IData data, int iSeries, int iPoint)
        {
            if (m_series != -1)
            {
                if (m_series != iSeries)
                {
                    return false;
                }
            }
            if (m_condition != null)
            {
                if (m_condition.EvaluateData(data, iSeries, iPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:ConditionalAttributes.Condition']/*" />
        [EldevexDescription("ConditionalAttributes.Condition")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Condition Condition
        {
            get
            {
                // Created on first access, so the designer and markup always have a condition to
                // edit.
                if (m_condition == null)
                {
                    m_condition = new Condition(this);
                }
                return m_condition;
            }
        }

        /// <include file='RC.xml' path="Item[@id='PropertyM:ConditionalAttributes.Series']/*" />
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(Internal.SeriesIndexConverter))]
        [EldevexDescription("ConditionalAttributes.Series")]
        [DefaultValue(-1)]
        public int Series
        {
            get
            {
                return m_series;
            }
            set
            {
                // The value also goes to the base class, and the owner reassigns point styles
                // because the filter changes which points match.
                m_series = value;
                base.Series = m_series;
                RecalculateCollection();
            }
        }

        /// <include file='RC.xml' path="Item[@id='MethodM:ConditionalAttributes.ToString']/*" />
        public override string ToString()
        {
            return Text;
        }
    }
}
