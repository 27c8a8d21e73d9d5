/*
 * Describes one cell of an Eyeshot Table: its row and column, its bottom-left corner and center
 * points, and its width and height. All of these are get-only and set in the constructor. Only
 * Block is settable, so a block can be attached to the cell after it is created.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace FENROBEX.Client.OverviewModule.Data
{
    public class TableCellData
    {
        public Table Table { get; }
        public int Row { get; }
        public int Column { get; }
        public Point3D BottomLeftCornerPoint { get; }
        public Point3D CenterPoint { get; }
        public double Width { get; }
        public double Height { get; }
        public devDept.Eyeshot.Block Block { get; set; }

        public TableCellData(Table table, int row, int column, Point3D bottomLeftPoint, Point3D centerPoint, double width, double height)
        {
            Table = table;
            Row = row;
            Column = column;
            BottomLeftCornerPoint = bottomLeftPoint;
            CenterPoint = centerPoint;
            Width = width;
            Height = height;
        }
    }
}
