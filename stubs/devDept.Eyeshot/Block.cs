// Stand-in for devDept Eyeshot's Block (a commercial CAD library, not served by any registry here): a named group
// of entities in a drawing.
namespace devDept.Eyeshot
{
    public class Block : System.IDisposable
    {
        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public EntityList Entities { get; } = new EntityList();

        /// <summary>
        /// The point the block's entities are placed relative to.
        /// </summary>
        public devDept.Geometry.Point3D BasePoint { get; set; } = new devDept.Geometry.Point3D();

        public void Dispose()
        {
            Entities.Clear();
        }
    }
}
