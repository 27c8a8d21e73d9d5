/*
 * Keeps a chart's annotation objects in paint order and handles their painting, selection,
 * grouping, clipboard transfer and mouse-driven moving and resizing. ApplyAnchoring paints the
 * list in order, applies anchor rules when the paint or plot area has changed, and stores those
 * areas for the next pass (and for persistence). Mouse handling is stateful: HandleMouseMove
 * hit-tests while idle, TryStartDrag records the hit and start point, further moves draw live
 * feedback, and ProcessMouseAction commits or cancels the drag. Selection and ActiveObject are
 * shared by all these paths, and isDirty is raised by each edit.
 */
namespace DravoTec.WebForms.Annotation
{
	using System;
	using System.Globalization;
	using System.Collections;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	using DravoTec.WebForms;
	using DravoTec.WebForms.Internal;
	
	/// <summary>
	///		Collection of annotation objects in a chart.
	/// </summary>
	public class AnnotationList : AnnotationListBase, IPersistable
	{
		#region VARIABLES

		/// <summary>
		/// During a drag, mouse moves are ignored when the hit state contains every bit of this
		/// combination.
		/// </summary>
		const HitFlag DragLockFlags = (HitFlag)80;

		/// <summary>
		/// When non-null, the mouse is in creation mode: the cursor stays a cross and a cancelled
		/// drag deletes the selection.
		/// </summary>
		internal Type AnnotationType;
		/// <summary>
		/// Defaults given to objects made by CreateObject, updated by SetPaletteColor.
		/// </summary>
		internal Color FillColor, BorderColor;
		/// <summary>
		/// Selection handles are drawn at the end of the final ApplyAnchoring pass only while this
		/// is set.
		/// </summary>
		internal bool NeedsRefresh;
		internal Point DragStartPoint, LastMousePoint;
		/// <summary>
		/// Result of the last hit test; its low four bits index the cursors table.
		/// </summary>
		internal HitFlag HitState;
		internal AnnotationObject HitObject;

		/// <summary>
		/// Union of the bounds of the objects painted in the last clipped pass.
		/// </summary>
		Rectangle paintrect;
		Cursor[] cursors;
		/// <summary>
		/// Selection bounds taken at drag start, invalidated when the drag ends.
		/// </summary>
		Rectangle drawrect;
		/// <summary>
		/// True once a drag has drawn feedback at least once.
		/// </summary>
		bool moved;
		/// <summary>
		/// True between TryStartDrag and the end or cancel in ProcessMouseAction.
		/// </summary>
		bool doaction;
		/// <summary>
		/// Plot and paint areas from the last final pass, with the plot relative to the paint area;
		/// they drive anchor change detection and are persisted.
		/// </summary>
		Rectangle drawrectcopy;
		Rectangle paintrectcopy;
		int current;
		internal SelectionList Selection;
		internal AnnotationObject ActiveObject;
		internal AttachMode DefaultAttachMode;
		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// The cursor table order matters because it is indexed directly by the hit state bits.
		/// </summary>
		public AnnotationList(Annotations annotations) : base(annotations)
		{
			this.FillColor = Color.Transparent;
			this.BorderColor = Color.Black;
			this.ActiveObject = null;
			this.HitObject = null;
			this.doaction = false;
			this.AnnotationType = null;
			this.cursors = new Cursor[8];
			this.cursors[0] = Cursors.Arrow;
		    this.cursors[1] = Cursors.SizeAll;
		    this.cursors[2] = Cursors.SizeWE;
		    this.cursors[3] = Cursors.SizeNS;
		    this.cursors[4] = Cursors.SizeNWSE;
		    this.cursors[5] = Cursors.SizeNESW;
		    this.cursors[6] = Cursors.Cross;
		    this.cursors[7] = Cursors.IBeam;
			this.Selection = new SelectionList(annotations);
			this.paintrect = Rectangle.Empty;
			this.DefaultAttachMode = AttachMode.Point;
			this.NeedsRefresh = false;
		}

