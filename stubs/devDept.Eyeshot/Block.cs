// Stand-in for devDept Eyeshot's Block (a commercial CAD library, not served by any registry here): a named group
// of entities in a drawing.
namespace devDept.Eyeshot
{
    public class Block
    {
        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
