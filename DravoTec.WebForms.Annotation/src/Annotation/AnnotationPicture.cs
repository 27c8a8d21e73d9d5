/*
 * Draws, persists and releases annotation objects. AnnotationPicture paints an image inside its
 * rectangle in stretch, original or tile mode, caches the image's pixel size, and owns both the
 * image and the stream it was loaded from. SerializableArrowCap reads or writes the properties of
 * an AdjustableArrowCap through IPersistBase. AnnotationPath keeps a GraphicsPath together with
 * its bounds at load time, and scales it into the current ObjectRect when painting. SelectionList
 * passes each operation on to every AnnotationObject it holds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WebForms.Internal;
using System.IO;
using System.Collections.Generic;

namespace DravoTec.WebForms.Annotation
{
	/// <summary>
	/// AnnotationPicture class is an annotation object.
	/// </summary>
	[Serializable]
	public sealed class AnnotationPicture : AnnotationObject
	{
		#region Fields
		/// <summary>
		/// Runtime serialization skips the image; the Serialize override persists it through
		/// IPersistBase under "Picture".
		/// </summary>
		[NonSerialized]
		private Image	 _img;
		/// <summary>
		/// Image.FromStream needs its stream to stay open while the image is alive, so the stream
		/// is kept here and closed only in DestroyImage.
		/// </summary>
		[NonSerialized]
		Stream			 _stream;
		/// <summary>
		/// Cached pixel size of the image; it is refreshed whenever a non-null image is assigned or
		/// loaded, and setting null leaves the old values in place.
		/// </summary>
		private int		_imgWidth;
		private int		_imgHeight;
		private AnnImageMode _mode;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes an instance of the AnnotationPicture class.
		/// </summary>
		public AnnotationPicture():
			base()
		{
			_mode = AnnImageMode.Original;
		}

		/// <summary>
		/// Initializes a new instance of the AnnotationPicture class.
		/// </summary>
		///<param name="pic">Picture to use for the annotation.</param>
		public AnnotationPicture(Image pic):
			this()
		{
			// The Picture setter caches the image size, and SizeToFit then uses that size, so
			// these two calls must stay in this order.
			Picture = pic;
			SizeToFit();
		}
		#endregion

		#region Paint Methods
		/// <summary>
		/// Paints the AnnotationPicture class.
		/// </summary>
		/// <param name="gx">GraphicsEx object.</param>
		/// <param name="hitTest">If true, the method determines whether the specified point is contained within the annotation.</param>
		/// <param name="r">Bounds of the annotation.</param>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle	rect = NormalizeRect(r);
			int			x,y,cx,cy;
			bool		tile;
			int			sx,sy,wd,hg;
			Rectangle	outer;
			Graphics	g;
			Size		psz;
			double		dpix,dpiy;
			Color		ct;
			AnnImageMode	mode;

			// During hit testing the whole rectangle is filled solid, so a point anywhere inside
			// the annotation counts as a hit, whether or not there is an image.
			if(hitTest)
			{
				gx.FillRectangle(Brushes.Black,rect);
				return;
			}

			gx.FillRectangle(FillBrush,rect.X,rect.Y,rect.Width,rect.Height);
			gx.DrawRectangle(OutlinePen,rect.Left,rect.Top,rect.Width,rect.Height);

			if(_img==null)
				return;

			cx = cy = 0;
			tile = false;
			dpix = dpiy = 0;
			g = gx.Graphics;
			psz = Size;
			ct = BorderLine.Color;

			// A border that is not fully transparent shrinks the drawing area by twice its width
			// minus one; for example, width 3 gives delta 5, so 100x80 becomes 95x75.
			if(ct.A!= 0) // Modify pic destBound to take bodrerwidth into account
			{
				int delta = (int)BorderLine.Width*2-1;

				psz.Width -= delta;
				psz.Height -= delta;
			}
			
			mode = _mode;

			switch(mode)
			{
				// Stretch maps the whole image onto the whole available area.
				case AnnImageMode.Stretch:
					cx = psz.Width;
					cy = psz.Height;
					sx = _imgWidth;
					sy = _imgHeight;
					break;
				case AnnImageMode.Original:	
				case AnnImageMode.Tile:
				default:
					if(_mode==AnnImageMode.Tile)
						tile = true;

					/* Draw picture at original size */
					dpix = (double)(0.0003937007874016) * (double)g.DpiX;
					dpiy = (double)(0.0003937007874016) * (double)g.DpiY;

					cx = _imgWidth;
					cy = _imgHeight;
					// Clipping to the available area keeps an image larger than the annotation
					// from drawing past its edges.
					cx = Math.Min(cx,psz.Width);
					cy = Math.Min(cy,psz.Height);
					sx = (int)(cx/dpix);
					sy = (int)(cy/dpiy);

					break;
			}

			/* Now draw */

			bool xSwitch = r.Left>r.Right;
			// Like xSwitch, this is read from the raw rectangle before normalizing, so an
			// annotation dragged with inverted edges still knows it is flipped.
			bool ySwitch = r.Top>r.Bottom;
			// Drawing starts just inside the border.
			x = rect.Left + (int)BorderLine.Width;
			y = rect.Top + (int)BorderLine.Width;

			do
			{
				// Stretch uses the full image as the source; the other modes use a cx by cy
				// source, which equals the destination, so the image is not scaled.
				wd = (_mode==AnnImageMode.Stretch) ? sx : cx;
				hg = (_mode==AnnImageMode.Stretch) ? sy : cy;

				// When flipped, the source starts at the far image edge with a negative extent,
				// which mirrors the image on that axis.
				gx.DrawImage(_img,new Rectangle(x,y,cx,cy),xSwitch?_imgWidth:0,ySwitch?_imgHeight:0,xSwitch?-wd:wd,ySwitch?-hg:hg,GraphicsUnit.Pixel,null);
				if(!tile) break;

				x += cx;
				// Tiles advance across DisplayRect and wrap to the next row at its right edge; the
				// loop ends once a row would start at or below its bottom.
				outer = DisplayRect;

				if(x>=outer.Right)
				{
					x = outer.Left;
					y += cy;
					if(y>=outer.Bottom)
						break;
				}

				// Edge tiles are clipped to the remaining space; for example, with a 64-pixel-wide
				// image and 20 pixels left before outer.Right, cx becomes 20.
				cx = _imgWidth;
				cx = Math.Min(cx,outer.Right-x);
				sx = (int)(cx/dpix);
				cy = _imgHeight;
				cy = Math.Min(cy,outer.Bottom-y);
				sy = (int)(cy/dpiy);
			}
			while(true);
		}
		#endregion

		#region Internal Methods
		internal void	LoadFromStream(Stream s)
		{
			// The Picture setter first disposes the previous image and closes the previous stream,
			// so the new stream is stored only afterwards.
			Picture = Image.FromStream(s);
			_stream = s;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets a value that indicates how the image will be stretched.
		/// </summary>
		public AnnImageMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
			}
		}

		/// <summary>
		/// Gets or sets the picture for the annotation.
		/// </summary>
		public Image	Picture
		{
			get
			{
				return _img;
			}
			set
			{
				// Any previous image is disposed, and any previous stream closed, before the new
				// value is stored.
				DestroyImage();
				_img = value;

				if(value!=null)
				{
					_imgWidth = _img.Width;
					_imgHeight = _img.Height;
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Resizes the annotation object to fit the image.
		/// </summary>
		public void	SizeToFit()
		{
			// Size becomes the image size plus the border on both sides; for example, a
			// 200-pixel-wide image with a border of 2 gives a width of 204.
			Rectangle	rc = ObjectRect;
			rc.Width = _imgWidth + (int)BorderLine.Width*2;
			rc.Height = _imgHeight + (int)BorderLine.Width*2;
			ObjectRect = rc;
			RefreshBounds();
		}
		#endregion

		/// <summary>
		/// The same calls serve loading and saving, chosen by the saving flag; Mode defaults to
		/// Original.
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving,pers);

			_mode = (AnnImageMode)pers.Serialize("Mode",_mode,AnnImageMode.Original);

			pers.Serialize("Picture",ref _img);

			// A loaded image bypasses the Picture setter, so the cached size is refreshed here.
			if(!saving && _img!=null)
			{
				_imgWidth = _img.Width;
				_imgHeight = _img.Height;
			}
		}

		private void	DestroyImage()
		{
			if(_img != null)
			{
				_img.Dispose();
				_img = null;
			}
			if(_stream != null)
			{
				_stream.Close();
				_stream = null;
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			DestroyImage();
			base.Dispose(disposing);
		}
  }

	/// <summary>
	/// Wraps an AdjustableArrowCap so that its geometry can be read or written through
	/// IPersistBase.
	/// </summary>
	[Serializable]
	public sealed class SerializableArrowCap: IPersistable
	{
		internal AdjustableArrowCap	arrowCap;

		public SerializableArrowCap()
		{
		}

		public SerializableArrowCap(AdjustableArrowCap adjustableArrow)
		{
			arrowCap = adjustableArrow;
		}

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			// A default-constructed wrapper has no cap yet, so a 5x5 filled cap is created before
			// any values are loaded into it.
			if(arrowCap == null)
			{
				arrowCap = new AdjustableArrowCap(5,5,true);
			}

			arrowCap.BaseCap = (LineCap)pers.Serialize("BaseCap",arrowCap.BaseCap,LineCap.Triangle);
			// Properties cannot be passed by ref, so each one is copied to a local, serialized and
			// then written back; when saving this writes the same value back.
			float baseInset = arrowCap.BaseInset;
			pers.Serialize("BaseInset",ref baseInset,1);
			arrowCap.BaseInset = baseInset;

			bool filled = arrowCap.Filled;
			pers.Serialize("Filled",ref filled,true);
			arrowCap.Filled = filled;

			float height = arrowCap.Height;
			pers.Serialize("Height",ref height,5);
			arrowCap.Height = height;

			float width = arrowCap.Width;
			pers.Serialize("Width",ref width,5);
			arrowCap.Width = width;

			float middle = arrowCap.MiddleInset;
			pers.Serialize("MiddleInset",ref middle,0);
			arrowCap.MiddleInset = middle;

			arrowCap.StrokeJoin = (LineJoin)pers.Serialize("StrokeJoin",arrowCap.StrokeJoin,LineJoin.Miter);

			float scale = arrowCap.WidthScale;
			pers.Serialize("WidthScale",ref scale,1);
			arrowCap.WidthScale = scale;
		}
	}

	/// <summary>
	/// AnnotationPath class is an annotation object.
	/// </summary>
	[Serializable]
	public sealed class	AnnotationPath : AnnotationObject
	{
		#region Fields
		/// <summary>
		/// Path in its own coordinates; orig holds its integer bounds at the time it was set, and
		/// painting scales from orig to ObjectRect.
		/// </summary>
		GraphicsPath	path;
		Rectangle		orig;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the AnnotationPath class.
		/// </summary>
		public AnnotationPath()
		{
		}

		/// <summary>
		/// Initializes a new instance of the AnnotationPath class.
		/// </summary>
		/// <param name="path">A GraphicsPath that represents the outline of the annotation object.</param>
		public AnnotationPath(GraphicsPath path)
		{
			this.path = path;
			SetPath();
			RefreshBounds();
		}
		#endregion

		#region Private Methods
		private void SetPath()
		{
			RectangleF	r = path.GetBounds();
			// Float bounds are truncated to integers, and orig is set equal to ObjectRect, so the
			// scale starts at 1.
			ObjectRect = new Rectangle((int)r.X,(int)r.Y,(int)r.Width,(int)r.Height);
			orig = ObjectRect;
		}
		#endregion

		#region Hit Test Methods
		/// <summary>
		/// Paths expose no resize handles, so handle hit tests always miss.
		/// </summary>
		internal override HitFlag HitTestHandles(Point p)
		{
			return HitFlag.NoHit;
		}
		#endregion

		#region Paint Methods
		/// <summary>
		/// Paints the AnnotationPath class.
		/// </summary>
		/// <param name="gx">GraphicsEx object.</param>
		/// <param name="hitTest">If true, the method determines whether the specified point is contained within the annotation.</param>
		/// <param name="r">Bounds of the annotation.</param>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			// For example, orig 100 wide and ObjectRect 50 wide give scaleX 0.5.
			float	scaleX = (float)ObjectRect.Width/(float)orig.Width;
			float	scaleY = (float)ObjectRect.Height/(float)orig.Height;

			// Float division by a zero width gives infinity or NaN, not an exception, so zero
			// sizes are caught here and nothing is drawn.
			if(scaleX==0.0f || orig.Width==0)
				return;

			if(scaleY==0.0f || orig.Height==0)
				return;

			// The transforms are appended in order: move orig's corner to the origin, scale, then
			// move to ObjectRect's position; the saved matrix is restored after drawing.
			Matrix	m = gx.Transform;
			gx.TranslateTransform(-orig.X,-orig.Y,System.Drawing.Drawing2D.MatrixOrder.Append);
			gx.ScaleTransform(scaleX,scaleY,System.Drawing.Drawing2D.MatrixOrder.Append);
			gx.TranslateTransform(ObjectRect.X,ObjectRect.Y,System.Drawing.Drawing2D.MatrixOrder.Append);

			gx.FillPath(FillBrush,path);
			gx.DrawPath(OutlinePen,path);

			gx.Transform = m;
		}
		#endregion

		protected override void Serialize(bool saving, IPersistBase pers)
		{
			if(saving)
			{
				byte[]			pathTypes;
				PointF[]		pathPoints;
				int				count = 0;
				count = path.PointCount;
				pathPoints = path.PathPoints;
				pathTypes = path.PathTypes;

				// The layout is a count followed by one unnamed x, y, type triple per point; the
				// type byte is widened to short.
				pers.Serialize("Count",ref count,0);
				
				for(int i=0;i<count;i++)
				{
					float	x = pathPoints[i].X;
					float	y = pathPoints[i].Y;
					short	type = pathTypes[i];
					pers.Serialize("",ref x,0f);
					pers.Serialize("",ref y,0f);
					pers.Serialize("",ref type,(short)0);
				}
			}
			else
			{
				List<PointF>	pathPoints;
				List<byte>		pathTypes;
				int				count = 0;
				float			x = 0,y = 0;
				short			type = 0;
				int				i = 0;

				pers.Serialize("Count",ref count,0);
				// A negative count is rejected before anything is built.
				if(count < 0)
					throw new InvalidDataException("Invalid path point count.");
				pathPoints = new List<PointF>();
				pathTypes = new List<byte>();

				while(i<count)
				{
					pers.Serialize("",ref x,0f);
					pers.Serialize("",ref y,0f);
					pers.Serialize("",ref type,(short)0);
					pathPoints.Add(new PointF(x,y));
					pathTypes.Add((byte)type);
					i++;
				}

				path = new GraphicsPath(pathPoints.ToArray(),pathTypes.ToArray());
				// Rebuilding the path resets ObjectRect and orig to the loaded path bounds; base
				// data follows the path data when both saving and loading, so the two orders must
				// match.
				SetPath();
			}

			base.Serialize(saving,pers);
		}
	}

	/// <summary>
	/// Represents a collection of SelectionList.
	/// </summary>
	public class SelectionList:AnnotationListBase
	{
		public SelectionList(Annotations annotations):
			base(annotations)
		{
		}

		internal void			DetachAll()
		{
			foreach(AnnotationObject ao in this)
				ao.Invalidate();
		}

		/// <summary>
		/// Reads only from the first selected object, even if the others hold different values.
		/// </summary>
		internal object	GetAttribute(StdAttr	attr,int	index)
		{
			return this[0].GetStdAttribute(attr,index);
		}

		internal void			SetAttribute(StdAttr attr,int index,object	val)
		{
			foreach(AnnotationObject ao in this)
				ao.SetStdAttribute(attr,index,val);
		}

		internal void			SetExternalUIObject(IUIObject	h)
		{
			foreach(AnnotationObject ao in this)
				ao.ExternalUIObject = h;
		}

		internal Rectangle		GetUnionBounds()
		{
			// Unites the bounds of visible objects only; the result stays empty when none are
			// visible.
			Rectangle	rc = Rectangle.Empty;

			foreach(AnnotationObject ao in this)
			{
				if(!ao.Visible)
					continue;

				Rectangle	r = ao.Bounds;
				if(rc.IsEmpty)
					rc = r;
				else
					rc = Rectangle.Union(rc,r);
			}

			return rc;
		}

		internal void			ApplyLayout(int	dx,int	dy,bool xAxis,bool yAxis)
		{
			foreach(AnnotationObject ao in this)
				ao.MoveBy(dx,dy,xAxis,yAxis);
		}

		internal void			DrawAll(IGraphicsEx gx)
		{
			foreach(AnnotationObject ao in this)
				ao.PaintObject(gx);
		}

		internal void			PaintAllSafe(IGraphicsEx gx)
		{
			try
			{
				foreach(AnnotationObject ao in this)
					ao.DrawDragOutline(gx);
			}
			catch(System.Security.SecurityException)
			{
				// do nothing
			}
		}

		internal void			ApplyFlag(bool value,int	index)
		{
			foreach(AnnotationObject ao in this)
				ao.FlipBounds(value,index);
		}

		internal void			ApplyAtPoint(bool value,Point p)
		{
			foreach(AnnotationObject ao in this)
				ao.RotateBounds(value,p);
		}

		internal void			ApplyHitResult(int	x,int y,bool	shiftdown,HitFlag	hitFlags)
		{
			foreach(AnnotationObject ao in this)
				ao.ResizeBy(x,y,shiftdown,hitFlags);
		}

		internal void ApplyAttachMode(AttachMode	attachMode)
		{
			foreach(AnnotationObject ao in this)
				ao.SetAttach(attachMode,null);
		}
	}
}
