/*
 * Collects clickable regions while a picture is drawn, then writes them out as an HTML image map:
 * a map element holding one area element per region. BeginMap resets the per-map state and writes
 * the opening tag. The Add methods then push area records onto a stack, each stamped with the
 * current object, host and offset. WriteMap walks that stack, looks up each record's link and
 * tooltip through its host, lets the subclass adjust the link in ResolveLink, and writes the area
 * markup. Calls must come in the order BeginMap, then the Add methods, then WriteMap.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Text;
using System.Web;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	//
	// Image map base class
	//
	internal abstract class ImageMapRenderer
	{
		public ImageMapRenderer()
		{
		}
	
		/// <summary>
		/// Clearing settings makes the next EnsureImageSettings call read them again from the new
		/// host, so BeginMap picks up the new host's tooltip style.
		/// </summary>
		public virtual void SetMapHost(IMapHost mh)
		{
			map = mh;
			settings = null;
		}
	
		/// <summary>
		/// Called from WriteArea for each area that passed UpdateLinkState; setting the link to
		/// null drops the area from the output.
		/// </summary>
		protected abstract void ResolveLink(IUIObject uio, ref Link link);

		protected ICollection GetElementStack()
		{
			return areas;
		}
		
		/// <summary>
		/// Read by CreateArea when an area is added, so changing it later does not retag areas
		/// already on the stack.
		/// </summary>
		public object CurrentObject
		{
			get { return currentObject; }
			set { currentObject = value; }
		}
	
		public IPaintDCHost CurrentHost
		{
			get { return currentHost; }
			set { currentHost = value; }
		}

		/// <summary>
		/// In this class the flag only decides, in AddPath, whether paths are flattened with the
		/// graphics transform or with an identity matrix.
		/// </summary>
		protected bool IsClipEnabled()
		{
			return graphicsObjectsSelected;
		}

		protected void SetClipEnabled(bool value)
		{
			graphicsObjectsSelected = value;
		}

        /// <summary>
        /// Must run before any Add call, because it creates the stack and resets the offset to 0,0
        /// and the flattening tolerance to 10. Calling it again discards any areas not yet written.
        /// </summary>
        protected void BeginMap(OutputText hwriter, string oid)
        {
            EnsureImageSettings();

			outw = hwriter; this.oid = oid;
			areas = new Stack();

			smooth = 10;

			offset = new Point(0, 0);
           
            // The open and close strings wrap the tooltip text in WriteArea: either a call to
            // popupon inside mouse event handlers, or a plain title attribute.
            switch (settings.ToolTips)
            {
                case ImageToolTipStyle.WithMouse:
                    attributeNameOpen = " onmouseout=\"popupoff()\" onmouseover=\"popupon('";
                    attributeNameClose = "',event)\"";
                    break;
                default:
                    attributeNameOpen = " title=\"";
                    attributeNameClose = "\"";
                    break;
            }

            sb = new StringBuilder();
            // The map host doubles as the default paint host when it implements IPaintDCHost;
            // otherwise this is null until a caller sets CurrentHost.
            currentHost = map as IPaintDCHost;

            WriteMapStart();
        }

        /// <summary>
        /// Captures the current object, host and offset at creation time; WriteMap adds that stored
        /// origin to every coordinate.
        /// </summary>
        protected BufferedImageGraphics CreateArea(AreaShape type)
        {
			BufferedImageGraphics ainfo = new BufferedImageGraphics();
            areas.Push(ainfo);
			ainfo.Shape = type;
			ainfo.Tag = this.CurrentObject;
			ainfo.PaintHost = this.CurrentHost;
			ainfo.Origin = offset;
			return ainfo;
        }

        // rectangle
        protected void AddRectangle(int x, int y, int width, int height)
        {
			// Width and Height store the right and bottom edges, not sizes: x=10, width=5 stores
			// Width=15, which WriteMap writes straight into the rect coords.
			BufferedImageGraphics ainfo = CreateArea(AreaShape.Rectangle2);
			ainfo.Left = x;
			ainfo.Top = y;
			ainfo.Width = x + width;
			ainfo.Height = y + height;
        }
		
		protected void AddRectangle(float x, float y, float width, float height)
		{
			AddRectangle((int)x, (int)y, (int)width, (int)height);
		}

        // diamond between two points
		protected void AddDiamond(int x1, int y1, int x2, int y2)
		{
			// Stores the two end points of a segment; ManageCircle later widens it into a
			// four-point polygon.
			BufferedImageGraphics ainfo = CreateArea(AreaShape.Diamond2);
			ainfo.Left = x1;
			ainfo.Top = y1;
			ainfo.Width = x2;
			ainfo.Height = y2;
		}
		
		protected void AddDiamond(float x1, float y1, float x2, float y2)
		{
			AddDiamond((int)x1, (int)y1, (int)x2, (int)y2);
		}
			
        // rectangles
        protected void AddRectangles(System.Drawing.Rectangle[] rects)
        {
			foreach(Rectangle rect in rects)
				AddRectangle(rect.X, rect.Y, rect.Width, rect.Height);
        }

        // polygon
        protected void AddPolygon(System.Drawing.Point[] points)
        {
			System.Drawing.Point[] original = points;

            // A true result means clipping left one point or none, so no area is created.
            if (CheckAgainstClipRectangle(ref points))
				return;

			BufferedImageGraphics ainfo = CreateArea(AreaShape.Polygon);

			// When the clipper returned the same array, a copy is kept so that later changes to
			// the caller's array cannot alter the stored area.
			if (points != original)
				ainfo.Points = points;
			else
			{
				ainfo.Points = new Point[points.Length];
				points.CopyTo(ainfo.Points, 0);
			}
        }
		
		protected void AddPolygon(System.Drawing.PointF[] points)
		{
			// Float polygons skip the clip rectangle check and are truncated to integers only when
			// written.
			BufferedImageGraphics ainfo = CreateArea(AreaShape.Polygon);
			
			ainfo.PointsF = new PointF[points.Length];
			points.CopyTo(ainfo.PointsF, 0);
		}

        // path
        protected void AddPath(System.Drawing.Drawing2D.GraphicsPath gp, IGraphicsEx g)
        {
            // An empty path yields no area.
            if (gp.PointCount == 0)
                return;

            // set up persistent graphics path
            using (GraphicsPath gp2 = new GraphicsPath(gp.PathPoints, gp.PathTypes))
            {
                // With the flag set, curves are flattened through the current graphics transform;
                // otherwise through an identity matrix. Either way PathPoints is a PointF array,
                // so the unclipped float overload of AddPolygon is used.
                if (graphicsObjectsSelected)
                {
					gp2.Flatten(g.Transform, smooth);
                    AddPolygon(gp2.PathPoints);
                }
                else
                {
                    using (Matrix m = new Matrix())
                    {
                        gp2.Flatten(m, smooth);
                        AddPolygon(gp2.PathPoints);
                    }
                }
            }
        }

		/// <summary>
		/// Only equal width and height become an area. Center and radius use integer halving: x=10,
		/// y=20, width=height=9 gives a=4, center 14,24, radius 4.
		/// </summary>
		protected void AddCircle(int x, int y, int width, int height)
		{
			// This is an approximation that only works for circles...
			if (width != height)
				return;

			int a = width / 2;
			BufferedImageGraphics ainfo = CreateArea(AreaShape.Circle2);
			ainfo.Left = x + a;
			ainfo.Top = y + a;
			ainfo.Width = a;
		}

		protected void AddCircle(float x, float y, float width, float height)
		{
			AddCircle((int)x, (int)y, (int)width, (int)height);
		}

		protected virtual void WriteMapStart()
		{
			outw.Write("<map id=\"{0}Map\" name=\"{0}Map\">\r\n", oid);
		}
		
        // write area information
        public virtual void WriteMap()
        {
			// Nothing is written when BeginMap has not run.
			if (outw == null)
				return;

			// clean up
			lastObject = null;
			// Clearing the cache forces UpdateLinkState to evaluate the link afresh for the first
			// area.
			lastHost = null;

			// walk stack
			foreach(BufferedImageGraphics ai in areas)
            {
                // draw matching area
                switch (ai.Shape)
                {
                    // Enumerating a Stack yields the most recently added area first, so shapes
                    // drawn later come earlier in the map; a browser matches the first area that
                    // contains the point.
                    case AreaShape.Rectangle2:

						WriteArea(ai, "<area shape=\"rect\" coords=\"{0},{1},{2},{3}\"",
							ai.Left + ai.Origin.X, ai.Top + ai.Origin.Y, 
							ai.Width + ai.Origin.X, ai.Height + ai.Origin.Y);
                        break;

					case AreaShape.Diamond2:
						ManageCircle(ai);
						break;

                    case AreaShape.Polygon:
                    {
                        sb.Length = 0;
                        sb.Append("<area shape=\"poly\" coords=\"");

                        if (ai.Points != null)
                        {
                            // Every point but the last is followed by a comma. The last one closes
                            // the coords attribute, which is then passed to WriteArea with no
                            // format arguments.
                            int pend = ai.Points.Length - 1, p;
                            for (p = 0; p < pend; p++)
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},", ai.Points[p].X + ai.Origin.X, ai.Points[p].Y + ai.Origin.Y));
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1}\" ", ai.Points[p].X + ai.Origin.X, ai.Points[p].Y + ai.Origin.Y));
                        }
                        else
                        {
                            // floats
                            int pend = ai.PointsF.Length - 1, p;
                            for (p = 0; p < pend; p++)
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},", (int)ai.PointsF[p].X + ai.Origin.X, (int)ai.PointsF[p].Y + ai.Origin.Y));
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1}\" ", (int)ai.PointsF[p].X + ai.Origin.X, (int)ai.PointsF[p].Y + ai.Origin.Y));
                        }

                        WriteArea(ai, sb.ToString());
                        break;
                    }

                    // Only the center is shifted by the origin; the radius is a length.
                    case AreaShape.Circle2:
                        WriteArea(ai, "<area shape=\"circle\" coords=\"{0},{1},{2}\"",
                                        ai.Left + ai.Origin.X, ai.Top + ai.Origin.Y, ai.Width);
                        break;
                }
            }

			outw.WriteLine("</map>");
        }

		bool CheckAgainstClipRectangle(ref System.Drawing.Point[] points)
		{
			// An empty clip rectangle turns clipping off.
			if (clipRectangle.IsEmpty)
				return false;

			Rectangle clip = clipRectangle;
			// Points are still in local coordinates, because the offset is added only at write
			// time, so the clip is moved by the negative offset to match them.
			clip.Offset(-offset.X, -offset.Y);
			points = PolygonClipper.ClipToRectangle(points, clip);
			return (points.Length <= 1);
		}

		private bool ValidLink(ILink link, IUIObject uio)
		{
			// An area is worth writing if it has a non-empty link, or if tooltips are on and the
			// object supplies tooltip text.
			if (link != null && !link.IsEmpty)
				return true;

			if (settings.ToolTips != ImageToolTipStyle.None)
			{
				string s = uio.GetString(UIString.ToolTip);
				return s != null;
			}

			return false;
		}

		void WriteArea(BufferedImageGraphics ai, string coorstype, params object[] parameters)
		{
			// A false result means the host built no UI object for this area's object.
			if (!UpdateLinkState(ai))
				return;

			Link link = currentLink;
			ResolveLink(currentUIO, ref link);

            // No Link defined
			if (link == null)
				return;

			if (!ValidLink(link, currentUIO))
				return;

            // write out shape information
			if (coorstype != null)
				outw.Write(coorstype, parameters);

            // A non-empty URL writes href and, when set, target; an empty URL writes nohref; a
            // null URL writes neither.
            if (currentUrl != null)
            {
                if (currentUrl.Length != 0)
                {
                    outw.Write(" href=\"");
                    outw.Write(HttpUtility.HtmlAttributeEncode(currentUrl));
                    outw.Write("\"");

                    if (target != null)
                    {
                        outw.Write(" target=\"");
                        outw.Write(HttpUtility.HtmlAttributeEncode(target));
                        outw.Write("\"");
                    }
                }
                else
                {
                    outw.Write(" nohref=\"nohref\"");
                }
            }

            WriteLinkAttribute(link.OnClick, "onclick", link);
            WriteLinkAttribute(link.OnMouseDown, "onmousedown", link);
            WriteLinkAttribute(link.OnMouseUp, "onmouseup", link);
            WriteLinkAttribute(link.OnMouseOver, "onmouseover", link);
            WriteLinkAttribute(link.OnMouseOut, "onmouseout", link);
            WriteLinkAttribute(link.OnContextMenu, "oncontextmenu", link);

			// tool tip?
			if (text != null)
			{
				outw.Write(attributeNameOpen);
				// The mouse style puts the text inside a JavaScript string within an attribute, so
				// it is JavaScript-encoded first and then HTML-encoded.
				if (settings.ToolTips == ImageToolTipStyle.WithMouse)
					outw.Write(HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(text)));
				else
					outw.Write(HttpUtility.HtmlAttributeEncode(text));
				outw.Write(attributeNameClose);
			}

            outw.WriteLine(" />");
		}

        // evaluate and pick up link
        protected bool UpdateLinkState(BufferedImageGraphics ai)
        {
			// Consecutive areas with the same object and host reuse the link state already loaded,
			// so each run of areas costs one BuildUIObject call. The comparison is by reference.
			if (lastObject == ai.Tag && lastHost == ai.PaintHost)
				return true;

			lastObject = ai.Tag;
			lastHost = ai.PaintHost;
			IUIObject uio = lastHost.BuildUIObject(lastObject);

			if (uio == null)
			{
				// clear link
				text = null;
				currentUrl = null;
				currentLink = null;
				currentUIO = null;
				return false;
			}

			// load link
			currentUIO = uio;
			ILink ilink = uio.GetValue(UIValue.Link) as ILink;
			// currentLink stays null when the link is not a Link instance even though currentUrl
			// is set; ResolveLink may still supply one.
			currentLink = ilink as Link;

			if (ilink != null)
			{
				currentUrl = ilink.FinalUrl;
				target = ilink.Target;
			}
			else
				currentUrl = null;
	      
			// check if we have to generate a tooltip text
			if (settings.ToolTips != ImageToolTipStyle.None)
                text = uio.GetString(UIString.ToolTip);
			else
                text = null;

			return true;
        }

		protected string GetLinkUrl()
		{
			return currentUrl;
		}

		protected string GetTooltipText()
		{
			return text;
		}

		protected IUIObject GetUiObject()
		{
			return currentUIO;
		}

		protected Link GetLink()
		{
			return currentLink;
		}

        /// <summary>
        /// A null handler writes nothing; otherwise the value goes through the link's ExpandUrl
        /// before being encoded.
        /// </summary>
        void WriteLinkAttribute(string value, string attributeName, Link link)
        {   
            if (value != null)
            {
                outw.Write(" ");
                outw.Write(attributeName);
                outw.Write("=\"");
                outw.Write(HttpUtility.HtmlAttributeEncode(link.ExpandUrl(value)));
                outw.Write("\"");
            }
        }
        
		/// <summary>
		/// Turns the stored segment into a thin quadrilateral 2 pixels each side of it, widened
		/// across its longer axis. For example (0,0)-(10,3) has xdist 10 and ydist 3, so it widens
		/// vertically to (0,-2),(0,2),(10,5),(10,1).
		/// </summary>
		void ManageCircle(BufferedImageGraphics ai)
		{
			// make rhomboid with four points...
			int x1 = ai.Left + ai.Origin.X;
			int y1 = ai.Top + ai.Origin.Y;
			int x2 = ai.Width + ai.Origin.X;
			int y2 = ai.Height + ai.Origin.Y;
			int size = 1;
			int xdist = Math.Abs(x1-x2), ydist = Math.Abs(y1-y2);
			// With size 1, size/2 is 0, so d is always 2.
			int d = Math.Max(size/2, 2);
			int x, y, x2p, y2p, x3, y3, x4, y4;

			// determine longer axis
			if (xdist < ydist)
			{
				x = x1 - d;
				y = y1;
				x2p = x1 + d;
				y2p = y1;
				x3 = x2 + d;
				y3 = y2;
				x4 = x2 - d;
				y4 = y2;
			}
			else
			{
				x = x1;
				y = y1 - d;
				x2p = x1;
				y2p = y1 + d;
				x3 = x2;
				y3 = y2 + d;
				x4 = x2;
				y4 = y2 - d;
			}

			// generate
			WriteArea(ai, "<area shape=\"poly\" coords=\"{0},{1},{2},{3},{4},{5},{6},{7}\"",
				x, y, x2p, y2p, x3, y3, x4, y4);
		}

		/// <summary>
		/// Rotates around the origin with the Y axis flipped to screen orientation. With sina=-1
		/// and cosa=0, the point origin+(1,0) maps to origin+(0,1).
		/// </summary>
		static PointF RotatePoint(float x,
								  float y,
								  PointF origin,
								  double sina,
								  double cosa)
		{
			// Translate x and y back to the coordinate system with the center of 
			// rotation as the origin.
			float CRTOTLx;
			float CRTOTLy;            
			CRTOTLx = x-origin.X;
			CRTOTLy = origin.Y-y; // Note the Y axis is reversed.            
            
			return new PointF
				// Rotate and translate back to original coordinate system
				(origin.X + (float)((CRTOTLx * cosa) - (CRTOTLy * sina)),
				origin.Y - (float)((CRTOTLy * cosa) + (CRTOTLx * sina))
				// Note that the Y axis of the translated-rotated point becomes 
				// reversed when translated back to the Windows coordinates.
				);
		}

		protected void AddRotatedRectangle(RectangleF rc,
									   PointF origin,
									   float angleDEGREE)
		{	// calculate once at the beginning, then multiplier...
			// The angle is negated and converted to radians; sine and cosine are computed once for
			// all four corners.
			double angle=-angleDEGREE * (Math.PI) / 180;
			double sina=Math.Sin(angle);
			double cosa=Math.Cos(angle);

			// Corners go in order top-left, top-right, bottom-right, bottom-left, so the outline
			// does not cross itself. The float overload of AddPolygon skips clipping.
			PointF[] pts = new PointF[4]
			{
				RotatePoint(rc.Left, rc.Top, origin, sina, cosa),
				RotatePoint(rc.Right, rc.Top, origin, sina, cosa),
				RotatePoint(rc.Right, rc.Bottom, origin, sina, cosa),
				RotatePoint(rc.Left, rc.Bottom, origin, sina, cosa)
			};   
	  
			this.AddPolygon(pts);
		}

		protected Point GetOffset()
		{
			return offset;
		}

		/// <summary>
		/// Applies only to areas added after this call, since CreateArea copies the offset.
		/// </summary>
		protected void SetOffset(Point value)
		{
			offset = value;
		}

		protected System.Drawing.Rectangle GetClipBounds()
		{
			return clipRectangle;
		}

		/// <summary>
		/// Compared in local coordinates against polygons added from integer points; an empty
		/// rectangle turns clipping off.
		/// </summary>
		protected void SetClipBounds(System.Drawing.Rectangle value)
		{
			clipRectangle = value;
		}

        protected OutputText GetWriter()
        {
            return outw;
        }

        protected string GetMapName()
        {
            return oid;
        }

		protected ImageSettings GetImageSettings()
		{
			return settings;
		}

		/// <summary>
		/// Settings come from the map host when one is set, else defaults, and stay cached until
		/// SetMapHost clears them.
		/// </summary>
		protected virtual void EnsureImageSettings()
		{
			if (settings != null)
				return;

			if (map != null)
				settings = map.ImageSettings;
			else
				settings = new ImageSettings();
		}
		
		public virtual void Initialize()
		{
			EnsureImageSettings();
		}

		// smooth amount
		public float GetFlatness()
		{
			return smooth;
		}

		/// <summary>
		/// Passed as the flatness tolerance when AddPath flattens curves; larger values give fewer
		/// polygon points. BeginMap resets it to 10.
		/// </summary>
		public void SetFlatness(float value)
		{
			smooth = value;
		}

		Point		offset;
		Rectangle	clipRectangle;

		float smooth;

        // output writer
        OutputText outw;

        StringBuilder sb;

        // Areas stack
        Stack			areas;

        // string identifier to use in this generation
        string			oid;

        // currently processed object
        object			currentObject;
		
		// currently processed host
        IPaintDCHost		currentHost;

		// last object and host whose link was evaluated
		object			lastObject;
		IPaintDCHost		lastHost;

        bool			graphicsObjectsSelected;

		IUIObject		currentUIO;
        
		// currently decoded link
		Link			currentLink;
        
		// final url
		string			currentUrl;

		// link target
		string			target;
        
		// tooltips
		string			text;

		/// <summary>
		/// Set by BeginMap from the tooltip style; they wrap the tooltip text in WriteArea.
		/// </summary>
		string			attributeNameOpen, attributeNameClose;

		IMapHost		map;
		
		ImageSettings settings;
	}
}