		/// <summary>
		/// With no owner, Annotations must be assigned later; the setter also updates Selection.
		/// </summary>
		public AnnotationList() : this((Annotations)null)
		{
		}

		#endregion

		#region PROTs

		/// <summary>
		/// Null when the list has no owner.
		/// </summary>
		IContainerX Container { get {return this.Annotations != null ? this.Annotations.Container : null; } }

		internal override Annotations Annotations
		{
			get { return base.Annotations; }
			set 
			{
				base.Annotations = value;
				// The selection must share the list's owner, so it is updated with it.
				this.Selection.Annotations = value; 
			}
		}
		#endregion

		#region PUBLIC

		/// <summary>
		/// Index of the object currently painted by Chart.
		/// </summary>
		public int CurrentObjectIndex
		{
			get { return this.current; }
		}

		#endregion

		#region INTERNALS

		/// <summary>
		/// Called once with before true and once with before false; each object is painted only in
		/// the pass matching its PaintBefore. If dpix and dpiy are both nonzero they are the target
		/// resolution and the screen resolution is the other end of the scaling; otherwise both
		/// pairs equal the graphics resolution. An empty r paints every object without clipping;
		/// otherwise objects are painted only where they overlap their area.
		/// </summary>
		internal void ApplyAnchoring(IGraphicsEx graph, Rectangle r, bool hideSelection, bool before, int dpix, int dpiy) 
		{
			int rdpix = 0, rdpiy = 0, dx = 0, dy = 0;

			if (dpix != 0 && dpiy != 0)
			{
				Graphics screen = this.Container.CreateGraphics();
				dx = (int)screen.DpiX;
				dy = (int)screen.DpiY;
				rdpix = dpix;
				rdpiy = dpiy;
				screen.Dispose();
			}
			else
			{
				dx = rdpix = (int)graph.Graphics.DpiX;
				dy = rdpiy = (int)graph.Graphics.DpiY;
			}
			
			Point first = new Point(rdpix, rdpiy);
			Point second = new Point(dx, dy);

			this.paintrect = Rectangle.Empty;
			bool rempty = r.IsEmpty;
			Rectangle plot = this.Container.PlotArea;
			Region clip = graph.Clip;
			Region clip2 = new Region(plot);

			// Both flags are false on the very first pass, when no area has been stored yet, so no
			// anchoring is applied.
			bool paintChanged = this.paintrectcopy.IsEmpty ? false : !r.Equals(this.paintrectcopy);
			bool plotChanged = this.paintrectcopy.IsEmpty ? false : !plot.Equals(this.paintrectcopy);

			// Unscale coordinates:
			Rectangle scaledRect = r;
			Rectangle scaledPlot = plot;
			Rectangle scaledPaint = this.paintrectcopy;
			Rectangle scaledDraw = this.drawrectcopy;
			RectangleGeometry.ScaleRectangle(ref scaledRect, second, first);
			RectangleGeometry.ScaleRectangle(ref scaledPlot, second, first);
			RectangleGeometry.ScaleRectangle(ref scaledPaint, second, first);
			RectangleGeometry.ScaleRectangle(ref scaledDraw, second, first);

			// Counted for every object, including skipped ones, so CurrentObjectIndex matches the
			// list position while painting.
			this.current = -1;
			foreach(AnnotationObject point in this) 
			{
				this.current++;
				if (point.PaintBefore != before)
					continue;

				bool poo = point.PlotAreaOnly;
				Rectangle area, newArea, oldArea;
				// Plot-only objects anchor against the plot area, taken relative to the paint area
				// to match the stored drawrectcopy.
				if (poo)
				{
					area = plot;
					newArea = scaledPlot;
					newArea.Offset(-scaledRect.X, -scaledRect.Y);
					oldArea = scaledDraw;
				}
				else
				{
					area = r;
					newArea = scaledRect;
					oldArea = scaledPaint;
				}
				bool changed = poo ? plotChanged : paintChanged;

				// Objects with AttachState 0 are kept relative to the paint area; they are moved
				// into place to paint and moved back afterwards.
				if (point.AttachState == 0)
				{
					if (changed)
					{
						AnchorStyles anchor = point.Anchor;
						// With no anchor the object stays centred: if the area grows from 200 to
						// 260 wide, Left rises by 30.
						if (anchor == AnchorStyles.None)
						{
							point.Top += (newArea.Height - oldArea.Height) / 2;
							point.Left += (newArea.Width - oldArea.Width) / 2;
						}
						else
						{
							// Right with Left stretches the width by the change; Right alone
							// shifts the object, so a 60 wide growth moves Left by 60.
							if ((anchor & AnchorStyles.Right) != 0)
							{
								if ((anchor & AnchorStyles.Left) != 0)
									point.Width += newArea.Width - oldArea.Width;
								else
									point.Left += newArea.Width - oldArea.Width;
							}
							if ((anchor & AnchorStyles.Bottom) != 0)
							{
								if ((anchor & AnchorStyles.Top) != 0)
									point.Height += newArea.Height - oldArea.Height;
								else
									point.Top += newArea.Height - oldArea.Height;
							}
							// The plot area can also move inside the paint area, so left and top
							// anchored plot-only objects follow its origin.
							if (poo)
							{
								if ((anchor & AnchorStyles.Left) != 0)
									point.Left += newArea.Left - oldArea.Left;
								if ((anchor & AnchorStyles.Top) != 0)
									point.Top += newArea.Top - oldArea.Top;
							}
						}
					}
					point.MoveBy(scaledRect.Left, scaledRect.Top);
				}

				// A true result means the bounds were changed for this resolution and must be
				// restored after painting.
				bool resized = point.ResizeToPoints(first, second);
				if (rempty)
					point.PaintObject(graph);
				else
				{
					Rectangle rect = point.Bounds;
					this.paintrect = Rectangle.Union(this.paintrect, rect);
					// Plot-only objects are clipped to the plot for their own paint, then the
					// earlier clip is put back.
					if (poo)
						graph.Clip = clip2;
					if (!RectangleGeometry.IsDegenerate(Rectangle.Intersect(area, rect)))
						point.PaintObject(graph);
					if (poo)
						graph.Clip = clip;
				}

				if (resized)
					point.RestoreBounds();
				if (point.AttachState == 0)
					point.MoveBy(-scaledRect.X, -scaledRect.Y);
			}

			if (clip != null)
				clip.Dispose();
			clip2.Dispose();

			// Only the final pass draws handles and stores the areas, so the before pass sees the
			// same stored areas.
			if (before)
				return;

			if (this.NeedsRefresh && !hideSelection)
			{
				foreach (AnnotationObject point in this.Selection)
				{
					if (rempty)
						point.DrawSelectionHandles(graph);
					else if (!RectangleGeometry.IsDegenerate(Rectangle.Intersect(r, point.Bounds)))
						point.DrawSelectionHandles(graph);
				}
			}

			// The stored plot is kept relative to the paint rectangle.
			plot.Offset(-r.X, -r.Y);
			this.drawrectcopy = plot;
			this.paintrectcopy = r;
		}

