/*
 * Holds an image used as a diagram component: its identifier, name, image type text and raw image
 * bytes.
 */
using FENROBEX.Data.Diagram;
using System;

namespace FENROBEX.Data.ImageMap
{
    public class ImageMap : IDiagramComponent
    {
        /// <summary>
        /// Only ID is set; Name, ImageType and ImageSource stay null until assigned.
        /// </summary>
        public ImageMap(Guid id)
        {
            this.ID = id;
        }

        /// <summary>
        /// The byte array is stored by reference, not copied, so later changes to it by the caller
        /// show through ImageSource.
        /// </summary>
        public ImageMap(Guid id, string name, string imageType, byte[] imgSource)
        {
            this.ID = id;
            this.Name = name;
            this.ImageType = imageType;
            this.ImageSource = imgSource;
        }

        public Guid ID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string ImageType
        {
            get;
            set;
        }

        public byte[] ImageSource
        {
            get;
            set;
        }
    }
}
