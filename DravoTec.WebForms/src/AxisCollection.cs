using System;
using System.Drawing;
using System.Web;

using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// DravoTec.WebForms.AxisCollection holds a collection of DravoTec.WebForms.Axis objects.
	/// </summary>
	public abstract class AxisCollection : RequiresAmbientCollection, IListPersist
	{
		/// <summary>
		/// Every axis collection is created holding its main axis at index 0.
		/// </summary>
		internal AxisCollection(IAmbient ambient) : base(ambient, true, (RepaintFlags)0x102F)
		{
			// --- a chart has always at least one axis
			// --- which can not be removed and to which
			// --- the remaining axes wrap around

			Axis axis = NewMainAxis();
			Add(axis);
		}
		
		protected abstract Axis NewMainAxis();

		int IListPersist.GetIndexes(out string[] indexNames)
		{
			indexNames = new string[1];
			indexNames[0] = "index";
			return 1;
		}

		void IListPersist.SetItem(int[] indexes, object obj)
		{
			// Add puts an item with index 0 in slot 0, replacing the main axis instead of adding
			// another.
			this.Add((Axis)obj);
		}

		void IListPersist.EnumeratedItemToIndex(object obj, out int[] indexes, out object item)
		{
			// --- indices in this case are known beforehand

			indexes = new int[1];
			item = obj;

			if(obj != null)
			{
				// Null entries keep index 0 in the new array.
				indexes[0] = ((Axis)obj).Index;
			}
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			// --- doesn't require special retrieval, but we
			// --- need to add the expected sets to the collection

			int index = indexes[0];
			// Fills with default axes until the requested index exists, e.g. asking for index 3 in
			// a collection of 1 adds three axes.
			while(index >= this.Count)
			{
				base.Add(NewItem()); 
			}

			return this[index];
		}


		internal void Arrange(ScaleInfoBase scaleInfo, IGraphicsEx graphics, RepaintFlags flags, ref Rectangle bounds)
		{
			// Each axis works on the same rectangle in turn, so later axes are placed in the space
			// left by earlier ones.
			Rectangle axisBounds = bounds;
			foreach(Axis axis in this)
				axis.PaintAxis(scaleInfo, graphics, ref axisBounds, flags);
			DrawingHelper.CopyRectangle(out bounds, ref axisBounds);
		}

		internal AxisPaint Paint(MarkerPainter painter, Rectangle[] bounds, AxisPaint seriesFlags)
		{
			AxisPaint axesFlags = AxisPaint.None;
			RepaintFlags rFlagsNf = 0;
			foreach(Axis axis in this)
			{
				AxisSection section;
				axesFlags |= axis.Paint(painter, bounds, ref rFlagsNf, seriesFlags, out section);
			}
			return axesFlags;
		}

		internal void Draw(MarkerPainter painter)
		{
			foreach(Axis axis in this)
				axis.PaintSections(painter);
		}
		
		internal IUIObject HitTest(MarkerPainter painter, Rectangle[] bounds, int mouseX, int mouseY, bool hitTest)
		{
			IUIObject tempObject;
			RepaintFlags rFlagsNf = 0;
			// Axes are tested in order and the first hit wins.
			foreach(Axis axis in this)
			{
				tempObject = axis.DetectHit(painter, mouseX, mouseY, bounds, ref rFlagsNf, hitTest);
				if(tempObject != null)
				{
					return tempObject;
				}
			}
			return null;
		}

		public override void RemoveAt(int index)
		{
			// Index 0 is never removed; asking for it is silently ignored.
			if(index != 0)
			{
				base.RemoveAt(index);
			}
		}

		protected void Add(Axis axis)
		{
			if(axis.Index == 0)
			{
				this[0] = axis;
			}
			else
			{
				base.Add(axis);
			}
		}

		public override void Clear()
		{
			// The main axis is kept across Clear so the collection never becomes empty.
			object axis = this[0];		// save Index 0 , can not be removed
			base.Clear();
			base.Add(axis);				// re-add main axis
		}

		internal void ReplaceAt(int index, Axis value)
		{
			if(index >= this.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if(value == null)
			{
				throw new ArgumentNullException();
			}
			Axis prevAxis = (Axis) this[index];

			this[index] = value;
			// The replacement takes over the old axis's position before the ambient is told of the
			// swap.
			value.Position = prevAxis.Position;
			Ambient.ReplaceAxis(prevAxis, value);
		}
	}
}