		/// <summary>
		/// Add new annotation object.
		/// </summary>
		internal AnnotationObject CreateObject(Type type, int x0, int y0, int x1, int y1) 
		{
			// Uses the type's parameterless constructor; a null type or one without such a
			// constructor yields null and nothing is added.
			ConstructorInfo cons = null;
			AnnotationObject p = null;

			if (type != null)
				cons = type.GetConstructor(new Type[] {  });
			if (cons != null)
				p = (AnnotationObject)cons.Invoke(BindingFlags.Default, null, new object[] {  }, CultureInfo.CurrentCulture);
			if (p != null) 
			{
				this.Add(p);
				p.SetAttach(this.DefaultAttachMode, (double[])null);
				base.isDirty = true;
				// The object is placed at (x0, y0) and then sized by (x1, y1) from its C grip
				// before the current default colors are applied.
				p.MoveBy(x0, y0, true);
				p.ResizeBy(x1, y1, true, HitFlag.C);
				p.Color = this.FillColor;
				p.Border.Color = this.BorderColor;
				return p;
			}
			return null;
		}

		/// <summary>
		/// Determins if there are annotation objects that can be grouped.
		/// </summary>
		/// <returns>True if there are at least two annotation objects in the selection list.</returns>
		internal bool HasMultipleObjects()
		{
			if(!this.HasSelection())
				return false;
			return this.Selection.Count > 1;
		}

