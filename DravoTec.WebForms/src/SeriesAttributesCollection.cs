using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	/// <summary>
	/// The attributes of each series, in painting order. Reading a series past the end adds the
	/// series in between, so every series of the data has an entry. The collection is also the
	/// series legend: one entry per visible series, named by its text or "Series #n".
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class SeriesAttributesCollection : LabelAwareCollection, ILegendItemCollection, IRequiresAmbient, IPersistable
	{
		public SeriesAttributesCollection()
			: this(null)
		{
		}

		internal SeriesAttributesCollection(IAmbient ambient)
			: base(ambient, true, RepaintFlags.Legend | RepaintFlags.SeriesAttributes | RepaintFlags.Remap)
		{
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			Serialize(saving);
		}

		protected override object NewItem()
		{
			return new SeriesAttributes(Ambient, Count);
		}

		/// <summary>
		/// The attributes of series index; the entries up to it are created first when missing.
		/// </summary>
		public new SeriesAttributes this[int index]
		{
			get
			{
				if (index < 0)
					throw new ArgumentOutOfRangeException("index");
				while (Count <= index)
					base.Add(NewItem());
				return (SeriesAttributes)base[index];
			}
		}

		public void Add(SeriesAttributes item)
		{
			base.Add(item);
		}

		public void Insert(int index, SeriesAttributes item)
		{
			base.Insert(index, item);
		}

		public void Remove(SeriesAttributes item)
		{
			base.Remove(item);
		}

		/// <summary>
		/// Adds an entry for each series of data past the ones already held.
		/// </summary>
		public void AddRange(IData data)
		{
			a(data);
		}

		/// <summary>
		/// Keeps one entry per series of data: missing entries are added, and entries of series the
		/// data no longer has are kept for when it has them again.
		/// </summary>
		internal void a(IData data)
		{
			if (data == null)
				return;
			int series = data.Series;
			if (Count < series)
			{
				ArrayList items = new ArrayList(series - Count);
				for (int i = Count; i < series; i++)
					items.Add(new SeriesAttributes(Ambient, i));
				base.AddRange(items);
			}
		}

		/// <summary>
		/// The attributes of series, or null when the collection has no entry for it.
		/// </summary>
		internal SeriesAttributes a(int series)
		{
			if (series < 0 || series >= Count)
				return null;
			return (SeriesAttributes)base[series];
		}

		internal SeriesAttributes GetAttributes(int series)
		{
			return a(series);
		}

		/// <summary>
		/// Applies the attributes set on series to attributes; false when the series has no entry.
		/// </summary>
		internal bool a(int series, AttributesBase attributes)
		{
			SeriesAttributes item = a(series);
			if (item == null)
				return false;
			return item.Apply(attributes);
		}

		/// <summary>
		/// Removes one attribute from every series.
		/// </summary>
		internal void ClearAttribute(AttributeCode code)
		{
			foreach (SeriesAttributes item in (IEnumerable)this)
				item.RemoveAttribute(code);
		}

		/// <summary>
		/// Removes the text of every series, so they go back to their default names.
		/// </summary>
		internal void ClearText()
		{
			for (int i = 0; i < Count; i++)
				((ILabelCollection)this)[i] = null;
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable)this).GetEnumerator();
		}

		#region ILegendItemCollection

		bool ILegendItemCollection.ShowInLegend
		{
			get { return Count != 0; }
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		}

		int ILegendItemCollection.CountVisible()
		{
			int count = 0;
			for (int i = 0; i < Count; i++)
				if (Ambient == null || Ambient.IsSeriesVisible(i))
					count++;
			return count;
		}

		/// <summary>
		/// Series of line galleries are keyed with a line, except in 3D.
		/// </summary>
		bool ILegendItemCollection.DrawLine(PaintMarkBase psl)
		{
			return (psl.m_attributesThis.typeProp & GalleryProp.NeedPen) != 0 && !psl.IsFlag(AttributesFlags.Show3D);
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase psl, bool inverted, bool currentViewOnly, ref bool continousMarker)
		{
			psl.m_firstSeries = 0;
			psl.m_lastSeries = Count - 1;
			if (inverted)
				DrawingHelper.SwapInts(ref psl.m_firstSeries, ref psl.m_lastSeries);
			psl.m_seriesSign = inverted ? -1 : 1;
			// NextItem steps before it reads, so the walk starts one step before the first series.
			psl.m_currentSeries = psl.m_firstSeries - psl.m_seriesSign;
		}

		/// <summary>
		/// Moves to the next series (the next visible one unless includeHidden is set) and gets
		/// the painter ready to draw its key.
		/// </summary>
		bool ILegendItemCollection.NextItem(PaintMarkBase psl, bool includeHidden, out string keyText, out string legendText, out ILegendBoxItem item, out int itemIndex)
		{
			keyText = null;
			legendText = null;
			item = null;
			itemIndex = -1;
			do
			{
				if (psl.m_currentSeries == psl.m_lastSeries || Count == 0)
					return false;
				psl.m_currentSeries += psl.m_seriesSign;
			}
			while (!includeHidden && Ambient != null && !Ambient.IsSeriesVisible(psl.m_currentSeries));
			itemIndex = psl.m_currentSeries;
			psl.SelectSeries(psl.m_currentSeries);
			psl.SelectSeriesUIObject(psl.m_currentSeries);
			psl.CreateGDIObjects(false);
			SeriesAttributes series = (SeriesAttributes)base[itemIndex];
			legendText = series.ToString();
			item = series;
			return true;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase psl)
		{
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			args.Resolver = new SeriesPointResolver(chart, index, -1);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey)
		{
			sizeKey = Size.Empty;
			Size size = Size.Empty;
			freshSize = true;
			for (int i = 0; i < Count; i++)
				DrawingHelper.ExpandSize(gx.MeasureString(((SeriesAttributes)base[i]).ToString(), font).ToSize(), ref size);
			return size;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get { return this; }
		}

		#endregion
	}
}
