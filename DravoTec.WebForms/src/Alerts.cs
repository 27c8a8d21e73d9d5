/*
 * Defines a title that docks to the bottom by default and can be limited to the plot area, and a
 * typed collection that creates, holds, measures, paints and searches such titles. The collection
 * keeps a frame ambient and passes it to items already held when it is set, and to each item added
 * after that. Measuring passes one bounds rectangle and a running maximum size through each
 * title's Layout, in collection order.
 */
using System;
using System.ComponentModel;

namespace DravoTec.WebForms
{
	[
	DefaultProperty("Text"),
	TypeConverter(typeof(DravoTec.WebForms.Internal.InstanceDescriptorConverter))
	]
	public class TitleDockable : Title
	{
		public TitleDockable() 
		{
		}

		public TitleDockable(string text) : this() 
		{
			Text = text;
		}

		/// <summary>
		/// Bottom is the dock used when none is set, matching the DefaultValue on Dock.
		/// </summary>
		protected override DockArea DefaultDock 
		{
			get 
			{
				return DockArea.Bottom;
			}
		}

		[
		DefaultValue(DockArea.Bottom),
		NotifyParentProperty(true),
		Internal.EldevexDescription("TitleDockable.DockArea")
		]
		public new DockArea Dock
		{
			get { return base.Dock; }
			set
			{
				base.Dock = value;
				// The margin is recomputed after each assignment so it follows the new dock.
				UpdateMargin();			
			}
		}

		[
		DefaultValue(true),
		NotifyParentProperty(true),
		Internal.EldevexDescription("TitleDockable.PlotAreaOnly")
		]
		public bool PlotAreaOnly
		{
			get {return (Flags & TitleFlags.plotAreaOnly)!= 0;}

			set 
			{
				// Only the plotAreaOnly bit changes; other flag bits are kept.
				if (value)
					Flags |= TitleFlags.plotAreaOnly;
				else 
					Flags &= ~TitleFlags.plotAreaOnly;
				this.Repaint();
			}
		}
	}

	public sealed class TitleCollection
		: Internal.RequiresAmbientCollection, Internal.IRequiresFrameAmbient
	{
		Internal.IFrameAmbient frame;

		public TitleCollection() : this(null) { }

		public TitleCollection(Internal.IAmbient ambient)
			: base(ambient, true, Internal.RepaintFlags.Axes |
				Internal.RepaintFlags.Data | Internal.RepaintFlags.Legend)
		{
		}

		void Internal.IRequiresFrameAmbient.SetAmbient(Internal.IFrameAmbient ambient)
		{
			frame = ambient;
			foreach (object item in this)
				Internal.AmbientUtils.SetFrameAmbient(item, ambient);
		}

		protected override void SetAmbient(Internal.IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// The explicit cast throws unless the ambient is null or also implements
			// IFrameAmbient.
			frame = (Internal.IFrameAmbient) ambient;
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			// While frame is null, items are added without it and get it only when a frame is set
			// later.
			if (frame != null)
				Internal.AmbientUtils.SetFrameAmbient(item, frame);
			base.PrepareItemBeforeAdding(item, index);
		}

		protected override object NewItem()
		{
			return new TitleDockable();
		}

		internal void PaintTitles(MarkerPainter nativeRenderer, System.Drawing.Rectangle[] corners)
		{
			if (this.Count > 0)
				foreach (TitleDockable title in this)
				{
					// Each title gets a fresh empty rectangle by ref, so no bounds carry over
					// between titles.
					System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
					title.Draw(nativeRenderer, corners, 
						ref bounds, false, Internal.HighlightState.Normal);
				}
		}

		internal int MeasureTitles(Internal.IGraphicsEx graphics,
			Internal.RepaintFlags repaintFlags, ref System.Drawing.Rectangle bounds)
		{
			// Stays 0 for an empty collection; otherwise it holds whatever value the Layout calls
			// leave, with bounds also shared by ref.
			int maxSize = 0;
			foreach (TitleDockable title in this)
				if (title != null)
					title.Layout(graphics, repaintFlags, ref bounds, ref maxSize);
			return maxSize;
		}

		/// <summary>
		/// Returns the last title docked to dock that has none of the given flag bits set, or null
		/// if there is none.
		/// </summary>
		internal TitleDockable FindLastTitle(DockArea dock, TitleFlags flags)
		{
			TitleDockable result = null;
			foreach (TitleDockable title in this)
			{
				if (title.Dock != dock)
					continue;
				if ((title.Flags & flags) != 0)
					continue;
				// Later matches overwrite earlier ones, so the last wins; with flags 0, every
				// title on that dock qualifies.
				result = title;
			}
			return result;
		}

		public new TitleDockable this[int index] 
		{
			get 
			{
				return (TitleDockable) base[index];
			}
		}

		public void AddRange(TitleDockable [] items) 
		{
			base.AddRange(items);
		}
		
		public void Add(TitleDockable title) 
		{
			base.Add(title);
		}

		public void Insert(int index, TitleDockable title) 
		{
			base.Insert(index, title);
		}	
		
		public void CopyTo(TitleDockable [] items, int index) 
		{
			base.CopyTo(items, index);
		}
		
	}
}
