// Stand-in for devDept Eyeshot's graphics helpers (devDept.Graphics; a commercial CAD library, not served by any
// registry here).
namespace devDept.Graphics
{
    public static class RenderContextUtility
    {
        public static System.Drawing.Point ConvertPoint(System.Windows.Point point)
        {
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }
    }
}