		/// <summary>
		/// Editing needs exactly one selected object, and that object must allow resizing.
		/// </summary>
		internal bool CanEditSelection()
		{
			if(this.HasSelection())
			{
				if(this.HasMultipleObjects())
					return false;
				return this.Selection[0].CanResize();
			}
			return false;
		}

		internal void ResetSelection(bool show)
		{
			this.Selection.DetachAll();
		}

		internal Rectangle GetSelectionBounds()
		{
			return this.Selection.GetUnionBounds();
		}

		internal bool HasSelection()
		{
			return !(Selection.Count == 0);
		}

		internal void ClearSelection()
		{
			this.SelectObject(null, false, false);
		}
				
		/// <summary>
		/// Either argument may be null; the old object loses its highlight before the new one gains
		/// it.
		/// </summary>
		internal void SetActiveObject(AnnotationObject active)
		{
			if (this.ActiveObject != null)
				this.ActiveObject.OnHighlightChanged(false);
			this.ActiveObject = active;
			if (this.ActiveObject != null)
				this.ActiveObject.OnHighlightChanged(true);
		}

		internal void ResizeSelection(int x1, int y1, bool bstart) 
		{
			base.isDirty = true;
			this.Selection.ApplyLayout(x1, y1, bstart, true);
		}

		/// <summary>
		/// Returns false and changes nothing on an empty selection. A highlighted hit object is
		/// about to be removed, so the hit state is cleared first.
		/// </summary>
		internal bool DeleteSelection() 
		{
			if (!HasSelection())
				return false;

			base.isDirty = true;
			if (this.HitObject != null && this.HitObject.IsHighlighted())
			{
				this.HitState = HitFlag.NoHit;
				this.HitObject = null;
			}
			this.ResetSelection(true);
			foreach (AnnotationObject p in this.Selection)
				this.Remove(p);
			this.Selection.Clear();
			return true;
		}

		internal void ResizeSelectionWithFlags(int x1, int y1, bool bstart, HitFlag hit) 
		{
			base.isDirty = true;
			this.Selection.ApplyHitResult(x1, y1, bstart, hit);
		}

		/// <summary>
		/// Members are taken from the list in list order by their highlight, then removed through
		/// DeleteSelection; the group goes to the end of the list and becomes the only selection.
		/// </summary>
		internal void GroupSelection() 
		{
			AnnotationGroup group = null;

			if (!HasMultipleObjects())
				return;
			base.isDirty = true;
			group = new AnnotationGroup(); 
			foreach (AnnotationObject o in this) 
			{
				if (o.IsHighlighted())
					group.Add(o);
			}
			group.RecalcBounds();
			this.DeleteSelection();
			this.Add(group);
			this.SelectObject(group, false, false);
		}

		/// <summary>
		/// Runs only when exactly one group is selected. The group's members replace the selection,
		/// the group leaves the list, and AddSelectedObjects appends the members highlighted.
		/// </summary>
		internal void UngroupSelection() 
		{
			AnnotationGroup group;
			AnnotationObject p;

			if (!CanEditSelection() || !(this.Selection[0] is AnnotationGroup))
				return;
			base.isDirty = true;
			this.ResetSelection(true);
			// The single object in the selection is known to be an AnnotationGroup here, as
			// checked above.
			p = (AnnotationObject)this.Selection[0];
			group = (AnnotationGroup)p;
			this.ClearSelection();
			foreach (AnnotationObject obj in group.points)
				this.Selection.Add(obj);
			this.List.Remove(group);
			this.ResetSelection(true);
			this.AddSelectedObjects(true);
			this.ResetSelection(true);
		}
		
