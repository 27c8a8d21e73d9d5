using System.Diagnostics;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// A helper class to profile paint counters.
  /// </summary>
  public sealed class PaintProfiler {
    /// <summary>
    /// Static counters shared by every paint, so simultaneous paints on different threads mix their
    /// counts.
    /// </summary>
    static int nFillRectangles, nDrawRectangles, nFillPolygons, nDrawPolygons;
    static int nBrushes, nPens;
    static System.DateTime ft;

    /// <summary>
    /// Conditionally starts profiling paint counters.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void Start() {
      // Calls to Conditional methods are dropped at compile time unless the calling code defines
      // DEBUGPAINT, and then the counters stay zero.
      nFillRectangles = 0;
      nDrawRectangles = 0;
      nFillPolygons = 0;
      nDrawPolygons = 0;
      nBrushes = 0;
      nPens = 0;
      ft = System.DateTime.Now;
    }

    /// <summary>
    /// Conditionally stops profiling paint counters.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void End() {
      // Measures time since Start; Start must run first or ft holds its default value.
      System.TimeSpan ts = System.DateTime.Now.Subtract(ft);
    }

    /// <summary>
    /// Increments the number of brushes.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewBrush() {
      nBrushes++;
    }

    /// <summary>
    /// Increments the number of pens.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewPen() {
      nPens++;
    }

    /// <summary>
    /// Increments the number of rectangles filled.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewRectangleFill() {
      nFillRectangles++;
    }

    /// <summary>
    /// Increments the number of rectangles drawn.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewRectangleDraw() {
      nDrawRectangles++;
    }

    /// <summary>
    /// Increments the number of polygons filled.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewPolygonFill() {
      nFillPolygons++;
    }

    /// <summary>
    /// Increments the number of polygons drawn.
    /// </summary>
    /// <remarks>
    /// Must have the conditional "DEBUGPAINT" defined.
    /// </remarks>
    [Conditional("DEBUGPAINT")]
    public static void NewPolygonDraw() {
      nDrawPolygons++;
    }
  }
}
