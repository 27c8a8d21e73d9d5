/*
 * Keeps a collection of label items together with lazy caches of how many labels are non-empty and
 * of the largest label size, and which items are widest and tallest. Items are registered as
 * owners' children when added, and their text changes arrive through ILabelTextOwner.a at
 * UpdateText. UpdateText adjusts the caches in place when it can, drops them when a maximum may
 * have shrunk, then asks the ambient to repaint. GetTextExtent fills the size cache on demand;
 * loading, clearing and some ambient changes invalidate it.
 */
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public abstract class LabelAwareCollection : RequiresAmbientCollection, IRequiresAmbient, IPersistable, ILabelCollection, ILabelTextOwner
	{
		/// <summary>
		/// True while maxExtent, widestIndex, tallestIndex and measureFont describe the current
		/// labels.
		/// </summary>
		private bool measured;

		/// <summary>
		/// True while notEmptyCount is current; the CountNotEmpty getter recounts when it is false.
		/// </summary>
		private bool countValid;

		private int widestIndex;

		private int tallestIndex;

		private Size maxExtent;

		private int notEmptyCount;

		private Font measureFont;

		int ILabelCollection.CountNotEmpty
		{
			get
			{
				if (!countValid)
				{
					CountNotEmptyLabels();
				}
				return notEmptyCount;
			}
		}

		bool ILabelCollection.IsEmpty
		{
			get
			{
				return base.Count == 0;
			}
		}

		string ILabelCollection.this[int index]
		{
			get
			{
				object obj = base[index];
				ILabelItem labelItem = obj as ILabelItem;
				return labelItem.Text;
			}
			set
			{
				object obj = base[index];
				ILabelItem labelItem = obj as ILabelItem;
				labelItem.Text = value;
			}
		}

		protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this(null, supportPosition, repaintFlags)
		{
		}

		protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
			: base(ambient, supportPosition, repaintFlags)
		{
			ClearCount();
			if (ambient != null)
			{
				ambient.ReloadLegendBox();
			}
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
			{
				Invalidate();
			}
			ambient.ReloadLegendBox();
		}

		void IPersistable.Serialize(bool forSaving, IPersistBase persist)
		{
			Serialize(forSaving);
		}

		/// <summary>
		/// Only loading drops the caches, since saving does not change label texts.
		/// </summary>
		protected void Serialize(bool saving)
		{
			if (!saving)
			{
				Invalidate();
			}
		}

		private void Invalidate()
		{
			measured = false;
			countValid = false;
		}

		/// <summary>
		/// The strict comparisons keep the first of equal sizes: widths 40, 60, 60 give widestIndex
		/// 1. An empty collection yields 0×0.
		/// </summary>
		private void MeasureAll(IGraphicsEx gx, Font font)
		{
			maxExtent = new Size(0, 0);
			ILabelCollection labelCollection = this;
			int count = base.Count;
			int num = 0;
			while (num < count)
			{
				Size size = gx.MeasureString(labelCollection[num], font).ToSize();
				if (size.Width > maxExtent.Width)
				{
					maxExtent.Width = size.Width;
					widestIndex = num;
				}
				if (size.Height > maxExtent.Height)
				{
					maxExtent.Height = size.Height;
					tallestIndex = num;
				}
				num++;
			}
		}

		/// <summary>
		/// Unlike the public Clear, this resets only the caches and keeps the items.
		/// </summary>
		void ILabelCollection.Clear()
		{
			ClearCount();
		}

		private void CountNotEmptyLabels()
		{
			countValid = true;
			notEmptyCount = 0;
			ILabelCollection labelCollection = this;
			int count = base.Count;
			for (int i = 0; i < count; i++)
			{
				string text = labelCollection[i];
				if (!string.IsNullOrEmpty(text))
				{
					notEmptyCount++;
				}
			}
		}

		Size ILabelCollection.GetTextExtent(IGraphicsEx gx, Font fontBase, bool cacheResult, out bool validMeasure)
		{
			Size result;
			// With a cache and either a new font or printing, only the cached widest and tallest
			// labels are remeasured, on the assumption that they stay the largest. A cached extent
			// returned unchanged reports validMeasure false.
			if (measured && (fontBase != measureFont || Ambient.ScaleInfo.IsPrinting) && gx != null)
			{
				ILabelCollection labelCollection = this;
				int width = (int)gx.MeasureString(labelCollection[widestIndex], fontBase).Width;
				int height = (int)gx.MeasureString(labelCollection[tallestIndex], fontBase).Height;
				validMeasure = true;
				result = new Size(width, height);
			}
			else
			{
				validMeasure = false;
				if (!measured)
				{
					MeasureAll(gx, fontBase);
					validMeasure = true;
					// Without cacheResult the full measurement is returned but the cache stays
					// invalid.
					if (cacheResult)
					{
						measured = true;
						measureFont = fontBase;
					}
				}
				result = maxExtent;
			}
			return result;
		}

		protected void ClearCount()
		{
			measured = false;
			countValid = false;
			tallestIndex = (widestIndex = 0);
			notEmptyCount = 0;
			maxExtent = new Size(0, 0);
		}

		protected void UpdateText(int index, string text)
		{
			int count = base.Count;
			ILabelCollection labelCollection = this;
			// An out-of-range index counts as an empty old text; nulls are treated as empty.
			string oldText = (index >= 0 && index < count) ? labelCollection[index] : string.Empty;
			if (oldText == null)
			{
				oldText = string.Empty;
			}
			if (text == null)
			{
				text = string.Empty;
			}
			bool changed = false;
			if (countValid)
			{
				bool oldEmpty = oldText.Length == 0;
				bool newEmpty = text.Length == 0;
				// The count moves only on empty to non-empty transitions or back.
				if (oldEmpty && !newEmpty)
				{
					changed = true;
					notEmptyCount++;
				}
				else if (!oldEmpty && newEmpty)
				{
					changed = true;
					notEmptyCount--;
				}
			}
			if (!measured)
			{
				changed = true;
			}
			else
			{
				Size oldSize = Size.Empty;
				Size newSize = Size.Empty;
				using (IGraphicsEx graphicsEx = DrawingHelper.CreateGraphicsEx(Ambient))
				{
					try
					{
						oldSize = graphicsEx.MeasureString(oldText, measureFont).ToSize();
						newSize = graphicsEx.MeasureString(text, measureFont).ToSize();
					}
					catch
					{
						measured = false;
					}
				}
				// If measuring failed, or the label that set the maximum width did not grow, the
				// maximum may have shrunk. For example, maxExtent width 80, old width 80 and new
				// width 50 forces a full remeasure.
				if (!measured || (newSize.Width <= oldSize.Width && oldSize.Width == maxExtent.Width))
				{
					measured = false;
					changed = true;
				}
				else
				{
					if (newSize.Width > maxExtent.Width)
					{
						maxExtent.Width = newSize.Width;
						widestIndex = index;
						changed = true;
					}
					if (newSize.Height > maxExtent.Height)
					{
						maxExtent.Height = newSize.Height;
						tallestIndex = index;
						changed = true;
					}
				}
			}
			// Nothing is repainted without an ambient or under the NoLegInvalidate style.
			if (Ambient == null || Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
			{
				return;
			}
			// The base flags are always sent. Further flags are added when a cache changed, and
			// another when the collection was empty before this update.
			RepaintFlags repaintFlags = (RepaintFlags)1048608;
			if (changed)
			{
				repaintFlags |= (RepaintFlags)4127;
				if (count == 0)
				{
					repaintFlags |= (RepaintFlags)65536;
				}
			}
			Ambient.Repaint(repaintFlags);
		}

		void ILabelTextOwner.a(int index, string text)
		{
			UpdateText(index, text);
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			// Ownership is set before UpdateText, so later edits to the item's text come back to
			// this collection.
			base.PrepareItemBeforeAdding(item, index);
			ILabelItem labelItem = item as ILabelItem;
			labelItem.SetOwner(this);
			UpdateText(index, labelItem.Text);
		}

		public override void RemoveAt(int index)
		{
			// Emptying the text first removes the label from the non-empty count.
			UpdateText(index, string.Empty);
			base.RemoveAt(index);
			if (index == widestIndex || index == tallestIndex)
			{
				measured = false;
			}
			// Later cached indexes shift down: widestIndex 4 becomes 3 after removing index 2.
			if (index < widestIndex)
			{
				widestIndex--;
			}
			if (index < tallestIndex)
			{
				tallestIndex--;
			}
		}

		public override void Clear()
		{
			base.Clear();
			ClearCount();
		}
	}
}
