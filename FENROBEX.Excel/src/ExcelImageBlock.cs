/*
 * Wraps an image provider and an optional index so that the block can write its image into a
 * stream the caller supplies.
 */
using FENROBEX.Data;
using System.IO;

namespace FENROBEX.Excel
{
    public class ExcelImageBlock : IExcelDataBlock
    {
        private IImageProvider _imageProvider;
        /// <summary>
        /// Stays null when the constructor gets no index, and is passed on unchanged.
        /// </summary>
        private int? _imageIndex;

        public ExcelImageBlock(IImageProvider imageProvider, int? imageIndex = null)
        {
            _imageProvider = imageProvider;
            _imageIndex = imageIndex;
        }

        public void GetImage(Stream stream, int? imageIndex = null)
        {
            _imageProvider.GetImage(stream, null, null, _imageIndex);
        }
    }
}
