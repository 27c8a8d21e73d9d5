// Stand-in for GMap.NET.Core's GPoint (GMap.NET, not served by any registry here): a point in map pixels.
namespace GMap.NET
{
    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }

        public long Y { get; set; }

        public void Offset(long dx, long dy)
        {
            X += dx;
            Y += dy;
        }
    }
}
