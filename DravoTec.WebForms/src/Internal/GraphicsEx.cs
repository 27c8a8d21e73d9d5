namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// Provides a helper graphics class that encapsulates GDI+ methods and quirks.
  /// </summary>
  public sealed class GraphicsEx : IGraphicsEx {
    /// <summary>
    /// Underlying GDI+ surface; every drawing call forwards to it, so it must be set before any
    /// method other than the constructors runs.
    /// </summary>
    System.Drawing.Graphics gfx;
    /// <summary>
    /// Last value given to Smooth; the getter returns this, not the live state of gfx.
    /// </summary>
    SmoothFlags smooth;
    /// <summary>
    /// True only when borders are smoothed but fills are not; fill methods then turn antialiasing
    /// off around the fill and back on after it.
    /// </summary>
    bool noFillSmooth;
    /// <summary>
    /// Region last given to Clip, kept so the getter returns the same object that was set rather
    /// than a copy from gfx.
    /// </summary>
    System.Drawing.Region clip;
    /// <summary>
    /// Image handed over by FromImage; Dispose releases it along with the graphics.
    /// </summary>
    System.Drawing.Image ownedImage;
    /// <summary>
    /// When false, Dispose leaves gfx open for the caller to release.
    /// </summary>
    bool ownsGraphics;

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphicsEx"/> class with the specified <see cref="System.Drawing.Graphics"/>.
    /// </summary>
    /// <param name="graphics">The graphics.</param>
    public GraphicsEx(System.Drawing.Graphics graphics) {
      gfx = graphics;
      noFillSmooth = false;
      // The one-argument constructor takes ownership, so Dispose will release the passed graphics.
      ownsGraphics = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphicsEx"/> class with the specified <see cref="System.Drawing.Graphics"/>.
    /// </summary>
    /// <param name="graphics">The graphics.</param>
    /// <param name="owner">The owner.</param>
    public GraphicsEx(System.Drawing.Graphics graphics, bool owner)
      : this(graphics) {
      // Runs after the chained constructor, overriding its default of owning the graphics.
      ownsGraphics = owner;
    }

    /// <summary>
    /// Returns a <see cref="GraphicsEx"/> object from the given image. We take the owner ship of the image.
    /// </summary>
    /// <param name="img">The IMG.</param>
    /// <returns></returns>
    public static GraphicsEx FromImage(System.Drawing.Image img) {
      // The graphics draws onto img, so img must outlive it; both are released together in
      // Dispose.
      System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
      GraphicsEx ret = new GraphicsEx(g);
      // From here on this wrapper owns the image, and callers must not dispose it themselves.
      ret.ownedImage = img;
      return ret;
    }

    /// <summary>
    /// Gets the <see cref="Internal.GraphicsExCaps"/>.
    /// </summary>
    public GraphicsExCaps Caps {
      // Always reports curve support, so callers may rely on rotated text and curve tension here.
      get { return GraphicsExCaps.Curve; }
    }

    /// <summary>
    /// Gets or sets the <see cref="System.Drawing.Graphics"/> graphic object used.
    /// </summary>
    public System.Drawing.Graphics Graphics {
      get { return gfx; }
      set { gfx = value; }
    }

    /// <summary>
    /// Releases unmanaged resources and performs other cleanup operations before the
    /// <see cref="GraphicsEx"/> is reclaimed by garbage collection.
    /// </summary>
    public void Dispose() {
      // When the graphics is not owned, gfx stays set after Dispose and the caller remains
      // responsible for it.
      if (gfx != null) {
        if (ownsGraphics) {
          gfx.Dispose();
          gfx = null;
        }
      }
      // The image is released after its graphics, and the field is not cleared, so Dispose should
      // run only once.
      if (ownedImage != null) {
        ownedImage.Dispose();
      }
    }

    /// <summary>
    /// Fills a rectangle.
    /// </summary>
    /// <param name="brush">The brush to use.</param>
    /// <param name="r">The rectangle.</param>
    public void FillRectangle(System.Drawing.Brush brush, System.Drawing.Rectangle r) {
      FillRectangle(brush, r.X, r.Y, r.Width, r.Height);
    }
    /// <summary>
    /// Fills a rectangle.
    /// </summary>
    /// <param name="brush">The brush to use.</param>
    /// <param name="r">The rectangle.</param>
    public void FillRectangle(System.Drawing.Brush brush, System.Drawing.RectangleF r) {
      FillRectangle(brush, r.X, r.Y, r.Width, r.Height);
    }

    /// <summary>
    /// Measure the size of the string for the given font and returns its size.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <returns></returns>
    public System.Drawing.SizeF MeasureString(string s, System.Drawing.Font font) {
      return gfx.MeasureString(s, font);
    }

    /// <summary>
    /// Draws a line.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="x2">The x2.</param>
    /// <param name="y2">The y2.</param>
    public void DrawLine(System.Drawing.Pen pen, int x, int y, int x2, int y2) {
      gfx.DrawLine(pen, x, y, x2, y2);
    }

    /// <summary>
    /// Draws a line.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="x2">The x2.</param>
    /// <param name="y2">The y2.</param>
    public void DrawLine(System.Drawing.Pen pen, float x, float y, float x2, float y2) {
      gfx.DrawLine(pen, x, y, x2, y2);
    }

    /// <summary>
    /// Draws the rectangle outline.
    /// </summary>
    /// <param name="pen">The pen to use.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void DrawRectangle(System.Drawing.Pen pen, int x, int y, int w, int h) {
      gfx.DrawRectangle(pen, x, y, w, h);
    }
    /// <summary>
    /// Draws the rectangle outline.
    /// </summary>
    /// <param name="pen">The pen to use.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void DrawRectangle(System.Drawing.Pen pen, float x, float y, float w, float h) {
      gfx.DrawRectangle(pen, x, y, w, h);
    }
    /// <summary>
    /// Draws the rectangle outline.
    /// </summary>
    /// <param name="pen">The pen to use.</param>
    /// <param name="r">The rectangle to draw.</param>
    public void DrawRectangle(System.Drawing.Pen pen, System.Drawing.Rectangle r) {
      gfx.DrawRectangle(pen, r);
    }
    /// <summary>
    /// Draws the rectangle outline.
    /// </summary>
    /// <param name="pen">The pen to use.</param>
    /// <param name="r">The rectangle to draw.</param>
    public void DrawRectangle(System.Drawing.Pen pen, System.Drawing.RectangleF r) {
      // Truncates to whole pixels before drawing, e.g. X 10.7 and Width 5.9 become 10 and 5.
      DrawRectangle(pen, (int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
    }
    /// <summary>
    /// Fills a rectangle.
    /// </summary>
    /// <param name="brush">The brush to use.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void FillRectangle(System.Drawing.Brush brush, int x, int y, int w, int h) {
      // With border-only smoothing, fills are drawn unsmoothed so adjacent shapes meet without
      // blended seams, and AntiAlias is put back afterwards because Smooth set it for borders.
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillRectangle(brush, x, y, w, h);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }

    /// <summary>
    /// Fills a rectangle.
    /// </summary>
    /// <param name="brush">The brush to use.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void FillRectangle(System.Drawing.Brush brush, float x, float y, float w, float h) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillRectangle(brush, x, y, w, h);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }
    /// <summary>
    /// Fills a rectangle.
    /// </summary>
    /// <param name="brush">The brush to use.</param>
    /// <param name="rects">An array of rectangles.</param>
    public void FillRectangles(System.Drawing.Brush brush, System.Drawing.Rectangle[] rects) {
      gfx.FillRectangles(brush, rects);
    }

    /// <summary>
    /// Draws the ellipse.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void DrawEllipse(System.Drawing.Pen pen, int x, int y, int w, int h) {
      gfx.DrawEllipse(pen, x, y, w, h);
    }
    /// <summary>
    /// Draws the ellipse.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void DrawEllipse(System.Drawing.Pen pen, float x, float y, float w, float h) {
      gfx.DrawEllipse(pen, x, y, w, h);
    }

    /// <summary>
    /// Returns the height for the specified font.
    /// </summary>
    /// <param name="font">The font.</param>
    /// <returns></returns>
    public float GetFontHeight(System.Drawing.Font font) {
      return font.GetHeight(gfx);
    }

    /// <summary>
    /// Draws the string.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush to use.</param>
    /// <param name="r">The bounding rectangle.</param>
    /// <param name="format">The string format.</param>
    public void DrawString(string s, System.Drawing.Font font, System.Drawing.Brush brush, System.Drawing.RectangleF r, System.Drawing.StringFormat format) {
      gfx.DrawString(s, font, brush, r, format);
    }

    /// <summary>
    /// Draws the string.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="format">The format.</param>
    public void DrawString(string s, System.Drawing.Font font, System.Drawing.Brush brush, float x, float y, System.Drawing.StringFormat format) {
      gfx.DrawString(s, font, brush, x, y, format);
    }

    /// <summary>
    /// Draws the string.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="format">The format.</param>
    public void DrawString(string s, System.Drawing.Font font, System.Drawing.Brush brush, int x, int y, System.Drawing.StringFormat format) {
      gfx.DrawString(s, font, brush, x, y, format);
    }

    /// <summary>
    /// Draws the string angle.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush.</param>
    /// <param name="rect">The rectangle.</param>
    /// <param name="format">The format.</param>
    /// <param name="angle">The angle.</param>
    /// <param name="ptCenter">The center point.</param>
    public void DrawStringAngle(string s, System.Drawing.Font font, System.Drawing.Brush brush, System.Drawing.RectangleF rect, System.Drawing.StringFormat format, float angle, System.Drawing.PointF ptCenter) {
      // Gfx.Transform returns a copy, so saving it here lets the rotation below be undone exactly.
      System.Drawing.Drawing2D.Matrix transform = gfx.Transform;
      gfx.TranslateTransform(ptCenter.X, ptCenter.Y);
      gfx.RotateTransform(angle);
      // After translating to ptCenter, the rectangle is moved by the opposite amount so it keeps
      // its place on the page while rotating about ptCenter.
      rect.Offset(-ptCenter.X, -ptCenter.Y);
      gfx.DrawString(s, font, brush, rect, format);
      gfx.Transform = transform;
    }

    /// <summary>
    /// Draws the string angle.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush.</param>
    /// <param name="p">The p.</param>
    /// <param name="format">The format.</param>
    /// <param name="angle">The angle.</param>
    public void DrawStringAngle(string s, System.Drawing.Font font, System.Drawing.Brush brush, System.Drawing.PointF p, System.Drawing.StringFormat format, float angle) {
      // The text is drawn at the new origin, which the translation has placed at p.
      System.Drawing.Point pt = new System.Drawing.Point(0, 0);
      System.Drawing.Drawing2D.Matrix transform = gfx.Transform;
      gfx.TranslateTransform(p.X, p.Y);
      gfx.RotateTransform(angle);
      gfx.DrawString(s, font, brush, pt, format);
      gfx.Transform = transform;
    }

    /// <summary>
    /// Fills the polygon.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="p">The p.</param>
    public void FillPolygon(System.Drawing.Brush brush, System.Drawing.Point[] p) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillPolygon(brush, p);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }

    /// <summary>
    /// Fills the polygon.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="p">The p.</param>
    public void FillPolygon(System.Drawing.Brush brush, System.Drawing.PointF[] p) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillPolygon(brush, p);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }

    /// <summary>
    /// Fills the ellipse.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void FillEllipse(System.Drawing.Brush brush, int x, int y, int w, int h) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillEllipse(brush, x, y, w, h);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }
    /// <summary>
    /// Fills the ellipse.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    public void FillEllipse(System.Drawing.Brush brush, float x, float y, float w, float h) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillEllipse(brush, x, y, w, h);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }
    /// <summary>
    /// Draws the arc.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    /// <param name="dStartAngle">Start angle.</param>
    /// <param name="dSweepAngle">Sweep angle.</param>
    public void DrawArc(System.Drawing.Pen pen, int x, int y, int w, int h, double dStartAngle, double dSweepAngle) {
      gfx.DrawArc(pen, x, y, w, h, (float)dStartAngle, (float)dSweepAngle);
    }
    /// <summary>
    /// Draws the arc.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    /// <param name="dStartAngle">Start angle.</param>
    /// <param name="dSweepAngle">Sweep angle.</param>
    public void DrawArc(System.Drawing.Pen pen, float x, float y, float w, float h, double dStartAngle, double dSweepAngle) {
      gfx.DrawArc(pen, x, y, w, h, (float)dStartAngle, (float)dSweepAngle);
    }

    /// <summary>
    /// Draws the pie.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="r">The rectangle to draw.</param>
    /// <param name="dStartAngle">Start angle.</param>
    /// <param name="dSweepAngle">Sweep angle.</param>
    public void DrawPie(System.Drawing.Pen pen, System.Drawing.Rectangle r, double dStartAngle, double dSweepAngle) {
      gfx.DrawPie(pen, r, (float)dStartAngle, (float)dSweepAngle);
    }

    /// <summary>
    /// Fills the pie.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="r">The rectangle to draw.</param>
    /// <param name="dStartAngle">Start angle.</param>
    /// <param name="dSweepAngle">Sweep angle.</param>
    public void FillPie(System.Drawing.Brush brush, System.Drawing.Rectangle r, double dStartAngle, double dSweepAngle) {
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
      gfx.FillPie(brush, r, (float)dStartAngle, (float)dSweepAngle);
      if (noFillSmooth)
        gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    }

    /// <summary>
    /// Fills the path.
    /// </summary>
    /// <param name="brush">The brush.</param>
    /// <param name="path">The path.</param>
    public void FillPath(System.Drawing.Brush brush, System.Drawing.Drawing2D.GraphicsPath path) {
      gfx.FillPath(brush, path);
    }

    /// <summary>
    /// Draws the path.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="path">The path.</param>
    public void DrawPath(System.Drawing.Pen pen, System.Drawing.Drawing2D.GraphicsPath path) {
      gfx.DrawPath(pen, path);
    }

    /// <summary>
    /// Draws a cardinal spline through a specified array of <see cref="System.Drawing.Point"/> structures.
    /// </summary>
    /// <param name="pen"></param>
    /// <param name="pt"></param>
    /// <param name="nStart"></param>
    /// <param name="nCount"></param>
    /// <param name="fTension"></param>
    public void DrawCurve(System.Drawing.Pen pen, System.Drawing.Point[] pt, int nStart, int nCount, float fTension) {
      gfx.DrawCurve(pen, pt, nStart, nCount, fTension);
    }

    /// <summary>
    /// Sets the origin.
    /// </summary>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    public void SetOrigin(int x, int y) {
      gfx.TranslateTransform(x, y);
    }

    /// <summary>
    /// Draws a series of line segments that connect an array of <see cref="System.Drawing.PointF"/> structures.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="p">The <see cref="System.Drawing.PointF"/> array.</param>
    public void DrawPolygon(System.Drawing.Pen pen, System.Drawing.PointF[] p) {
      gfx.DrawPolygon(pen, p);
    }

    /// <summary>
    /// Draws an image at the specified coordinates.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    public void DrawImage(System.Drawing.Image image, float x, float y) {
      gfx.DrawImage(image, x, y);
    }

    /// <summary>
    /// Draws image to the given rectangle.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="r">The rectangle.</param>
    public void DrawImage(System.Drawing.Image image, System.Drawing.RectangleF r) {
      gfx.DrawImage(image, r, new System.Drawing.RectangleF(0, 0, image.Width, image.Height), System.Drawing.GraphicsUnit.Pixel);
    }

    /// <summary>
    /// Draws a portion of an image using a rectangle outline.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="src">The rectangle.</param>
    public void DrawImage(System.Drawing.Image image, float x, float y, System.Drawing.RectangleF src) {
      gfx.DrawImage(image, x, y, src, System.Drawing.GraphicsUnit.Pixel);
    }
    /// <summary>
    /// Draws an image.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="rTarget">The target rectangle.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    /// <param name="graphicsUnit">The <see cref="System.Drawing.GraphicsUnit"/>.</param>
    /// <param name="imgAttr">The <see cref="System.Drawing.Imaging.ImageAttributes"/>.</param>
    public void DrawImage(System.Drawing.Image image, System.Drawing.RectangleF rTarget, float x, float y, float w, float h, System.Drawing.GraphicsUnit graphicsUnit, System.Drawing.Imaging.ImageAttributes imgAttr) {
      // The target rectangle is truncated to whole pixels, e.g. 3.6 becomes 3.
      gfx.DrawImage(image, new System.Drawing.Rectangle((int)rTarget.X, (int)rTarget.Y, (int)rTarget.Width, (int)rTarget.Height), x, y, w, h, graphicsUnit, imgAttr);
    }
    /// <summary>
    /// Draws the string angle.
    /// </summary>
    /// <param name="s">The string.</param>
    /// <param name="font">The font.</param>
    /// <param name="brush">The brush.</param>
    /// <param name="rect">The rectangle.</param>
    /// <param name="format">The format.</param>
    /// <param name="angle">The angle.</param>
    public void DrawStringAngle(string s, System.Drawing.Font font, System.Drawing.Brush brush, System.Drawing.RectangleF rect, System.Drawing.StringFormat format, float angle) {
      // Chooses the rotation centre from the alignment, so rotated text pivots about the point it
      // is anchored to.
      float nx, ny;
      System.Drawing.StringAlignment ah = format.Alignment;
      System.Drawing.StringAlignment av = format.LineAlignment;
      if (ah == System.Drawing.StringAlignment.Center) {
        // Middle of the rectangle rounded up by half a pixel, e.g. X 10 and Width 20 give 20.5.
        nx = rect.X + (rect.Width + 1) / 2;
      }
      else {
        // Far alignment, or Near alignment with right-to-left text, anchors at the right edge.
        if (ah != System.Drawing.StringAlignment.Near || (format.FormatFlags & System.Drawing.StringFormatFlags.DirectionRightToLeft) != 0) {
          nx = rect.Right;
        }
        else {
          nx = rect.X;
        }
      }
      if (av == System.Drawing.StringAlignment.Center) {
        ny = rect.Y + (rect.Height + 1) / 2;
      }
      else {
        // Any value other than Near or Center anchors at the bottom edge.
        if (av != System.Drawing.StringAlignment.Near) {
          ny = rect.Bottom;
        }
        else {
          ny = rect.Y;
        }
      }
      DrawStringAngle(s, font, brush, rect, format, angle, new System.Drawing.PointF(nx, ny));
    }
    /// <summary>
    /// Draws a series of line segments that connect an array of points.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="p">An <see cref="System.Drawing.Point"/> array.</param>
    public void DrawPolygon(System.Drawing.Pen pen, System.Drawing.Point[] p) {
      gfx.DrawPolygon(pen, p);
    }

    /// <summary>
    /// Draws the polygon border.
    /// </summary>
    /// <param name="pen">The pen.</param>
    /// <param name="p">The p.</param>
    public void DrawPolygonBorder(System.Drawing.Pen pen, System.Drawing.Point[] p) {
      // Needs at least one point; an empty array makes the closing line below read outside the
      // array.
      int c = p.Length;
      for (int i = 1; i < c; i++)
        gfx.DrawLine(pen, p[i - 1].X, p[i - 1].Y, p[i].X, p[i].Y);
      // Closes the outline back to the first point; a single point draws a line of zero length.
      gfx.DrawLine(pen, p[c - 1].X, p[c - 1].Y, p[0].X, p[0].Y);
    }

    /// <summary>
    /// Draws an image at the specified coordinates.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    public void DrawImage(System.Drawing.Image image, int x, int y) {
      gfx.DrawImage(image, x, y);
    }

    /// <summary>
    /// Draws a portion of an image using a rectangle outline.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="src">The rectangle.</param>
    public void DrawImage(System.Drawing.Image image, int x, int y, System.Drawing.Rectangle src) {
      gfx.DrawImage(image, x, y, src, System.Drawing.GraphicsUnit.Pixel);
    }

    /// <summary>
    /// Draws an image.
    /// </summary>
    /// <param name="image">The image to display.</param>
    /// <param name="rTarget">The target rectangle.</param>
    /// <param name="x">The x value.</param>
    /// <param name="y">The y value.</param>
    /// <param name="w">The width value.</param>
    /// <param name="h">The height value.</param>
    /// <param name="graphicsUnit">The <see cref="System.Drawing.GraphicsUnit"/>.</param>
    /// <param name="imgAttr">The <see cref="System.Drawing.Imaging.ImageAttributes"/>.</param>
    public void DrawImage(System.Drawing.Image image, System.Drawing.Rectangle rTarget, int x, int y, int w, int h, System.Drawing.GraphicsUnit graphicsUnit, System.Drawing.Imaging.ImageAttributes imgAttr) {
      gfx.DrawImage(image, rTarget, x, y, w, h, graphicsUnit, imgAttr);
    }

    /// <summary>
    /// Draws a toolbar command.
    /// </summary>
    /// <param name="commandId">The identifier of the command to draw.</param>
    /// <param name="uiObject">The associated <see cref="IUIObject"/>.</param>
    /// <param name="bounds">The bounds of the element to draw.</param>
    public void RenderToolBarCommand(int commandId, IUIObject uiObject, System.Drawing.Rectangle bounds) {
    }
    /// <summary>
    /// Returns or sets the smooth flags
    /// </summary>
    /// <value>The smooth.</value>
    public SmoothFlags Smooth {
      get { return smooth; }
      set {
        smooth = value;
        // With neither Fill nor Border set, all shape smoothing is off.
        if ((smooth & (SmoothFlags.Fill | SmoothFlags.Border)) == 0) {
          gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
          noFillSmooth = false;
        }
        else {
          gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
          noFillSmooth = (smooth & SmoothFlags.Fill) == 0;
        }
        // Text smoothing uses ClearType when either Text or TextSystem is set, and one-bit
        // grid-fitted text otherwise.
        if ((smooth & SmoothFlags.Text) == 0) {
          if ((smooth & SmoothFlags.TextSystem) == 0)
            gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
          else
            gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        }
        else
          gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      }
    }

    /// <summary>
    /// Returns the current object.
    /// </summary>
    public object CurrentObject {
      get { return null; }
      set { }
    }
    /// <summary>
    /// Gets or sets the <see cref="IPaintDCHost"/> used.
    /// </summary>
    public IPaintDCHost CurrentHost {
      get { return null; }
      set { }
    }

    /// <summary>
    /// Returns or sets the clipping use by this graphic object
    /// </summary>
    /// <value>The clip.</value>
    public System.Drawing.Region Clip {
      get { return clip; }
      set {
        // A null value clears clipping rather than setting an empty region.
        if (value != null)
          gfx.Clip = value;
        else
          gfx.ResetClip();
        clip = value;
      }
    }
    /// <summary>
    /// Multiplies the transformation matrix of this <see cref="IGraphicsEx"/> by the specified matrix, in the specified order.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <param name="matrixOrder">A System.Drawing.Drawing2D.MatrixOrder that specifies whether to append or prepend the matrix.</param>
    public void MultiplyTransform(System.Drawing.Drawing2D.Matrix matrix, System.Drawing.Drawing2D.MatrixOrder matrixOrder) {
      gfx.MultiplyTransform(matrix, matrixOrder);
    }
    /// <summary>
    /// Updates this <see cref="IGraphicsEx"/> by prepending or appending a rotation to the transformation matrix,
    /// using the order specified.
    /// </summary>
    /// <param name="angle">The angle of rotation, in degrees.</param>
    /// <param name="matrixOrder">A System.Drawing.Drawing2D.MatrixOrder that specifies whether to append or prepend the rotation matrix.</param>
    public void RotateTransform(float angle, System.Drawing.Drawing2D.MatrixOrder matrixOrder) {
      gfx.RotateTransform(angle, matrixOrder);
    }
    /// <summary>
    /// Updates this <see cref="IGraphicsEx"/> by prepending or appending a scaling operation to the transformation matrix
    /// using the order specified.
    /// </summary>
    /// <param name="sx">The amount to scale in the x direction.</param>
    /// <param name="sy">The amount to scale in the y direction.</param>
    /// <param name="matrixOrder">The order (prepend or append) in which to apply the scale.</param>
    public void ScaleTransform(float sx, float sy, System.Drawing.Drawing2D.MatrixOrder matrixOrder) {
      gfx.ScaleTransform(sx, sy, matrixOrder);
    }
    /// <summary>
    /// Updates this <see cref="IGraphicsEx"/> by prepending or appending a translation to the transformation matrix,
    /// using the order specified.
    /// </summary>
    /// <param name="dx">The x value of the translation.</param>
    /// <param name="dy">The y value of the translation.</param>
    /// <param name="matrixOrder">A System.Drawing.Drawing2D.MatrixOrder that specifies whether to append or prepend the translation matrix.</param>
    public void TranslateTransform(float dx, float dy, System.Drawing.Drawing2D.MatrixOrder matrixOrder) {
      gfx.TranslateTransform(dx, dy, matrixOrder);
    }
    /// <summary>
    /// Gets or sets the transformation matrix of this <see cref="IGraphicsEx"/>.
    /// </summary>
    public System.Drawing.Drawing2D.Matrix Transform {
      get { return gfx.Transform; }
      set { gfx.Transform = value; }
    }

    /// <summary>
    /// Saves the state of the graphics object.
    /// </summary>
    public System.Drawing.Drawing2D.GraphicsState Save() {
      return gfx.Save();
    }
    /// <summary>
    /// Restores the state of the graphics object.
    /// </summary>
    /// <param name="state">The state.</param>
    public void Restore(System.Drawing.Drawing2D.GraphicsState state) {
      gfx.Restore(state);
    }
  }
}
