// Stand-in for devDept Eyeshot's drawing entities (devDept.Eyeshot.Entities; a commercial CAD library, not served by
// any registry here): the lines, texts, attributes, block references and tables a drawing is made of, as plain data.
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType
    {
        byLayer,
        byEntity,
        byParent,
    }

    public abstract class Entity : System.IDisposable
    {
        protected Entity()
        {
            Visible = true;
        }

        public Color Color { get; set; }

        public colorMethodType ColorMethod { get; set; }

        public colorMethodType LineWeightMethod { get; set; }

        public float LineWeight { get; set; }

        public bool Visible { get; set; }

        public string LayerName { get; set; }

        public Point3D[] Vertices { get; protected set; } = new Point3D[0];

        /// <summary>
        /// Moves the entity by the vector.
        /// </summary>
        public void Translate(Vector3D delta)
        {
            for (int i = 0; i < Vertices.Length; i++)
                Vertices[i] = Vertices[i] + delta;
        }

        /// <summary>
        /// Releases the entity's graphics data; there is none here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Line : Entity
    {
        public Line(Point3D start, Point3D end)
        {
            StartPoint = start;
            EndPoint = end;
            Vertices = new[] { start, end };
        }

        public Point3D StartPoint
        {
            get { return Vertices[0]; }
            set { Vertices[0] = value; }
        }

        public Point3D EndPoint
        {
            get { return Vertices[1]; }
            set { Vertices[1] = value; }
        }
    }

    public class LinearPath : Entity
    {
        /// <summary>
        /// The closed rectangle with the given bottom-left corner and size.
        /// </summary>
        public LinearPath(double x, double y, double width, double height)
        {
            Vertices = new[]
            {
                new Point3D(x, y), new Point3D(x + width, y), new Point3D(x + width, y + height), new Point3D(x, y + height), new Point3D(x, y),
            };
        }

        public LinearPath(params Point3D[] vertices)
        {
            Vertices = vertices;
        }

        public Point3D StartPoint => Vertices[0];

        public Point3D EndPoint => Vertices[Vertices.Length - 1];
    }

    public class Text : Entity
    {
        public Text(Point3D insertionPoint, string textString, double height)
        {
            InsertionPoint = insertionPoint;
            TextString = textString;
            Height = height;
        }

        public Point3D InsertionPoint
        {
            get { return Vertices.Length > 0 ? Vertices[0] : null; }
            set { Vertices = new[] { value }; }
        }

        public string TextString { get; set; }

        public double Height { get; set; }
    }

    public class Attribute : Text
    {
        public Attribute(Point3D insertionPoint, string tag, string value, double height)
            : base(insertionPoint, value, height)
        {
            Tag = tag;
        }

        public string Tag { get; set; }

        public string Prompt { get; set; }

        /// <summary>
        /// The attribute's own "invisible" flag of the drawing (apart from Visible).
        /// </summary>
        public bool Invisible { get; set; }

        public string Value
        {
            get { return TextString; }
            set { TextString = value; }
        }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3D insertionPoint, string blockName)
        {
            InsertionPoint = insertionPoint;
            BlockName = blockName;
            Attributes = new Dictionary<string, AttributeReference>();
        }

        public Point3D InsertionPoint
        {
            get { return Vertices.Length > 0 ? Vertices[0] : null; }
            set { Vertices = new[] { value }; }
        }

        public string BlockName { get; set; }

        public Dictionary<string, AttributeReference> Attributes { get; private set; }
    }

    /// <summary>
    /// A table of rows and columns placed with its top-left corner at InsertionPoint.
    /// </summary>
    public class Table : Entity
    {
        public Table(Point3D insertionPoint, int rows, int columns, double rowHeight, double columnWidth)
        {
            InsertionPoint = insertionPoint;
            RowsHeights = new double[rows];
            ColumnsWidths = new double[columns];
            for (int i = 0; i < rows; i++)
                RowsHeights[i] = rowHeight;
            for (int i = 0; i < columns; i++)
                ColumnsWidths[i] = columnWidth;
        }

        public Point3D InsertionPoint
        {
            get { return Vertices.Length > 0 ? Vertices[0] : null; }
            set { Vertices = new[] { value }; }
        }

        public double[] RowsHeights { get; set; }

        public double[] ColumnsWidths { get; set; }

        /// <summary>
        /// Bottom-left corner of a cell; rows go down and columns right from the top-left InsertionPoint.
        /// </summary>
        public Point3D GetBottomLeftCorner(int row, int column)
        {
            double left = InsertionPoint.X, top = InsertionPoint.Y;
            for (int i = 0; i < column; i++)
                left += ColumnsWidths[i];
            for (int i = 0; i < row; i++)
                top -= RowsHeights[i];
            return new Point3D(left, top - RowsHeights[row], InsertionPoint.Z);
        }

        public Point3D GetCenter(int row, int column)
        {
            Point3D corner = GetBottomLeftCorner(row, column);
            return new Point3D(corner.X + ColumnsWidths[column] / 2, corner.Y + RowsHeights[row] / 2, corner.Z);
        }

        public double GetRectWidth(int row, int column)
        {
            return ColumnsWidths[column];
        }

        public double GetRectHeight(int row, int column)
        {
            return RowsHeights[row];
        }
    }
}
