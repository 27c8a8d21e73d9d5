// Stand-in for devDept Eyeshot's geometry types (devDept.Geometry; a commercial CAD library, not served by any registry
// here): points, vectors and planes of a drawing.
using System;

namespace devDept.Geometry
{
    public class Point3D : ICloneable
    {
        public static readonly Point3D MinValue = new Point3D(double.MinValue, double.MinValue, double.MinValue);
        public static readonly Point3D MaxValue = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);

        public Point3D()
        {
        }

        public Point3D(double x, double y)
            : this(x, y, 0)
        {
        }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public object Clone()
        {
            return new Point3D(X, Y, Z);
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public static Point3D operator -(Point3D a, Point3D b)
        {
            return new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3D operator +(Point3D p, Vector3D v)
        {
            return new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public override bool Equals(object obj)
        {
            return this == obj as Point3D;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 17);
        }
    }

    /// <summary>
    /// A displacement; a point with the meaning of a direction and length.
    /// </summary>
    public class Vector3D : Point3D
    {
        public Vector3D(double x, double y, double z)
            : base(x, y, z)
        {
        }

        public bool IsZero => X == 0 && Y == 0 && Z == 0;

        /// <summary>
        /// The vector from b to a.
        /// </summary>
        public static Vector3D Subtract(Point3D a, Point3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
    }

    /// <summary>
    /// A plane through an origin with a normal; the default one is the XY plane (Z = 0).
    /// </summary>
    public class Plane
    {
        public Plane()
        {
            Origin = new Point3D(0, 0, 0);
            Normal = new Vector3D(0, 0, 1);
        }

        public Point3D Origin { get; set; }

        public Vector3D Normal { get; set; }
    }
}
