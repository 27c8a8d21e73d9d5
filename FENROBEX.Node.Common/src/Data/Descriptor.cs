/*
 * Base descriptor that carries only the binary parameter, as a public field.
 */
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data
{
    public class Descriptor
    {
        public BinaryParameter Paramater;
        public Descriptor()
        {
        }
    }
}
