// Stand-in for devDept Eyeshot's scene types (a commercial CAD viewer, not served by any registry here): blocks,
// layers, the viewport settings and the entity and block lists of a model. Nothing is drawn.
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public enum actionType
    {
        None,
        SelectByPick,
        SelectByBox,
        Pan,
        Zoom,
    }

    public enum viewType
    {
        Top,
        Bottom,
        Front,
        Back,
        Left,
        Right,
        Isometric,
        Axonometric,
    }

    /// <summary>
    /// An attribute of a block reference (its value text at a height, in a colour).
    /// </summary>
    public class AttributeReference
    {
        public AttributeReference(string value, double height)
        {
            Value = value;
            Height = height;
        }

        public string Value { get; set; }

        public double Height { get; set; }

        public Color Color { get; set; }
    }

    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
            Visible = true;
        }

        public string Name { get; set; }

        public bool Visible { get; set; }

        public Color Color { get; set; }
    }

    public class EntityList : List<Entity>
    {
        /// <summary>
        /// Rebuilds the entities' graphics data; there is none here.
        /// </summary>
        public void Regen()
        {
        }
    }

    public class BlockKeyedCollection : List<Block>
    {
    }

    public class LayerKeyedCollection : List<Layer>
    {
    }

    public class ViewportItem
    {
        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;
    }

    public class ViewportToolBar : ViewportItem
    {
        /// <summary>
        /// Whether the screen point is on the toolbar; no toolbar is drawn here.
        /// </summary>
        public bool Contains(System.Drawing.Point point)
        {
            return false;
        }
    }

    public class Viewport
    {
        public ViewportItem Rotate { get; } = new ViewportItem();

        public ViewportItem Grid { get; } = new ViewportItem();

        public ViewportItem ViewCubeIcon { get; } = new ViewportItem();

        public ViewportItem CoordinateSystemIcon { get; } = new ViewportItem();

        public ViewportToolBar ToolBar { get; } = new ViewportToolBar();
    }

    /// <summary>
    /// Finds the entities that overlap; used here only as a holder.
    /// </summary>
    public class CollisionDetection2D
    {
    }
}
