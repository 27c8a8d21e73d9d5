/*
 * Forwards every drawing call to a wrapped IGraphicsEx surface and, while the ImageMapRenderer
 * base has a CurrentObject, records the drawn shape as a hit area (rectangle, diamond, circle,
 * polygon, path or rotated rectangle) in the image map. BeginRender must run before any drawing
 * member, because it creates the wrapped surface from a Graphics and starts the map. Transform and
 * clip changes are passed on to the base so it can adjust recorded areas. When the host is
 * interactive, a ChartWebRenderer created in EnsureImageSettings supplies command objects, link
 * resolution and extra markup during the map-writing steps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	internal class MapGraphicsAdapter : ImageMapRenderer, IGraphicsEx
	{
		/// <summary>
		/// Wrapped surface that performs the actual drawing; it is null until BeginRender assigns
		/// it, so every forwarding member depends on that call.
		/// </summary>
		private IGraphicsEx m_gx;
		/// <summary>
		/// Command renderer; it stays null unless EnsureImageSettings runs with an interactive
		/// host, and the toolbar, link and output steps below do nothing while it is null.
		/// </summary>
		private ICommandHost m_toolbarEx;
		private IMapHost m_host;
		/// <summary>
		/// Host seen as a Control; null when the host is not a Control, and this is what Initialize
		/// registers.
		/// </summary>
		private Control m_control;
		public MapGraphicsAdapter() : base()
		{
		}

		public override void SetMapHost(IMapHost host)
		{
			base.SetMapHost (host);
			m_host=host;
			m_control=host as Control;
			// Cleared so that the next EnsureImageSettings builds a renderer from the new host's
			// command list instead of keeping the old host's.
			m_toolbarEx=null;
		}

		protected override void EnsureImageSettings()
		{
			base.EnsureImageSettings ();
			// Interactive is checked only while the renderer is null, so after one renderer exists
			// a later change of that flag has no effect until SetMapHost runs again.
			if (m_toolbarEx==null && m_host!=null && m_host.Interactive)
				m_toolbarEx=new ChartWebRenderer(m_host.Commands);
		}

		public void BeginRender(Graphics g,OutputText output,string path)
		{
			// A new wrapped surface is created on each call, and the output and path go to the
			// base to start a fresh map.
			m_gx=new GraphicsEx(g);
			base.BeginMap (output,path);
		}

		GraphicsExCaps IGraphicsEx.Caps
		{
			get
			{
				return m_gx.Caps;
			}
		}

		Graphics IGraphicsEx.Graphics
		{
			get
			{
				return m_gx.Graphics;
			}
			set
			{
				m_gx.Graphics=value;
			}
		}

		public void Dispose()
		{
			m_gx.Dispose();
		}

		/// <summary>
		/// A line adds a diamond area built from its two endpoints, and only while an object is
		/// current; the stroke is drawn either way.
		/// </summary>
		public void DrawLine(Pen pen,int X1,int Y1,int X2,int Y2)
		{
			if (CurrentObject!=null)
				AddDiamond(X1,Y1,X2,Y2);
			m_gx.DrawLine(pen,X1,Y1,X2,Y2);
		}

		public void DrawLineFloatChecked(Pen pen,float X1,float Y1,float X2,float Y2)
		{
			if (CurrentObject!=null)
				AddDiamond(X1,Y1,X2,Y2);
			m_gx.DrawLine(pen,X1,Y1,X2,Y2);
		}

		void IGraphicsEx.DrawLine(Pen pen,float X1,float Y1,float X2,float Y2)
		{
			DrawLineFloatChecked (pen,X1,Y1,X2,Y2);
		}

		/// <summary>
		/// Rectangle overloads pass their fields to the int and float versions, so the
		/// CurrentObject check lives in one place.
		/// </summary>
		public void FillRectangle(Brush brush,Rectangle r)
		{
			FillRectangle (brush,r.X,r.Y,r.Width,r.Height);
		}

		public void FillRectangleF(Brush brush,RectangleF r)
		{
			FillRectangleFloat (brush,r.X,r.Y,r.Width,r.Height);
		}

		void IGraphicsEx.FillRectangle(Brush brush,RectangleF r)
		{
			this.FillRectangleF (brush,r);
		}

		public void FillRectangle(Brush brush,int X,int Y,int Width,int Height)
		{
			if (CurrentObject!=null)
				AddRectangle(X,Y,Width,Height);
			m_gx.FillRectangle (brush,X,Y,Width,Height);
		}

		public void FillRectangleFloat(Brush brush,float X,float Y,float Width,float Height)
		{
			if (CurrentObject!=null)
				AddRectangle(X,Y,Width,Height);
			m_gx.FillRectangle (brush,X,Y,Width,Height);
		}

		void IGraphicsEx.FillRectangle(Brush brush,float X,float Y,float Width,float Height)
		{
			FillRectangleFloat (brush,X,Y,Width,Height);
		}

		public void FillRectangles(Brush brush,System.Drawing.Rectangle[] rectangles)
		{
			if (CurrentObject!=null)
				AddRectangles(rectangles);
			m_gx.FillRectangles (brush,rectangles);
		}

		/// <summary>
		/// Outlines add no map area; only fills and text do.
		/// </summary>
		public void DrawRectangle(Pen pen,int X,int Y,int Width,int Height)
		{
			m_gx.DrawRectangle (pen,X,Y,Width,Height);
		}

		public void DrawRectangleFloat(Pen pen,float X,float Y,float Width,float Height)
		{
			m_gx.DrawRectangle (pen,X,Y,Width,Height);
		}

		void IGraphicsEx.DrawRectangle(Pen pen,float X,float Y,float Width,float Height)
		{
			this.DrawRectangleFloat (pen,X,Y,Width,Height);
		}

		public void DrawRectangle(Pen pen,Rectangle r)
		{
			m_gx.DrawRectangle (pen,r);
		}

		public void DrawRectangleF(Pen pen,RectangleF r)
		{
			m_gx.DrawRectangle (pen,r);
		}

		void IGraphicsEx.DrawRectangle(Pen pen,RectangleF r)
		{
			this.DrawRectangleF (pen,r);
		}

		public float GetFontHeight(Font font)
		{
			return m_gx.GetFontHeight (font);
		}

		public SizeF MeasureString(string text,Font font)
		{
			return m_gx.MeasureString (text,font);
		}

		/// <summary>
		/// The whole layout rectangle becomes the hit area, not the measured size of the text.
		/// </summary>
		public void DrawString(string s,Font font,Brush brush,RectangleF layoutrect,StringFormat format)
		{
			if (CurrentObject!=null)
				AddRectangle(layoutrect.X,layoutrect.Y,layoutrect.Width,layoutrect.Height);
			m_gx.DrawString (s,font,brush,layoutrect,format);
		}

		public void DrawString(string s,Font font,Brush brush,int X,int Y,StringFormat format)
		{
			DrawStringAligned (s,font,brush,(float)X,(float)Y,format);
		}

		/// <summary>
		/// The hit box is placed around the anchor point according to the alignment. For example,
		/// with X=100, Center alignment and a measured width of 41.6, ToSize truncates to 41, 41/2
		/// is integer 20, and left becomes 80.
		/// </summary>
		public void DrawStringAligned(string s,Font font,Brush brush,float X,float Y,StringFormat format)
		{
			if (CurrentObject!=null)
			{
				// The fallback only supplies alignment values; the format passed to the wrapped
				// surface is still the caller's, even when it is null.
				StringFormat layout=(format!=null)?format:StringFormat.GenericDefault;
				StringAlignment al,lal;
				SizeF ss=MeasureString(s,font);
				Size size=ss.ToSize();
				float left=X,top=Y;
				al=layout.Alignment;
				lal=layout.LineAlignment;
				switch (al)
				{
					case StringAlignment.Center:
						left-=size.Width/2;
						break;
					case StringAlignment.Far:
						left-=size.Width;
						break;
				}
				switch (lal)
				{
					case StringAlignment.Center:
						top-=size.Height/2;
						break;
					case StringAlignment.Far:
						top-=size.Height;
						break;
				}
				AddRectangle(left,top,size.Width,size.Height);
			}
			m_gx.DrawString (s,font,brush,X,Y,format);
		}

		void IGraphicsEx.DrawString(string s,Font font,Brush brush,float X,float Y,StringFormat format)
		{
			this.DrawStringAligned (s,font,brush,X,Y,format);
		}

		/// <summary>
		/// Registers the area of rotated text and draws nothing, so the public overloads call it
		/// before drawing. With a layout rectangle, the size is capped to the rectangle and aligned
		/// inside it: with X=10, Width=100 and a text width of 30, Center gives (10+110-30)/2 = 45.
		/// Without one, the anchor is offset as in DrawStringAligned.
		/// </summary>
		private void DrawStringAngle(string s,Font font,StringFormat format,bool UseLayoutRectangle,RectangleF layoutrect,PointF point,float angle)
		{
			if (CurrentObject==null)
				return;
			StringAlignment al,lal;
			SizeF ss=MeasureString(s,font);
			// The size is truncated to whole pixels and then widened back to SizeF.
			SizeF size=ss.ToSize();
			float X,Y;
			X=layoutrect.X;
			Y=layoutrect.Y;
			if (format==null)
				format=StringFormat.GenericDefault;
			al=format.Alignment;
			lal=format.LineAlignment;
			if (UseLayoutRectangle)
			{
				size.Width=Math.Min(size.Width,layoutrect.Width);
				size.Height=Math.Min(size.Height,layoutrect.Height);
				switch (al)
				{
					case StringAlignment.Center:
						X=(layoutrect.Left+layoutrect.Right-size.Width)/2;
						break;
					case StringAlignment.Far:
						X=layoutrect.Right-size.Width;
						break;
				}
				switch (lal)
				{
					case StringAlignment.Center:
						Y=(layoutrect.Top+layoutrect.Bottom-size.Height)/2;
						break;
					case StringAlignment.Far:
						Y=layoutrect.Bottom-size.Height;
						break;
				}
			}
			else
			{
				switch (al)
				{
					case StringAlignment.Center:
						X-=size.Width/2;
						break;
					case StringAlignment.Far:
						X-=size.Width;
						break;
				}
				switch (lal)
				{
					case StringAlignment.Center:
						Y-=size.Height/2;
						break;
					case StringAlignment.Far:
						Y-=size.Height;
						break;
				}
			}
			RectangleF outrect=new RectangleF(X,Y,size.Width,size.Height);
			// The aligned box is rotated by angle about point before it is added.
			AddRotatedRectangle(outrect,point,angle);
		}

		public void DrawStringAngle(string s,Font font,Brush brush,RectangleF layoutrect,StringFormat format,float angle,PointF point)
		{
			DrawStringAngle (s,font,format,true,layoutrect,point,angle);
			m_gx.DrawStringAngle (s,font,brush,layoutrect,format,angle,point);
		}

		public void DrawStringAngle(string s,Font font,Brush brush,RectangleF layoutrect,StringFormat format,float angle)
		{
			// This overload uses the rectangle's top-left corner as the pivot.
			DrawStringAngle (s,font,format,true,layoutrect,layoutrect.Location,angle);
			m_gx.DrawStringAngle (s,font,brush,layoutrect,format,angle);
		}

		public void DrawStringAngleAt(string s,Font font,Brush brush,PointF point,StringFormat format,float angle)
		{
			// A zero-size rectangle at the point makes the helper take the anchor-offset branch.
			DrawStringAngle (s,font,format,false,new RectangleF(point.X,point.Y,0,0),point,angle);
			m_gx.DrawStringAngle (s,font,brush,point,format,angle);
		}

		void IGraphicsEx.DrawStringAngle(string s,Font font,Brush brush,PointF point,StringFormat format,float angle)
		{
			this.DrawStringAngleAt (s, font, brush, point, format, angle);
		}
		
		/// <summary>
		/// Unlike the other fills, both polygon overloads call AddPolygon with no CurrentObject
		/// check here.
		/// </summary>
		public void FillPolygon(Brush brush,Point[] points)
		{
			AddPolygon(points);
			m_gx.FillPolygon (brush,points);
		}

		public void FillPolygonF(Brush brush,PointF[] points)
		{
			AddPolygon(points);
			m_gx.FillPolygon (brush,points);
		}

		void IGraphicsEx.FillPolygon(Brush brush,PointF[] points)
		{
			FillPolygonF (brush,points);
		}

		public void DrawPolygon(Pen pen,Point[] points)
		{
			m_gx.DrawPolygon (pen,points);
		}

		public void DrawPolygonF(Pen pen,PointF[] points)
		{
			m_gx.DrawPolygon (pen,points);
		}

		void IGraphicsEx.DrawPolygon(Pen pen,PointF[] points)
		{
			DrawPolygonF (pen,points);
		}

		public void DrawPolygonBorder(Pen pen,Point[] points)
		{
			m_gx.DrawPolygonBorder (pen,points);
		}

		/// <summary>
		/// Ellipses are recorded as circle areas using their bounding box.
		/// </summary>
		public void FillEllipse(Brush brush,float X,float Y,float Width,float Height)
		{
			if (CurrentObject!=null)
				AddCircle(X,Y,Width,Height);
			m_gx.FillEllipse (brush,X,Y,Width,Height);
		}

		public void FillEllipseInt(Brush brush,int X,int Y,int Width,int Height)
		{
			if (CurrentObject!=null)
				AddCircle(X,Y,Width,Height);
			m_gx.FillEllipse (brush,X,Y,Width,Height);
		}

		void IGraphicsEx.FillEllipse(Brush brush,int X,int Y,int Width,int Height)
		{
			FillEllipseInt (brush,X,Y,Width,Height);
		}

		public void DrawEllipse(Pen pen,int X,int Y,int Width,int Height)
		{
			m_gx.DrawEllipse (pen,X,Y,Width,Height);
		}

		public void DrawEllipseFloat(Pen pen,float X,float Y,float Width,float Height)
		{
			m_gx.DrawEllipse (pen,X,Y,Width,Height);
		}

		void IGraphicsEx.DrawEllipse(Pen pen,float X,float Y,float Width,float Height)
		{
			this.DrawEllipseFloat (pen,X,Y,Width,Height);
		}

		public void DrawArc(Pen pen,int X,int Y,int Width,int Height,double start,double arc)
		{
			m_gx.DrawArc (pen,X,Y,Width,Height,(float)start,(float)arc);
		}

		public void DrawArcFloat(Pen pen,float X,float Y,float Width,float Height,double start,double arc)
		{
			m_gx.DrawArc (pen,X,Y,Width,Height,(float)start,(float)arc);
		}

		void IGraphicsEx.DrawArc(Pen pen,float X,float Y,float Width,float Height,double start,double arc)
		{
			this.DrawArcFloat (pen,X,Y,Width,Height,start,arc);
		}

		public void DrawPie(Pen pen,Rectangle r,double startAngle,double sweepAngle)
		{
			m_gx.DrawPie (pen,r,startAngle,sweepAngle);
		}

		public void FillPie(Brush brush,Rectangle r,double startAngle,double sweepAngle)
		{
			m_gx.FillPie (brush,r,startAngle,sweepAngle);
		}

		public void DrawImage(Image imageSource,float X,float Y)
		{
			m_gx.DrawImage (imageSource,X,Y);
		}

		public void DrawImageInt(Image imageSource,int X,int Y)
		{
			m_gx.DrawImage (imageSource,X,Y);
		}

		void IGraphicsEx.DrawImage(Image imageSource,int X,int Y)
		{
			DrawImageInt (imageSource,X,Y);
		}

		public void DrawImage(Image imageSource,RectangleF destRect)
		{
			m_gx.DrawImage (imageSource,destRect);
		}

		public void DrawImage(Image imageSource,float X,float Y,RectangleF srcRect)
		{
			m_gx.DrawImage (imageSource,X,Y,srcRect);
		}

		public void DrawImageIntRect(Image imageSource,int X,int Y,Rectangle srcRect)
		{
			m_gx.DrawImage (imageSource,X,Y,srcRect);
		}

		void IGraphicsEx.DrawImage(Image imageSource,int X,int Y,Rectangle srcRect)
		{
			DrawImageIntRect (imageSource,X,Y,srcRect);
		}

		public void DrawImage(Image imageSource,Rectangle destRect,int srcX,int srcY,int srcWidth,int srcHeight,GraphicsUnit srcUnit,ImageAttributes imageAttr)
		{
			m_gx.DrawImage (imageSource,destRect,srcX,srcY,srcWidth,srcHeight,srcUnit,imageAttr);
		}

		public void DrawImageScaled(Image imageSource,RectangleF destRect,float srcX,float srcY,float srcWidth,float srcHeight,GraphicsUnit srcUnit,ImageAttributes imageAttr)
		{
			m_gx.DrawImage (imageSource,destRect,srcX,srcY,srcWidth,srcHeight,srcUnit,imageAttr);
		}

		void IGraphicsEx.DrawImage(Image imageSource,RectangleF destRect,float srcX,float srcY,float srcWidth,float srcHeight,GraphicsUnit srcUnit,ImageAttributes imageAttr)
		{
			DrawImageScaled (imageSource,destRect,srcX,srcY,srcWidth,srcHeight,srcUnit,imageAttr);
		}

		/// <summary>
		/// The fill is drawn before AddPath, which receives the wrapped surface along with the
		/// path; no CurrentObject check is made here.
		/// </summary>
		public void FillPath(Brush brush,System.Drawing.Drawing2D.GraphicsPath path)
		{
			m_gx.FillPath (brush,path);
			AddPath(path,m_gx);
		}

		public void DrawPath(Pen pen,System.Drawing.Drawing2D.GraphicsPath path)
		{
			m_gx.DrawPath (pen,path);
		}

		public void DrawCurve(Pen pen,Point[] points,int offset,int numberOfSegments,float tension)
		{
			m_gx.DrawCurve (pen,points,offset,numberOfSegments,tension);
		}

		SmoothFlags IGraphicsEx.Smooth
		{
			get
			{
				return m_gx.Smooth;
			}
			set
			{
				m_gx.Smooth=value;
			}
		}

		Region IGraphicsEx.Clip
		{
			get
			{
				return m_gx.Clip;
			}
			set
			{
				// The region's bounds are measured in the wrapped Graphics and truncated, so
				// (10.7, 5.2, 99.9, 50.5) becomes (10, 5, 99, 50); a null region clears the base
				// bounds with Rectangle.Empty.
				m_gx.Clip=value;
				if (value!=null)
				{
					RectangleF r=value.GetBounds(m_gx.Graphics);
					SetClipBounds(new Rectangle((int)r.X,(int)r.Y,(int)r.Width,(int)r.Height));
				}
				else
					SetClipBounds(Rectangle.Empty);
			}
		}

		/// <summary>
		/// Each relative transform call turns clipping on unconditionally, whereas assigning
		/// Transform enables it only for a non-identity matrix.
		/// </summary>
		public void MultiplyTransform(Matrix matrix,MatrixOrder order)
		{
			m_gx.MultiplyTransform (matrix,order);
			SetClipEnabled(true);
		}
		
		public void RotateTransform(float angle,MatrixOrder order)
		{
			m_gx.RotateTransform (angle,order);
			SetClipEnabled(true);
		}

		public void ScaleTransform(float scaleX,float scaleY,MatrixOrder order)
		{
			m_gx.ScaleTransform (scaleX,scaleY,order);
			SetClipEnabled(true);
		}

		public void TranslateTransform(float dx,float dy,MatrixOrder order)
		{
			m_gx.TranslateTransform (dx,dy,order);
			SetClipEnabled(true);
		}

		Matrix IGraphicsEx.Transform
		{
			set
			{
				m_gx.Transform=value;
				SetClipEnabled(value!=null && !value.IsIdentity);
			}
			get
			{
				return m_gx.Transform;
			}
		}

		public GraphicsState Save()
		{
			return m_gx.Save ();
		}

		public void Restore(GraphicsState gs)
		{
			m_gx.Restore (gs);
		}
		
		public void SetOrigin(int x,int y)
		{
			// The base records the offset before the surface's origin moves.
			SetOffset(new Point(x,y));
			m_gx.SetOrigin (x,y);
		}

		/// <summary>
		/// Looks up the command at index pos, preferring the UI object's own Commands value and
		/// otherwise the host's list. It then makes the renderer's object for that command current,
		/// so later fills and text become hit areas for it. It does nothing when there is no
		/// renderer.
		/// </summary>
		public void RenderToolBarCommand(int pos,IUIObject ui,Rectangle r)
		{
			if (m_toolbarEx==null)
				return;
			ICommandCollection commands=null;
			if (ui!=null)
				commands=(ICommandCollection)ui.GetValue(UIValue.Commands);
			if (commands==null)
				commands=m_host.Commands;
			ICommand cmd=commands[pos];
			CurrentObject=m_toolbarEx.GetCommandObject(cmd,ui,r);
		}

		/// <summary>
		/// The base ResolveLink is not called, so the link stays unchanged unless a renderer exists
		/// and the host enables context menus.
		/// </summary>
		protected override void ResolveLink(IUIObject obj,ref Link l)
		{
			if (m_toolbarEx!=null && m_host!=null && m_host.ContextMenus)
				m_toolbarEx.ResolveLink(obj,ref l);
		}

		public override void Initialize()
		{
			base.Initialize();
			// m_control is null when the host is not a Control, and that null is passed on as is.
			if (m_toolbarEx!=null)
				m_toolbarEx.RegisterControl(m_control);
		}

		protected override void WriteMapStart()
		{
			base.WriteMapStart();
			// After the base opens the map, the renderer writes its markup using the image
			// settings, map name, context-menu flag and callback flag; both flags read as false
			// without a host.
			if (m_toolbarEx!=null)
				m_toolbarEx.RenderOutput(this,this.GetImageSettings(),this.GetMapName(),m_host!=null && m_host.ContextMenus,m_host!=null && m_host.IsCallback);
		}

		/// <summary>
		/// The renderer's text is appended after the base map. Extra command output is produced
		/// only on a full, non-callback request with an inactive renderer. Context menu commands
		/// are added first. Each invisible command is then passed through RenderToolBarCommand with
		/// its ID as the list index, a null UI object and an empty rectangle. The output is written
		/// last.
		/// </summary>
		public override void WriteMap()
		{
			base.WriteMap ();
			if (m_toolbarEx==null)
				return;
			m_toolbarEx.AppendOutputText(GetWriter());
			if (m_host==null || m_host.IsCallback || m_toolbarEx.IsActive)
				return;
			IEnumerable commands=m_host.ContextMenuCommands;
			// Every element is cast to Command by the foreach, so any other element type throws
			// InvalidCastException.
			if (commands!=null)
				foreach (Command c in commands)
					m_toolbarEx.AddCommand (c);
			commands=m_host.InvisibleCommands;
			if (commands!=null)
				foreach (Command c in commands)
					RenderToolBarCommand (c.ID,null,Rectangle.Empty);
			m_toolbarEx.WriteOutputText(GetWriter());
		}
	}
}