		/// <summary>
		/// Moves the selected objects to the end of the list, in selection order; painting goes
		/// front to back and HitTest2 scans from the end, so they are drawn last and hit first.
		/// </summary>
		internal void SyncListWithSelection() 
		{
			System.Collections.ArrayList position = new System.Collections.ArrayList(this.Count);
			foreach (AnnotationObject obj in this.List)
				if (!this.Selection.Contains(obj))
					position.Add(obj); //Build first new list
			foreach (AnnotationObject obj in this.Selection)
				position.Add(obj);	//Add selected objects to the end of the list
			this.List.Clear();
			foreach (object o in position)	//Remove all objects
				this.List.Add(o);		//and add them again in correct order.
			this.ResetSelection(false);
		}

		/// <summary>
		/// The opposite reordering: selected objects go to the start, so they are drawn first and
		/// hit last.
		/// </summary>
		internal void SyncSelectionWithList() 
		{
			System.Collections.ArrayList position = new System.Collections.ArrayList(this.Count);
			foreach (object o in this.Selection)	//New objects at beginning
				position.Add(o);			//of list
			foreach (AnnotationObject obj in this.List)
			{
				if (!this.Selection.Contains(obj))
					position.Add(obj); //Build first new list
			}
			this.List.Clear();
			foreach (object o in position)
				this.List.Add(o);
			this.ResetSelection(false);
		}

		/// <summary>
		/// The colour becomes the default for new objects and is applied to the whole selection;
		/// true sets fill, false sets border.
		/// </summary>
		internal void SetPaletteColor(int colorid, bool foreorback) 
		{
			Color color;
			
			base.isDirty = true;
			color = this.Container.GetPaletteColors()[colorid];

			if(foreorback) //foreorback = false: border color, foreorback = true: fill color
			{
				this.FillColor = color;
				this.Selection.SetAttribute(StdAttr.Color, 0, color);
			}
			else
			{
				this.BorderColor = color;
				this.Selection.SetAttribute(StdAttr.BorderColor, 0, color);
			}
			this.ResetSelection(true);
		}

		/// <summary>
		/// Selection handles are tested first, newest first, then every object's pixels from the
		/// end of the list. retGrip holds the last tested result, and stays unchanged when both
		/// lists are empty.
		/// </summary>
		internal AnnotationObject HitTest2(Point p, ref HitFlag retGrip )
		{
			AnnotationObject curpoint = null;
			HitFlag retGrip2 = HitFlag.NoHit;

			int i = this.Selection.Count - 1;
			while( i >= 0 )
			{
				curpoint = (AnnotationObject)Selection[i];
				retGrip = retGrip2 = curpoint.HitTestHandles(p);
				if(retGrip2 > 0)
					return curpoint;
				i--;
			}
			
			i = this.Count - 1;
			while( i >= 0 )
			{
				curpoint = (AnnotationObject)this[i];
				retGrip = retGrip2 = curpoint.HitTestPixel(p);
				if(retGrip2 > 0)
					return curpoint;
				i--;
			}
			return null;
		}

		/// <summary>
		///  Copy current selection to the Clipboard
		/// </summary>
		internal void CopyToClipboard() 
		{
			// The selection is written under the name "Selection", which PasteFromClipboard reads
			// back; clipboard failures are ignored.
			IPersistBase serializer;
			MemoryStream ms = new MemoryStream();
			serializer = this.Container.CreateBinaryWriter(ms);

			serializer.Serialize("Selection", this.Selection, null, ObjFlags.Source);
			try
			{
                Clipboard.SetDataObject(new ClipboardPayload(ms), false);
            }
            catch
            {
            }
		}
	
