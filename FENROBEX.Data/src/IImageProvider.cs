/*
 * Image source reached through a caller-supplied stream, with optional width, height and image
 * number.
 */
using System.IO;

namespace FENROBEX.Data
{
    public interface IImageProvider
    {
        void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null);
    }
}
