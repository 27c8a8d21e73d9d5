/*
 * Pairs a device serial string with a byte array code.
 */
namespace FENROBEX.Telbetec.Gateway.Models
{
    public class TelbetecBox
    {
        public byte[] Code { get; set; }
        public string Serial { get; set; }
    }
}