		/// <summary>
		/// Missing or unreadable clipboard data returns without touching the list.
		/// </summary>
		internal void PasteFromClipboard()
		{
			object data = null;
			ClipboardPayload mem;
			IPersistBase serializer;

			try
			{
    			data = Clipboard.GetDataObject().GetData(typeof(ClipboardPayload));
			}
			catch
			{
				return;
			}
			mem = data as ClipboardPayload;
			if (mem == null)
				return;
				
			serializer = this.Container.CreateBinaryReader(mem.Get());
			this.ClearSelection(); 	//clear the selectedlist
			// The field is replaced by the deserialized list, so its owner is set directly instead
			// of through the Annotations setter.
			this.Selection = (SelectionList)serializer.Serialize("Selection", this.Selection, null, ObjFlags.Source);
			this.Selection.Annotations = this.Annotations;
			
			foreach (AnnotationObject point in this.Selection)
			{
				this.Add(point);
				// Pasted copies are shifted by 10 pixels each way so they do not hide the
				// originals.
				point.MoveBy(10, 10, true);		//move copied object a little bit
				point.SetHighlighted(true);		//visible selectors
			}
		}

		/// <summary>
		/// Returns false only when the object is already highlighted and bshift is set, leaving
		/// everything unchanged. With bselect a highlighted object is toggled off; without bselect
		/// the whole selection is cleared first, so ClearSelection passes null. The active object
		/// is dropped unless it is the one being selected.
		/// </summary>
		internal bool SelectObject(AnnotationObject point, bool bselect, bool bshift)
		{
			bool b = point != null && point.IsHighlighted();

			if (b && bshift)
				return false;

			if (point != this.ActiveObject)
				this.SetActiveObject(null);

			if (b && bselect)
			{
				if (this.Selection.Contains(point))
					this.Selection.Remove(point);
				point.SetHighlighted(false);
				return true;
			}

			if (!bselect)
			{
				foreach (AnnotationObject p in this.Selection)
					p.SetHighlighted(false);
				this.Selection.Clear();
			}

			if (point != null)
			{
				this.Selection.Add(point);
				point.SetHighlighted(true);
			}
			return true;
		}

		internal void AddSelectedObjects(bool show)
		{
			base.isDirty = true;
			foreach (AnnotationObject p in this.Selection)
			{
				if (show)
					p.SetHighlighted(true);
				this.Add(p);
			}
		}
		
		/// <summary>
		/// Needs a hit from HandleMouseMove. An Activate hit only sets the active object and starts
		/// no drag. If the Select step finds the object already selected, Multi is cleared.
		/// </summary>
		internal bool TryStartDrag( Point point, bool bCtrl )
		{
			if( this.HitObject == null )
				return false;

			if( ( this.HitState & HitFlag.Select ) == HitFlag.Select )
			{
				if( !this.SelectObject( this.HitObject, bCtrl, true ) )
					this.HitState &= ~HitFlag.Multi;
			}

			if( ( this.HitState & HitFlag.Activate ) == HitFlag.Activate )
			{
				this.SetActiveObject( this.HitObject );
				return true;
			}
			
			// CTRL-key is pressed
			if( bCtrl )
				this.HitState |= HitFlag.Multi;
		
			this.doaction = true;
			this.moved = false;
			this.LastMousePoint = this.DragStartPoint = point;
			this.drawrect = this.GetSelectionBounds();
			return true;
		}
		
		/// <summary>
		/// Returns false only when idle and the pointer is over no object.
		/// </summary>
		internal bool HandleMouseMove (Point point, bool bCtrl)
		{
			GraphicsEx g = null;
			Size NewSize = Size.Empty;
			Control window = (Control)this.Container.Window;

			if( !this.doaction )
			{
				if( this.AnnotationType != null )
				{
					window.Cursor = Cursors.Cross;
					return true;
				}

				AnnotationObject hit = this.HitObject = this.HitTest2( point, ref this.HitState );
				if( hit != null )
				{
					window.Cursor = this.cursors[(int)this.HitState & 15];
					return true;
				}

				// mouse outside any objects
				window.Cursor = Cursors.Arrow;
				return false;
			} 

			window.Cursor = this.cursors[(int)this.HitState & 15];
			// A drag with the locked bits, or a move to the same point, changes nothing.
			if( ( this.HitState & DragLockFlags ) == DragLockFlags )
				return true;

			if( point.X == this.LastMousePoint.X && point.Y == this.LastMousePoint.Y )
				return true;

			g = new GraphicsEx(this.Container.CreateGraphics());
			// Feedback is painted before the change only when an earlier move has already drawn
			// it, and again after the change.
			if( this.moved )
				this.Selection.PaintAllSafe(g);

			ComputeDragSize(ref NewSize, point, this.HitState, bCtrl);
			if ( ( this.HitState & HitFlag.Move ) != HitFlag.Move )
			{
				// resize object
				ResizeSelectionWithFlags( NewSize.Width, NewSize.Height, false, this.HitState );
			}
			else
			{
				// move object
				ResizeSelection( NewSize.Width, NewSize.Height, false );
			}

			this.Selection.PaintAllSafe(g);
			g.Dispose();
			this.moved = true;
			this.LastMousePoint = point;
			return true;
		}
		
