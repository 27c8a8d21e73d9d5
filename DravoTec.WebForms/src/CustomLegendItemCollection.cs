namespace DravoTec.WebForms
{
    using DravoTec.WebForms.Adornments;
    using DravoTec.WebForms.Internal;
    using System;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents a typed collection of custom legend items.
    /// </summary>
    public sealed class CustomLegendItemCollection : PointAttributesAwareCollection, ILegendItemCollection
    {
        /// <summary>
        /// Creates a new instance of the <see cref="CustomLegendItemCollection"/> class.
        /// </summary>
        public CustomLegendItemCollection()
            : this(null)
        {
        }

        /// <summary>
        /// A null ambient is allowed; items created before the collection is attached get their
        /// ambient later.
        /// </summary>
        internal CustomLegendItemCollection(IAmbient ambient)
            : base(ambient, RepaintFlags.Legend | RepaintFlags.Simple)
        {
        }

        bool ILegendItemCollection.DrawLine(PaintMarkBase mark)
        {
            // The mark's current series number is used directly as the index into this collection,
            // so custom item N answers for series N.
            CustomLegendItem item = this[mark.m_currentSeries];
            // A missing entry yields false, so no line is drawn rather than failing.
            return item is null ? false : item.ShowLine;
        }
        
        /// <summary>
        /// Gets the <see cref="CustomLegendItem"/> by index.
        /// </summary>
        public new CustomLegendItem this[int index] => (CustomLegendItem)base[index];

        /// <summary>
        /// Creates a new <see cref="CustomLegendItem"/> and returns it.
        /// </summary>
        /// <returns>A newly created <see cref="CustomLegendItem"/>.</returns>
        protected override object NewItem() => new CustomLegendItem(Ambient);
        
        /// <summary>
        /// Copies the elements of current collection into an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="items">The one-dimensional Array that is the destination of the elements copied from current collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(CustomLegendItem[] items, int index)
        {
            // These typed wrappers only narrow the parameter type; behaviour, including repaint,
            // is the base collection's.
            base.CopyTo(items, index);
        }

        /// <summary>
        /// Adds a <see cref="CustomLegendItem"/> to the collection.
        /// </summary>
        /// <param name="item">An instance of the <see cref="CustomLegendItem"/> to add to the collection.</param>
        public void Add(CustomLegendItem item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Inserts a <see cref="CustomLegendItem"/> into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value will be inserted.</param>
        /// <param name="item">The <see cref="CustomLegendItem"/> to insert into the collection.</param>
        public void Insert(int index, CustomLegendItem item)
        {
            base.Insert(index, item);
        }

        /// <summary>Gets a value indicating the index of a <see cref="CustomLegendItem"/> in the collection.</summary>
        /// <param name="item">An instance of the <see cref="CustomLegendItem"/> to get the index of.</param>
        /// <returns>An integer value indicating the index of item within current collection.</returns>
        public int IndexOf(CustomLegendItem item)
        {
            return base.IndexOf(item);
        }

        /// <summary>Checks if a <see cref="CustomLegendItem"/> is stored in the collection.</summary>
        /// <param name="item">An instance of the <see cref="CustomLegendItem"/> to check for membership.</param>
        /// <returns>A boolean value indicating whether a specified <see cref="CustomLegendItem"/> object exists within this collection.</returns>
        public bool Contains(CustomLegendItem item)
        {
            return base.Contains(item);
        }

        /// <summary>
        /// Removes a <see cref="CustomLegendItem"/> from the collection.
        /// </summary>
        /// <param name="item">An instance of the <see cref="CustomLegendItem"/> to remove from this collection.</param>
        public void Remove(CustomLegendItem item)
        {
            base.Remove(item);
        }
    }
}
