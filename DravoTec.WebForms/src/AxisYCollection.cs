using System;
using System.Web;

using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// DravoTec.WebForms.AxisYCollection holds a collection of DravoTec.WebForms.AxisY objects.
	/// </summary>
	public sealed class AxisYCollection : AxisCollection, IRequiresAmbient
	{
		private Pane pane;

		internal AxisYCollection(IAmbient ambient, Pane pane) : base(ambient)
		{
			this.pane = pane;
			// the main axis is created after the pane so
			// we need to fix it now

			foreach(AxisY item in this)
				item.SetPane(this.pane);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// After the ambient changes, every axis is relinked to this collection's pane.
			foreach(AxisY item in this)
				item.SetPane(pane);
		}

		public AxisY this[int index]
		{
			get
			{
				return (AxisY) base[index];
			}
			
			set
			{
				ReplaceAt(index, value);
			}
		}

		protected override object NewItem()
		{
			return new AxisY();
		}
		
		protected override Axis NewMainAxis()
		{
			return new AxisY(true);
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			// the main axis is created before the pane, so we will
			// fix the reference later

			((AxisY) item).SetPane(this.pane);
			base.PrepareItemBeforeAdding(item, index);
		}


		public void AddRange(AxisY[] items)
		{
			foreach(AxisY item in items)
				this.Add(item);
		}

		/// <summary>
		/// Adds a DravoTec.WebForms.AxisY to the collection.
		/// </summary>
		/// <param name="item">The DravoTec.WebForms.AxisY instance to be added.</param>
		public void Add(AxisY item)
		{
			base.Add(item);
		}
		
		public void Insert(int index, AxisY item)
		{
			// Slot 0 is reserved for the main axis, so an insert there lands at index 1.
			if(index == 0)
				index = 1;
			base.Insert(index, item);
		}
		
		public void CopyTo(AxisY[] items, int item)
		{
			base.CopyTo(items, item);
		}
		
		public void Remove(AxisY item)
		{
			// The main axis is never removed; the call is ignored for it.
			if(item.Index != 0)
				base.Remove(item);
		}
	}
}
