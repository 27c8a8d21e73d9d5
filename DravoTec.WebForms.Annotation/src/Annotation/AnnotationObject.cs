using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

using DravoTec.WebForms;
using DravoTec.WebForms.Annotation;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Annotation {
	/// <summary>
	///      Annotation object
	/// </summary>
	/// <remarks>
	///      Use AnnotationObject class for exchanging information (properties) between
	///      DravoTec and your application. [Missing &lt;newpara&gt; tag: math]Documentation listed herein may describe official properties or methods of the 
	///      AnnotationObject class or special methods provided by the Client-Side API scripting engine.[Missing &lt;/newpara&gt; tag] 
	///      For the client-side API, not all properties and methods need to be declared explicitly.
	/// </remarks>
	public abstract class AnnotationObject : MarshalByRefObject, IPersistable, IDisposable, IUIObject {
		#region Construction/Destruction

		/// <summary>
		/// C-Tor
		/// </summary>
		protected AnnotationObject()
		{
			Highlighted		= false;

			LogicalPosition		= null;
			Flags		= DragState.Dragging | DragState.Dropped;
			BackColor		= Color.Transparent;
			BorderLine		= new Line(WebForms.Internal.ElementColor.Black);
			BorderLine.Color= Color.Black;

			AttachState		= AttachMode.None;
			IsVisible	    = true;
			HatchPattern		= -1;
			AnchorStyle      = AnchorStyles.Left | AnchorStyles.Top;
			VerticalAlign = HorizontalAlign	= StringAlignment.Center;
		}

		/// <summary>
		/// C-Tor
		/// </summary>
		/// <param name="rc">Bounds of the object</param>
		protected AnnotationObject(Rectangle rc) : this()
		{
			ObjectRect = rc;
			RefreshBounds();
		}

		#endregion
		#region Public overridable properties

		/// <summary>
		/// Gets or sets the border lines
		/// </summary>
		/// <usagenotes>
		/// [C#] 
		/// Border.Color = Color.Black;
		/// [VB.NET] 
		/// Border.Color = Color.Black
		/// </usagenotes>
		public virtual Line		Border
		{
			get	
			{ 
				return BorderLine;
			}
			set
			{
				BorderLine = value;
			}
		}

		/// <summary>
		/// Gets or sets the fill color
		/// </summary>
		/// <usagenotes>
		/// [C#] 
		/// Color = Color.Blue;
		/// [VB.NET] 
		/// Color = Color.Blue
		/// </usagenotes>
		public virtual Color	Color
		{
			get	{ return BackColor; }
			set	{ BackColor = value; }
		}

		/// <summary>
		/// Gets or sets the left position of the object
		/// </summary>
		public int				Left
		{
			get	{ return DisplayRect.Left; }
			set	{ MoveBy(value - DisplayRect.Left, 0, true, false); }
		}

		/// <summary>
		/// Gets or sets the top position of the object
		/// </summary>
		public int				Top
		{
			get	{ return DisplayRect.Top; }
			set	{ MoveBy(0, value - DisplayRect.Top, true, false);	}
		}
		/// <summary>
		/// Gets or sets the width of the object
		/// </summary>
		public int				Width
		{
			get { return DisplayRect.Width; }
			set { ResizeBy(value - DisplayRect.Width, 0, true, HitFlag.SizeRight, false); }
		}


		/// <summary>
		/// Gets or sets the height of the object
		/// </summary>
		public int				Height
		{
			get { return DisplayRect.Height; }
			set { ResizeBy(0, value - DisplayRect.Height, true, HitFlag.SizeDown, false); }
		}

		/// <summary>
		/// Gets or sets user's data to object
		/// </summary>
		public object			Tag
		{
			get	{ return TagValue; }
			set	{ TagValue = value; }
		}

		/// <summary>
		/// Gets or sets if annotation object can be moved by user interactively
		/// </summary>
		public bool				AllowMove
		{
			get	{ return (Flags & DragState.Dragging) == DragState.Dragging; }
			set	{ Flags = RectangleGeometry.ApplyFlags(Flags, DragState.Dragging, value); }
		}

		/// <summary>
		/// Gets or sets if annotation object can be modified by user interactively
		/// </summary>
		public bool				AllowModify
		{
			get	{ return (Flags & DragState.Dropped) == DragState.Dropped; }
			set	{ Flags = RectangleGeometry.ApplyFlags(Flags, DragState.Dropped, value); }
		}

		/// <summary>
		/// Gets or sets a pattern that is used to fill the object's interior (use <see cref="DravoTec.WebForms.Annotation.AnnotationObject.Color"/> to define colors).
		/// </summary>
		public virtual HatchStyle Pattern { 
			get { return (HatchStyle)HatchPattern;}
			set {HatchPattern = (int)value;}
		}

		/// <summary>
		/// Gets or sets if annotation object is shown (non-AJAX mode only, also see <see cref="AnnotationObject.Visible"/>
		/// </summary>
		public virtual bool		Visible
		{
			get { return IsVisible; }
			set	{ IsVisible = value; }
		}
		#endregion
		#region Public methods

		/// <summary>
		/// Rotates the object interactively
		/// </summary>
		/// <param name="clockWise">Defines the rotation direction</param>
		/// <example>
		/// <para>Non-AJAX and HTML5 Client-Side:</para>
		/// <para>The following example shows how to rotate the selected text annotation.</para>
		/// <para>The onclick event of the buttons run the AnnotationObject.Rotate function of the Client-Side API.</para>
		/// <para>ASPX - Client-Side and Server-Side:</para>
		/// <code language="HTML">
		///	&lt;html&gt;
		///	&lt;head&gt;
		///	&lt;script src="../dravotec73.js" type="text/javascript"&gt;&lt;/script&gt;
		///	&lt;/head&gt;
		///	&lt;body&gt;
		///	&lt;form id="form1" name="form1" runat="server"&gt;
		///	&lt;chart:ChartControl ClientIDMode="AutoID" DesignInfo="4;640;480;" ToolBar="Zoom State Selection Export Help Measurement Annotation | Open Save SaveAs Data | Exit Image | 33-&gt;Rotate-right;34-&gt;Rotate-left | 35 | 36 | 37 | 38 | 39 | 41 | 49 52 51" ID="ChartControl" runat="server" /&gt;
		///	<font color="blue">&lt;input type="button" value="Rotate right" onclick="brateto_rotate(true)" /&gt;
		///	&lt;input type="button" value="Rotate left" onclick="brateto_rotate(false)" /&gt;</font>
		///	&lt;asp:Label ID="Output" runat="server" /&gt;
		///	&lt;/form&gt;
		///	&lt;script src="chart0.js" type="text/javascript"&gt;&lt;/script&gt;
		///	&lt;/body&gt;
		///	&lt;/html&gt;</code>
		///	
		///	<para>Non-AJAX and HTML5 Client-Side:</para>
		///	<code language="C#">
		/// /*
		/// The "chartName" variable is a global package level variable defined by the chart,
		/// similarly to the onPoint, onAxisLabelDraw and other events.
		/// */
		/// function brateto_rotate(clockWise)
		/// {
		///  chart = document.getElementById("chart"); // getChart(chartName); 
		///  chart.RequestSelectedAnnotation();
		///  chart.SelectedAnnotation.Rotate(clockWise);
		/// }
		///
		/// <font color="blue">/*
		/// If the chart is not available at the time the script is called,
		/// it can also be written like this:
		/// chartName.RequestSelectedAnnotation();
		///
		/// var annotation = chartName.SelectedAnnotation;
		/// annotation.Rotate(clockWise);
		/// */
		///
		/// function brateto_chart0_onAnnotationSelected(annotationInfo)
		/// {
		///  var elem = document.getElementById("<%=Output.ClientID%>");
		///  elem.innerHTML = "Annotation type: " + annotationInfo.AnnotationType;
		/// }</font></code>
		/// </example>
		public void				Rotate(bool clockWise)
		{
			RotateBounds(clockWise, new Point(0, 0));
		}

		/// <summary>
		/// Flips the object interactively
		/// </summary>
		/// <param name="horizontal">If set to true then object is flipped horizontaly</param>
		public void				Flip(bool horizontal)
		{
			FlipBounds(horizontal, -1);
		}


		/// <summary>
		/// Gets or sets link data to object
		/// </summary>
		public virtual Link Link
		{
			get
			{
				if (LinkInfo == null)
				{
					LinkInfo = new Link();
					LinkInfo.Init(this, Container as ILinkHost);
				}
				return LinkInfo;
			}
		}


		#endregion


		/// <summary>
		/// This property is only for compatibility purposes.  Always use it as false.  Currently, if set to true it will draw the annotation inside the plot area not on the whole client area.
		/// </summary>
		public bool PlotAreaOnly { get { return IsPlotAreaOnly; } set { IsPlotAreaOnly = value; } }

		/// <summary>
		/// This property indicates that this AnnotationObject must be painted before the chart graph data upon paint time.
		/// Useful to annotate the background of your chart.
		/// <example>
		/// Click on the image below [unavailable on help file] to see a fully functional example of this property:<br/>
		/// <center><object id="demo1" data="Samples/Features/Annotations/AnnotationObject/AnnotationPaintBefore/p.htm"
		///		type="text/x-scriptlet" style="BORDER:0px solid #A7C7EE;width:300px;height:200px;"><a href="Samples/Features/Annotations/AnnotationObject/AnnotationPaintBefore/p.htm">
		///		<img border="0" src="Samples/Features/Annotations/AnnotationObject/AnnotationPaintBefore/snapshot.png"/></a></object></center>
		/// </example>
		/// <ejs>[System.Drawing.Bitmap]{"./src/{%ID%}.aspx":[146,91,300,200],"runtime":[8,50],"swfid":[2,2,146,91,300,200,6,7,8,50,9,10,11,12,15,54,181,13,180,1,14,145,165,162],"canvasid":[2,2,146,91,300,200,6,7,8,50,9,10,11,12,15,55,181,13,180,1,14,145,165,162],"html5":[2,2,146,91,300,200,6,7,8,50,9,10,11,12,15,56,181,13,180,1,14,145,165,162],"swf":["cs/net/ChartExamples/Annotations/AnnObj/AnnotationPaintBefore"],"codeid":[2,2,146,91,300,200,6,7,8,50,9,10,11,12,15,0,181,13,180,1,14,145,165,162],"html5js":[2,2,146,91,300,200,15,56,8,50],"codesnippetidruntime":0,"codesnippetidswf":0,"codesnippetidcanvas":0,"codesnippetidhtml5":0}</ejs>
		/// </example>
		public bool PaintBefore { get { return PaintFirst; } set { PaintFirst = value; } }
		/// <summary>
		/// Gets or sets the mode when the object is pinned to a concrete object
		/// </summary>
		protected virtual AttachMode ObjectAttachMode
		{
			get	{ return AttachState; }
		}

		/// <summary>
		/// Returns the description of point where the object is pinned to the concrete object
		/// </summary>
		/// <returns></returns>
		protected virtual double[]	GetObjectAttachInfo()
		{
			return LogicalPosition;
		}
		#region internal methods


		internal System.Drawing.Size Size
		{
			get
			{
				return new System.Drawing.Size(DisplayRect.Right - DisplayRect.Left, DisplayRect.Bottom - DisplayRect.Top);
			}
		}

		internal System.Drawing.Point Position
		{
			get
			{
				return new System.Drawing.Point(DisplayRect.Left, DisplayRect.Top);
			}
		}

		internal virtual object	GetStdAttribute(StdAttr attr, int index)
		{
			object obj = null;
			switch (attr)
			{
				case StdAttr.Color:
					obj = BackColor;
					break;
				case StdAttr.Border:
					obj= BorderLine;
					break;
				case StdAttr.BorderColor:
				case StdAttr.BorderWidth:
				case StdAttr.BorderStyle:
				case StdAttr.Attach:
					break;
				case StdAttr.Enable:
					obj = Flags;
					break;
				case StdAttr.Link:
					obj = LinkInfo;
					break;
				case StdAttr.Visible:
					obj = IsVisible;
					break;
				case StdAttr.Pattern:
					obj = HatchPattern;
					break;
			}
			return obj;
		}

		internal virtual void	SetStdAttribute(StdAttr attr, int index, object value)
		{
			switch (attr)
			{
				case StdAttr.Color:
					BackColor = (Color)value;
					break;
				case StdAttr.Border:
					BorderLine = (Line)value;
					break;
				case StdAttr.BorderColor:
					BorderLine.Color = (Color)value;
					break;
				case StdAttr.BorderWidth:
					BorderLine.Width = (int)value;
					break;
				case StdAttr.BorderStyle:
					BorderLine.Style = (DashStyle)value;
					break;
				case StdAttr.Attach:
					break;
				case StdAttr.Enable:
					Flags = (DragState)value;
					break;
				case StdAttr.Link:
					LinkInfo = (Link)value;
					break;
				case StdAttr.Visible:
					IsVisible = (bool)value;
					break;
				case StdAttr.Pattern:
					HatchPattern = (int)value;
					break;
			}
		}

		internal virtual HitFlag	HitTestPixel(Point point)
		{
			bool flag;
			// Bounds is inflated by 4 pixels while highlighted, so a selected shape accepts clicks
			// just outside its rectangle.
			Rectangle bounds = Bounds;
			if (!IsVisible)
			{
				return HitFlag.NoHit;
			}
			if (!bounds.Contains(point))
			{
				return HitFlag.NoHit;
			}
			// Hit-testing renders the shape into a 1x1 white bitmap translated so the tested point
			// lands on pixel (0,0); any non-white result means the shape covers that point.
			Bitmap bitmap = new Bitmap(1, 1);
			bitmap.SetPixel(0, 0, Color.White);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.TranslateTransform(-point.X, -point.Y);
			IGraphicsEx gx = new GraphicsEx(graphics);
			int penWidth;
			// A transparent fill would never change the pixel, so the border is widened to at
			// least 5 pixels to leave a clickable outline; a filled shape is painted solid black
			// so its whole interior counts as a hit.
			if (BackColor == Color.Transparent)
			{
				penWidth = Math.Max(BorderLine.Width, 5);
				FillBrush = new SolidBrush(Color.Transparent);
			}
			else
			{
				penWidth = BorderLine.Width;
				FillBrush = new SolidBrush(Color.Black);
			}
            Color pixel;

            // The pen is always black here so any stroke differs from the white background,
            // whatever the real border color is.
            OutlinePen = new Pen(Color.Black, (float)penWidth);

            // This passes CommittedRect, not the in-progress ObjectRect, so a click is tested
            // against the last committed position during a drag.
            IntPaint(gx, true, CommittedRect);
            pixel = bitmap.GetPixel(0, 0);
			
			try
			{
				flag = (pixel.R != 255 || pixel.G != 255 || pixel.B != 255);
			}
			finally
			{
				// FillBrush and OutlinePen are shared fields also used by PaintObject, so they are
				// released and nulled before returning to keep Dispose from freeing them twice.
				FillBrush.Dispose(); FillBrush = null;
				OutlinePen.Dispose(); OutlinePen = null;

				bitmap.Dispose();

				((IDisposable)gx).Dispose();
            }

            if (!flag)
            {
				return HitFlag.NoHit;
			}
			// Every body hit carries HitBodyFlag; move and resize bits are added only when
			// AllowMove (Dragging) and AllowModify (Dropped) are set.
			int hitFlag = HitBodyFlag;
			if ((Flags & DragState.Dragging) == DragState.Dragging)
			{
				hitFlag |= MovableFlags;
			}
			if ((Flags & DragState.Dropped) == DragState.Dropped)
			{
				hitFlag |= ResizableFlag;
			}
			return (HitFlag)hitFlag;
		}

		internal virtual HitFlag	HitTestHandles(Point point)
		{
			if (!IsVisible)
			{
				return HitFlag.NoHit;
			}
			if (!Highlighted)
			{
				return HitFlag.NoHit;
			}
			if ((Flags & DragState.Dropped) != DragState.Dropped)
			{
				return HitFlag.NoHit;
			}

			Rectangle handle = Rectangle.Empty;
			int halfWidth = (ObjectRect.Right - ObjectRect.Left) / 2;
			int halfHeight = (ObjectRect.Bottom - ObjectRect.Top) / 2;
			int cursor = CursorSizeNWSE;
			int crossCursor = CursorSizeNESW;
			// When exactly one dimension is negative the rectangle is mirrored, so the diagonal
			// resize cursors for the corners must be exchanged.
			if ((halfWidth > 0 && halfHeight < 0) || (halfWidth < 0 && halfHeight > 0))
			{
				SwapValues(ref cursor, ref crossCursor);
			}

			// Each handle is a square 2*HandleSize wide centered on its point, checked clockwise
			// from the top-left corner; the first one containing the point wins.
			handle.Y = ObjectRect.Top - HandleSize;
			handle.X = ObjectRect.Left - HandleSize;
			handle.Width = HandleSize * 2;
			handle.Height = HandleSize * 2;
			if (handle.Contains(point))
			{
				return HitFlag.SizeUp | HitFlag.SizeLeft | (HitFlag)(HandleFlag | cursor);
			}
			// With integer halving an odd width leaves the right-hand handles one pixel short of
			// the true edge; for width 11, halfWidth is 5 and the two steps reach Left+10.
			handle.Offset(halfWidth, 0);
			if (handle.Contains(point))
			{
				return HitFlag.SizeUp | (HitFlag)(HandleFlag | CursorSizeNS);
			}
			handle.Offset(halfWidth, 0);
			if (handle.Contains(point))
			{
				return HitFlag.SizeUp | HitFlag.SizeRight | (HitFlag)(HandleFlag | crossCursor);
			}
			handle.Offset(0, halfHeight);
			if (handle.Contains(point))
			{
				return HitFlag.SizeRight | (HitFlag)(HandleFlag | CursorSizeWE);
			}
			handle.Offset(0, halfHeight);
			if (handle.Contains(point))
			{
				return HitFlag.SizeDown | HitFlag.SizeRight | (HitFlag)(HandleFlag | cursor);
			}
			handle.Offset(-halfWidth, 0);
			if (handle.Contains(point))
			{
				return HitFlag.SizeDown | (HitFlag)(HandleFlag | CursorSizeNS);
			}
			handle.Offset(-halfWidth, 0);
			if (handle.Contains(point))
			{
				return HitFlag.SizeDown | HitFlag.SizeLeft | (HitFlag)(HandleFlag | crossCursor);
			}
			handle.Offset(0, -halfHeight);
			if (handle.Contains(point))
			{
				return HitFlag.SizeLeft | (HitFlag)(HandleFlag | CursorSizeWE);
			}
			return HitFlag.NoHit;
		}

		internal virtual Rectangle Bounds
		{
			get	
			{
				Rectangle rectangle = DisplayRect;
				if (Highlighted)
				{
					rectangle.Inflate(4, 4);
				}
				return rectangle;
			}
		}

		internal virtual void PaintObject(IGraphicsEx gx)
		{
            bool flag = false;
            object currentObject = null;
            if (!IsVisible)
            {
                return;
            }
            // The drawing target is told which object is current only when a link, an external
            // object or an owner event needs it; the previous value is put back at the end.
            if (LinkInfo != null || ExternalObject != null || OwnerCollection.HasEvent)
            {
                CurrentIndexText = OwnerCollection.FormatCurrentIndex();
                currentObject = gx.CurrentObject;
                gx.CurrentObject = (ExternalObject != null) ? ExternalObject : this;
                flag = true;
            }

            // Fresh brush and pen are created for each paint and released right after IntPaint,
            // which reads them through the FillBrush and OutlinePen fields.
            FillBrush = CreateFillBrush();
            OutlinePen = CreateBorderPen();

            IntPaint(gx, false, CommittedRect);

            FillBrush.Dispose(); FillBrush = null;
            OutlinePen.Dispose(); OutlinePen = null;

            // ObjectRect differs from CommittedRect only while a move or resize is uncommitted, so
            // that is when the drag outline is drawn on top.
            if (!this.ObjectRect.Equals(this.CommittedRect))
            {
				this.DrawDragOutline(gx);
            }

            if (flag)
                gx.CurrentObject = currentObject;
        }

		internal virtual void DrawDragOutline(IGraphicsEx gx)
		{
			if (!IsVisible)
			{
				return;
			}
			Rectangle rc;
			Rectangle rect		= this.NormalizeRect(ObjectRect);
			Control control = (Control)Container.Window;
			Color backColor	= control.BackColor;
			int left	= 0;
			int top	= 0;
			rc		= control.Bounds;
			int width	= rc.Width;
			rc		= control.Bounds;
			Rectangle bounds	= new Rectangle(left, top, width, rc.Height);
			Rectangle rectangle = Rectangle.Intersect(rect, bounds);
			if (RectangleGeometry.IsDegenerate(rectangle))
			{
				return;
			}
            // On Windows 6 and later the control is repainted and a plain rectangle drawn; older
            // versions use reversible XOR lines in screen coordinates.
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
				control.Refresh();
				gx.DrawRectangle(Pens.Black, rect);
				return;
            }
            rectangle = control.RectangleToScreen(rectangle);
			// Each edge is drawn only if it lies inside the control, so clipped sides are not
			// drawn along the control border.
			if (rectangle.X >= bounds.X)
			{
                ControlPaint.DrawReversibleLine(new System.Drawing.Point(rectangle.X, rectangle.Top), new System.Drawing.Point(rectangle.X, rectangle.Bottom), backColor);
			}
			if (rectangle.Right <= bounds.Right)
			{
                ControlPaint.DrawReversibleLine(new System.Drawing.Point(rectangle.Right, rectangle.Top), new System.Drawing.Point(rectangle.Right, rectangle.Bottom), backColor);
			}
			if (rectangle.Y >= bounds.Y)
			{
                ControlPaint.DrawReversibleLine(new System.Drawing.Point(rectangle.Left, rectangle.Y), new System.Drawing.Point(rectangle.Right, rectangle.Y), backColor);
			}
			if (rectangle.Bottom <= bounds.Bottom)
			{
                ControlPaint.DrawReversibleLine(new System.Drawing.Point(rectangle.Left, rectangle.Bottom), new System.Drawing.Point(rectangle.Right, rectangle.Bottom), backColor);
			}
		}

		internal virtual void DrawSelectionHandles(IGraphicsEx gx)
		{
			DrawHandles(gx, DisplayRect);
		}

		internal virtual void	OnHighlightChanged(bool highlighted)
		{
		}

		internal virtual bool	IsHighlighted()
		{
			return Highlighted;
		}

		internal virtual void	SetHighlighted(bool highlighted)
		{
			if (highlighted != Highlighted)
			{
				// The old area is invalidated while still highlighted, and the new one after the
				// flag is set, so both the larger highlighted bounds and the smaller plain bounds
				// are repainted.
				if (Highlighted)
				{
					Invalidate();
				}
				Highlighted = highlighted;
				if (highlighted)
				{
					Invalidate();
				}
			}
		}

		internal virtual bool	CanResize()
		{
			return false;
		}

		internal void MoveBy(int dx, int dy, bool commit)
		{
			this.MoveBy(dx, dy, commit, true);
		}

		internal virtual void	MoveBy(int dx, int dy, bool commit, bool reAttach)
		{
			// Moves and resizes always start from CommittedRect, so dx and dy are totals since the
			// last commit, not steps; repeated uncommitted calls during a drag do not add up.
			ObjectRect = CommittedRect;
			ObjectRect.Offset(dx, dy);
			if (commit)
			{
				CommitBounds(reAttach);
			}
		}
		internal virtual void	MoveBy(int dx, int dy)
		{
			MoveBy(dx, dy, true, false);
		}

		internal void	ResizeBy(int dx, int dy, bool commit, HitFlag hit)
		{
			this.ResizeBy(dx, dy, commit, hit, true);
		}

		internal virtual void	ResizeBy(int dx, int dy, bool commit, HitFlag hit, bool reAttach)
		{
			ObjectRect = CommittedRect;
			if ((hit & HitFlag.SizeUp) == HitFlag.SizeUp)
			{
				ObjectRect.Y += dy;
				ObjectRect.Height -= dy;
			}
			if ((hit & HitFlag.SizeDown) == HitFlag.SizeDown)
			{
				ObjectRect.Height += dy;
			}
			if ((hit & HitFlag.SizeLeft) == HitFlag.SizeLeft)
			{
				ObjectRect.X += dx;
				ObjectRect.Width -= dx;
			}
			if ((hit & HitFlag.SizeRight) == HitFlag.SizeRight)
			{
				ObjectRect.Width += dx;
			}
			if (commit)
			{
				CommitBounds(reAttach);
			}
		}


		internal virtual void	FlipBounds(bool horizontal, int axis)
		{
			Rectangle rect = ObjectRect;
			if (horizontal)
			{
				// With an axis value each edge is mirrored as axis minus coordinate; axis -1 means
				// flip in place.
				if (axis != -1)
				{
					ObjectRect = Rectangle.FromLTRB(rect.Left, axis - rect.Bottom, rect.Right, axis - rect.Top);
				}
				else
				{
					ObjectRect = Rectangle.FromLTRB(rect.Left, rect.Bottom, rect.Right, rect.Top);
				}
			}
			else
			{
				if (axis != -1)
				{
					ObjectRect = Rectangle.FromLTRB(axis - rect.Right, rect.Top, axis - rect.Left, rect.Bottom);
				}
				else
				{
					ObjectRect = Rectangle.FromLTRB(rect.Right, rect.Top, rect.Left, rect.Bottom);
				}
			}
			RefreshBounds();
		}

		internal virtual void RotateBounds(bool clockWise, Point center)
		{
			// Rotate passes (0,0), which is IsEmpty, so it always turns about the rectangle's own
			// center; the +1 rounds the center up for odd sizes.
			if (center.IsEmpty)
			{
				center.X = (ObjectRect.Left + ObjectRect.Right + 1) / 2;
				center.Y = (ObjectRect.Top + ObjectRect.Bottom + 1) / 2;
			}

			ObjectRect.Offset(-center.X, -center.Y);

			// Turning the corners by 90 degrees about the origin swaps the roles of x and y; for
			// counter-clockwise, (x,y) becomes (y,-x), and the edges are not re-sorted.
			if (!clockWise)
			{
				ObjectRect = Rectangle.FromLTRB(ObjectRect.Top, -ObjectRect.Left, ObjectRect.Bottom, -ObjectRect.Right);
			}
			else
			{
				ObjectRect = Rectangle.FromLTRB(-ObjectRect.Top, ObjectRect.Left, -ObjectRect.Bottom, ObjectRect.Right);
			}

			ObjectRect.Offset(center.X, center.Y);
			RefreshBounds();
		}

		internal virtual void	SetBounds(Rectangle rect, bool refresh)
		{
			ObjectRect = rect;
			if (refresh)
			{
				RefreshBounds();
			}
		}
		internal virtual Rectangle Rectangle
		{
			get { return CommittedRect; }
		}

		internal virtual void	Invalidate()
		{
			if (Container != null)
			{
				Rectangle bounds = Bounds;
				bounds.Inflate(BorderLine.Width, BorderLine.Width);
				Container.Invalidate(bounds);
			}
		}

		internal virtual bool	ResizeToPoints(Point numerator, Point denominator)
		{
			// SavedRect keeps the pre-scale rectangle so RestoreBounds can undo this step.
			SavedRect = ObjectRect;
			bool changed = (numerator.X != denominator.X) || (numerator.Y != denominator.Y);
			// While a drag is uncommitted the rectangle is left alone so the user's edit is not
			// overwritten.
			if (!ObjectRect.Equals(CommittedRect))
			{
				return changed;
			}
			if (AttachState == AttachMode.None)
			{
				if (changed)
				{
					RectangleGeometry.ScaleRectangle(ref ObjectRect, numerator, denominator);
					CommitBounds(false);
				}
				return changed;
			}
			ObjectRect = ApplyAttachAlignment(ObjectRect);
			if (changed && AttachState != AttachMode.Elastic)
			{
				// Point-attached objects keep their center and scale both dimensions by the X
				// ratio only, preserving aspect; e.g. width 100 at 3/2 becomes 150. Elastic ones
				// take their full size from the logical rectangle instead.
				int width = ObjectRect.Width * numerator.X / denominator.X;
				int height = ObjectRect.Height * numerator.X / denominator.X;

				int centerX = (ObjectRect.Right + ObjectRect.Left) / 2;
				int centerY = (ObjectRect.Bottom + ObjectRect.Top) / 2;
				ObjectRect.X = centerX - width / 2;
				ObjectRect.Width = width;
				ObjectRect.Y = centerY - height / 2;
				ObjectRect.Height = height;
			}
			// Committing without re-attaching keeps LogicalPosition as the source of truth rather
			// than recomputing it from the scaled pixels.
			CommitBounds(false);
			return changed;
		}

		internal virtual void	RestoreBounds()
		{
			ObjectRect = SavedRect;
			CommittedRect = ObjectRect;
			DisplayRect = this.NormalizeRect(ObjectRect);
		}

		internal virtual AttachMode AttachedPosition
		{
			get { return AttachState; }
		}


		internal virtual void	SetOwner(Annotations owner)
		{
			OwnerCollection = owner;
			// The container follows the owner, and an existing link is re-initialized against the
			// new container.
			if (owner != null)
			{
				Container = owner.Container;
			}
			else
			{
				Container = null;
			}
			if (LinkInfo != null)
			{
				LinkInfo.Init(this, Container as ILinkHost);
			}
		}

		internal virtual HitFlag HitTestCoordinates(int x, int y)
		{
			return HitFlag.NoHit;
		}

		internal virtual int ProcessCustomCommand(object sender, object data, AnnObjCustCmd command)
		{
			return -1;
		}

		#endregion internal methods
		#region Public methods
		/// <summary>
		/// Attaches the text to the graph in relative logical coordinates.
		/// </summary>
		/// <param name="horizontalAlignment"></param>
		/// <param name="dx">The relative x logical position.</param>
		/// <param name="verticalAlignment"></param>
		/// <param name="dy">The relative y logical position.</param>
		public void			Attach(StringAlignment horizontalAlignment, double dx, StringAlignment verticalAlignment, double dy)
		{
			HorizontalAlign = horizontalAlignment;
			VerticalAlign = verticalAlignment;
			SetAttach(AttachMode.Point, new double[] { dx, dy});
		}


		/// <summary>
		/// Attaches the text to the graph in relative logical coordinates.
		/// </summary>
		/// <param name="dx">The relative x logical position.</param>
		/// <param name="dy">The relative y logical position.</param>
		public void			Attach(double dx, double dy)
		{
			HorizontalAlign = VerticalAlign = StringAlignment.Center;
			SetAttach(AttachMode.Point, new double[] { dx, dy });
		}


		/// <summary>
		/// Attaches the text to the graph in logical rectangle coordinates. 
		/// </summary>
		/// <param name="dxLeft">The initial x value (left).</param>
		/// <param name="dyTop">The initial y value (top).</param>
		/// <param name="dxRight">The final x value (right).</param>
		/// <param name="dyBottom">The final y value (bottom).</param>
		public void			Attach(double dxLeft, double dyTop, double dxRight, double dyBottom)
		{
			SetAttach(AttachMode.Elastic, new double[] { dxLeft, dyTop, dxRight, dyBottom});
		}

		/// <summary>
		/// Forces the object to refresh it's pinned position
		/// </summary>
		public void Refresh()
		{
			// Passing equal points makes ResizeToPoints skip scaling and only re-place the object
			// from its logical position.
			if (AttachState != AttachMode.None)
			{
				ResizeToPoints(new Point(0, 0), new Point(0, 0));
			}
			Invalidate();
		}
		#endregion


		/// <summary>
		/// Gets a base rectangle instance
		/// </summary>
		internal	Rectangle		ObjectRect, DisplayRect, CommittedRect, SavedRect;
		internal	bool			Highlighted, IsVisible;
		internal	Pen				OutlinePen;
		internal	Annotations		OwnerCollection;
		internal	IContainerX		Container;
		internal	object			TagValue;
		internal	Link			LinkInfo;
		internal	DragState		Flags;

		internal	double[]		LogicalPosition;
		internal	AttachMode		AttachState;

		internal	StringAlignment HorizontalAlign,VerticalAlign;

		internal	Color			BackColor;
		internal	Line			BorderLine;
		internal	Brush			FillBrush;


		internal	int				HatchPattern;
		internal	bool			PaintFirst, IsPlotAreaOnly;

		internal	AnchorStyles	AnchorStyle;

		private IUIObject ExternalObject;
		protected const int HandleSize = 3;

		private string CurrentIndexText;

		private const int HitBodyFlag = 32;
		private const int MovableFlags = 17;
		private const int ResizableFlag = 16384;
		private const int HandleFlag = 64;
		private const int CursorSizeWE = 2;
		private const int CursorSizeNS = 3;
		private const int CursorSizeNWSE = 4;
		private const int CursorSizeNESW = 5;

		/// <summary>
		/// This abstract method implements the painting.
		/// </summary>
		/// <param name="gx">The graphics interface to draw with.</param>
		/// <param name="hitTest">If true then the object should check if a point is inside the object. The color of pixel on that position is returned by the gx interface.</param>
		/// <param name="r">The bounds of the object.</param>
		protected abstract void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r);



		internal void		SolveAttachment()
		{
			// The anchor pixel taken from ObjectRect follows the alignment, so converting it to
			// logical coordinates and back puts the same point of the shape on the same data
			// position.
			int x = 0;
			int y = 0;
			AttachMode mode = AttachState;
			if (mode == AttachMode.Point)
			{
				switch (HorizontalAlign)
				{
					case StringAlignment.Near:
						x = ObjectRect.X;
						break;
					case StringAlignment.Center:
						x = (ObjectRect.X + ObjectRect.Right) / 2;
						break;
					case StringAlignment.Far:
						x = ObjectRect.Right;
						break;
				}
				switch (VerticalAlign)
				{
					case StringAlignment.Near:
						y = ObjectRect.Y;
						break;
					case StringAlignment.Center:
						y = (ObjectRect.Y + ObjectRect.Bottom) / 2;
						break;
					case StringAlignment.Far:
						y = ObjectRect.Bottom;
						break;
				}

				// LogicalPosition must already hold 2 entries for Point and 4 for Elastic; if the
				// container cannot convert, the attachment is dropped instead of keeping stale
				// values.
				if (!Container.SolveAttach(AttachOperation.GetTopLeft, ref x, ref y, ref LogicalPosition[0], ref LogicalPosition[1]))
				{
					AttachState = AttachMode.None;
				}
			}
			else if (mode == AttachMode.Elastic)
			{
				x = ObjectRect.Left;
				y = ObjectRect.Top;
				if (!Container.SolveAttach(AttachOperation.GetTopLeft, ref x, ref y, ref LogicalPosition[0], ref LogicalPosition[1]))
				{
					AttachState = AttachMode.None;
					return;
				}
				x = ObjectRect.Right;
				y = ObjectRect.Bottom;
				if (!Container.SolveAttach(AttachOperation.GetTopLeft, ref x, ref y, ref LogicalPosition[2], ref LogicalPosition[3]))
				{
					AttachState = AttachMode.None;
				}
			}
		}


		internal Rectangle ApplyAttachAlignment(Rectangle rect)
		{
			int x = 0;
			int y = 0;
			int right = 0;
			int bottom = 0;
			Rectangle result = rect;
			AttachMode mode = AttachState;
			if (mode == AttachMode.Point)
			{
				// Only when the container resolves the logical point is the rectangle moved;
				// otherwise the input rectangle is returned unchanged.
				if (Container.SolveAttach(AttachOperation.GetLineFromLogical, ref x, ref y, ref LogicalPosition[0], ref LogicalPosition[1]))
				{
					switch (HorizontalAlign)
					{
						case StringAlignment.Near:
							result.X = x;
							break;
						case StringAlignment.Center:
							result.X = x - result.Width / 2;
							break;
						case StringAlignment.Far:
							result.X = x - result.Width;
							break;
					}

					switch (VerticalAlign)
					{
						case StringAlignment.Near:
							result.Y = y;
							break;
						case StringAlignment.Center:
							result.Y = y - result.Height / 2;
							break;
						case StringAlignment.Far:
							result.Y = y - result.Height;
							break;
					}
				}
			}
			else if (mode == AttachMode.Elastic)
			{
				if (Container.SolveAttach(AttachOperation.GetLineFromLogical, ref x, ref y, ref LogicalPosition[0], ref LogicalPosition[1]))
				{
					if (Container.SolveAttach(AttachOperation.GetLineFromLogical, ref right, ref bottom, ref LogicalPosition[2], ref LogicalPosition[3]))
					{
						result.X = x;
						result.Y = y;
						// Width and height come from the two converted corners, so they turn
						// negative if the logical order is reversed on screen.
						result.Width = right - x;
						result.Height = bottom - y;
					}
				}
			}
			return result;
		}

		internal void			SwapValues(ref int first, ref int second)
		{
			int temp = second;
			second = first;
			first = temp;
		}

		internal void			DrawHandles(IGraphicsEx gx, Rectangle rect)
		{
			DrawHandles(gx, rect, HandleSize);
		}

		internal void			DrawHandles(IGraphicsEx gx, Rectangle rect, int size)
		{
			int halfWidth = rect.Width / 2;
			int halfHeight = rect.Height / 2;
			// The rest values add the remainder of odd sizes so the far handles land exactly on
			// Right and Bottom; for width 11, 5 then 6.
			int restWidth = halfWidth + rect.Width % 2;
			int restHeight = halfHeight + rect.Height % 2;
			rect.Y = rect.Top - size;
			rect.X = rect.Left - size;
			rect.Width = 2 * size;
			rect.Height = 2 * size;
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(halfWidth, 0);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(restWidth, 0);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, halfHeight);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, restHeight);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(-restWidth, 0);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(-halfWidth, 0);
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, -restHeight);
			gx.FillRectangle(Brushes.Black, rect);
		}

		internal void			RefreshBounds()
		{
			CommitBounds(true);
		}

		/// <summary>
		/// This method re-attaches the object to logical rectangle/cross and modifies
		/// anchoring rectangles.
		/// </summary>
		protected virtual void CommitBounds(bool reAttach)
		{
			if (Container != null)
			{
				if (AttachState != AttachMode.None)
				{
					if (reAttach)
					{
						// Re-attaching derives LogicalPosition from the current pixel rectangle;
						// scaling paths pass false to keep the stored logical position.
						SolveAttachment();
					}
				}
			}
			CommittedRect = ObjectRect;
			DisplayRect = this.NormalizeRect(ObjectRect);
		}

		internal Rectangle NormalizeRect(Rectangle rect)
		{
			// A negative extent is turned positive by moving the origin by that amount; e.g.
			// Y=60,H=-20 becomes Y=40,H=20.
			if (rect.Height < 0)
			{
				int height = rect.Height;
				rect.Height = -height;
				rect.Y += height;
			}
			if (rect.Width < 0)
			{
				int width = rect.Width;
				rect.Width = -width;
				rect.X += width;
			}
			return rect;
		}

		internal Brush CreateFillBrush()
		{
			Color empty;
			// HatchPattern -1 means no hatch; a hatch draws in the border color over the fill
			// color.
			if (HatchPattern != -1)
			{
				return new HatchBrush((HatchStyle)HatchPattern, BorderLine.Color, BackColor);
			}
			else if (BackColor == Color.Transparent)
			{
				// Transparent fill maps to Color.Empty for the solid brush.
				empty = Color.Empty;
			}
			else
			{
				empty = BackColor;
			}
			return new SolidBrush(empty);
		}

		
		internal Pen CreateBorderPen()
		{
			if (BorderLine.Color == Color.Transparent)
			{
				return new Pen(Color.Transparent);
			}
			Pen pen = BorderLine.CreatePen(Color.Empty);
			// Inset alignment keeps wide borders inside the rectangle.
			pen.Alignment = PenAlignment.Inset;
			return pen;
		}

		internal void			SetAttach(AttachMode mode, double[] info)
		{
			bool reAttach = false;
			// Detaching clears the logical position; attaching with no info allocates 2 or 4 zeros
			// and forces a re-attach so they are computed from the current pixels.
			if (mode == AttachMode.None)
			{
				info = null;
			}
			else if (info == null)
			{
				if (mode == AttachMode.Point)
				{
					info = new double[2];
				}
				else if (mode == AttachMode.Elastic)
				{
					info = new double[4];
				}
				reAttach = true;
			}

			LogicalPosition = info;
			AttachState = mode;
			CommitBounds(reAttach);
		}

		/// <summary>
		/// Gets or sets the bounds of the object
		/// </summary>
		public	Rectangle ObjectBounds
		{
			get { return ObjectRect; }
			set {ObjectRect = value; RefreshBounds();}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual IUIObject ExternalUIObject
		{
			get	{ return ExternalObject; }
			set { ExternalObject = value; }
		}


		/// <summary>
		/// Sets the object to be unattached from a graph
		/// </summary>
		public void				Detach()
		{
			this.SetAttach(AttachMode.None, null);
		}


		/// <summary>
		/// Gets or sets the anchoring information
		/// </summary>
		public AnchorStyles		Anchor
		{
			get	{ return AnchorStyle; }
			set
			{
				AnchorStyle = value;
				// Setting Anchor always detaches the object from the chart data.
				this.Detach();
			}
		}

        /// <summary>
        /// This method is called internally during serialization/deserialization process. To
        /// serialize/deserialize entire chart object it is necessary to call Serialize method for the main
        /// objects i.e. chart, chart objects, annotations etc.
        /// </summary>
        /// <param name="saving"></param>
        /// <param name="pers"></param>
        protected virtual void Serialize(bool saving, IPersistBase pers)
        {
            RectangleGeometry.SerializeBounds(saving, pers, String.Empty, ref ObjectRect);
            AttachState = (AttachMode)pers.Serialize("Attached", AttachState, AttachMode.None);
            if (AttachState == AttachMode.None)
            {
                LogicalPosition = null;
            }
            else
            {
                // On load a non-null empty array is passed in, as the inline note says, to avoid
                // an exception when a points attribute is present.
                if (saving == false)
                {
                    //to prevent of exception in case of presence of points attribute
                    LogicalPosition = new double[0];
                }
                LogicalPosition = (double[])pers.Serialize("LogicalPosition", LogicalPosition, null, ObjFlags.UseDefaults);
            }
            pers.Serialize("BackColor", ref BackColor);
            BorderLine = (Line)pers.Serialize("Border", BorderLine, "Line", ObjFlags.None);
            Flags = (DragState)pers.Serialize("Enable", Flags, DragState.Dragging | DragState.Dropped);
            LinkInfo = (Link)pers.Serialize("Link", LinkInfo, "Link", ObjFlags.None);
            pers.Serialize("Visible", ref IsVisible, true);
            pers.Serialize("PaintBefore", ref PaintFirst, false);
            pers.Serialize("PlotAreaOnly", ref IsPlotAreaOnly, false);
            AnchorStyle = (AnchorStyles)pers.Serialize("Anchor", AnchorStyle, AnchorStyles.Left | AnchorStyles.Top);
            HorizontalAlign = (StringAlignment)pers.Serialize("AttachHorizontal", HorizontalAlign, StringAlignment.Center);
            VerticalAlign = (StringAlignment)pers.Serialize("AttachVertical", VerticalAlign, StringAlignment.Center);

            if (saving == false)
            {
                // After loading, bounds are committed and re-attached so all three rectangles
                // agree with the loaded ObjectRect.
                this.RefreshBounds();
            }
        }
		#region IDisposable Members

		/// <MetaDataID>{E6166322-B237-4073-98A4-14711987A5F8}</MetaDataID>
		public void Dispose()
		{
			this.Dispose(true);
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If disposing is true, Dispose has been called directly or
        /// indirectly by a user's code. Managed and unmanaged resources 
        /// can be disposed.</para>
        /// <para>
        /// If disposing equals false, the method has been called by 
        /// the runtime from inside the finalizer and you should not 
        /// reference other objects. Only unmanaged resources can be disposed.
        /// </para>
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (FillBrush != null)
            {
                FillBrush.Dispose();
            }

            if (OutlinePen != null)
            {
                OutlinePen.Dispose();
            }
        }
		#endregion
		#region IHitTestElement Members

		HitType DravoTec.WebForms.Internal.IHitTestElement.HitType
		{
			get { return (HitType)(1 + 8 + 4); }
		}

		object DravoTec.WebForms.Internal.IHitTestElement.ContextData
		{
			get { return null; }
		}


		#endregion

		#region IUIObject Members

		object DravoTec.WebForms.Internal.IUIObject.GetValue(WebForms.Internal.UIValue value)
		{
			if (ExternalObject != null)
			{
				return ExternalObject.GetValue(value);
			}
			if (value == WebForms.Internal.UIValue.DefaultLink)
			{
				// An annotation without its own link gets a temporary postback link only when the
				// owner has an event to raise.
				if (LinkInfo != null || !OwnerCollection.HasEvent)
				{
					return LinkInfo;
				}
				Link link = new Link();
				link.Init(this, Container as ILinkHost);
				link.PostBack = true;
				return link;
			}
			if (value == WebForms.Internal.UIValue.AnnotationObject)
			{
				return OwnerCollection;
			}
			return null;
		}

		int DravoTec.WebForms.Internal.IUIObject.GetCommandMenu()
		{
			return -1;
		}


		string DravoTec.WebForms.Internal.IUIObject.GetString(WebForms.Internal.UIString value)
		{
			if (ExternalObject != null)
			{
				return ExternalObject.GetString(value);
			}
			if (((int)value) != 1)
			{
				return null;
			}
            return CurrentIndexText;
        }


		bool DravoTec.WebForms.Internal.IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}


		void DravoTec.WebForms.Internal.IUIObject.OnCommandEvent(System.Object sender, WebForms.Internal.CommandsEventArgs e, ref bool handled)
		{
			// Command id -1 is handled as a click and routed to the owner collection.
			if (e.nID == -1)
			{
				OwnerCollection.OnClick(new AnnotationEventArgs(this));
				handled = true;
			}
		}

		#endregion

		#region IPersistable implementation

		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool saving, DravoTec.WebForms.Internal.IPersistBase pers)
		{
			Serialize(saving, pers);
		}

		#endregion
	}
}