		internal bool HandleMouseDown(Point point, bool bctrl)
		{
			return this.ProcessMouseAction(point, bctrl, false);
		}

		/// <summary>
		/// Ends a drag; returns false when none is active or the hit holds Capture. A drag without
		/// movement becomes a click, passing the Multi and Select bits to SelectObject.
		/// </summary>
		internal bool ProcessMouseAction(Point point, bool bctrl, bool cancel)
		{
			Size size = new Size(0, 0);
			IGraphicsEx g;

			if (!this.doaction) 
				return false;

			if ((this.HitState & HitFlag.Capture) == HitFlag.Capture) 
				return false;

			this.doaction = false;

			if (!this.moved)
			{
				this.SelectObject(this.HitObject, (this.HitState & HitFlag.Multi) == HitFlag.Multi, (this.HitState & HitFlag.Select) == HitFlag.Select);
				return true;
			}

			if (cancel)
			{
				g = new GraphicsEx(this.Container.CreateGraphics());
				this.Selection.PaintAllSafe(g);
				g.Dispose();

				// In creation mode the new object is dropped; otherwise a zero offset from the
				// start returns the selection to where it began.
				if (this.AnnotationType != null)
					this.DeleteSelection();
				else
					this.ResizeSelection(0, 0, true);
				return true;
			}

			size = new Size(0, 0);
			this.ComputeDragSize(ref size, point, this.HitState, bctrl);

			if ((this.HitState & HitFlag.Move) != HitFlag.Move) 
				this.ResizeSelectionWithFlags(size.Width, size.Height, true, this.HitState);
			else
				this.ResizeSelection(size.Width, size.Height, true);

			this.ResetSelection(false);
			// Invalidates the selection bounds recorded when the drag began.
			this.Container.Invalidate(this.drawrect);
			return true;
		}

		/// <summary>
		/// Gives the offset from the drag start. When constraining, a move keeps only the larger
		/// axis and a resize copies it to the other: an offset of (30, 10) becomes (30, 0) for a
		/// move and (30, 30) for a resize. Equal magnitudes take the second branch.
		/// </summary>
		internal void ComputeDragSize(ref Size newsize, Point point, HitFlag nHit, bool bShift) 
		{
			int absx, absy;

			newsize.Width = point.X - this.DragStartPoint.X;
			newsize.Height = point.Y - this.DragStartPoint.Y;

			if (!bShift)
				return;

			absx = Math.Abs(newsize.Width);
			absy = Math.Abs(newsize.Height);
			if (absx > absy) 
			{
				if ((this.HitState & HitFlag.Move) != 0)
					newsize.Height = 0;
				else
					newsize.Height = newsize.Width;
			}
			else 
			{
				if ((this.HitState & HitFlag.Move) != 0)
					newsize.Width = 0;
				else
					newsize.Width = newsize.Height;
			}
		}


		/// <summary>
		/// Saves and loads the stored paint and plot areas, so the first paint after loading can
		/// detect changed areas.
		/// </summary>
		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool writing, IPersistBase serializer)
		{
			RectangleGeometry.SerializeBounds(writing, serializer, "Paint", ref this.paintrectcopy);
			RectangleGeometry.SerializeBounds(writing, serializer, "Draw", ref this.drawrectcopy);
		}

		protected override void OnClear()
		{
			base.OnClear ();
		}
		#endregion
	}
}
