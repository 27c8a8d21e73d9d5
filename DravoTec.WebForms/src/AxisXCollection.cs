/*
 * Typed view of the axis collection for X axes: reads cast items to AxisX, writes replace through
 * ReplaceAt, and Insert and Remove leave the main axis at index 0 in place.
 */
using System;
using System.Web;

using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// DravoTec.WebForms.AxisXCollection holds a collection of DravoTec.WebForms.AxisX objects.
	/// </summary>
	public sealed class AxisXCollection : AxisCollection
	{
		public AxisX this[int index]
		{
			get
			{
				return (AxisX) base[index];
			}
			
			set
			{
				// ReplaceAt throws on an index at or past Count or on a null value, and copies the
				// old axis's Position onto the new one.
				ReplaceAt(index, value);
			}
		}

		protected override object NewItem()
		{
			return new AxisX();
		}
		
		protected override Axis NewMainAxis()
		{
			return new AxisX(true);
		}
		
		internal AxisXCollection(IAmbient ambient) : base(ambient){}

		internal void ArrangeAxes(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int zIndex, int zViewPosition)
		{
			foreach(Axis axis in this)
				axis.DrawAxis(scaleInfo, graphics, zIndex, zViewPosition, 0, 0);
		}

		public void AddRange(AxisX[] items)
		{
			foreach(AxisX item in items)
				Add(item);
		}

		public void Add(AxisX item)
		{

			base.Add(item);
		}
		
		public void Insert(int index, AxisX item)
		{
			// Index 0 holds the main axis, so an insert there goes to 1 instead.
			if(index == 0)
				index = 1;
			base.Insert(index, item);
			Repaint();
		}
		
		public void CopyTo(AxisX[] items, int item)
		{
			base.CopyTo(items, item);
		}
		
		public void Remove(AxisX item)
		{
			if(item.Index != 0)
				base.Remove(item);
		}
	}
}
