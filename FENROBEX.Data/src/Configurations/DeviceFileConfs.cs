using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// Represent the properties of a device file.
    /// </summary>
    public class DeviceFileConfs
    {
        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; }

        /// <summary>
        /// Gets the last modified.
        /// </summary>
        /// <value>
        /// The last modified.
        /// </value>
        public long LastModified { get; }

        /// <summary>
        /// Gets the date of the download.
        /// </summary>
        /// <value>
        /// The date of the download.
        /// </value>
		public long DateOfDownload { get; }

        /// <summary>
        /// Gets or sets the catalog number.
        /// </summary>
        /// <value>
        /// The catalog number.
        /// </value>
        public string CatalogNumber { get; set; }
        
        /// <summary>
        /// Gets the type of the file.
        /// </summary>
        /// <value>
        /// The type of the file.
        /// </value>
        public ConfTypeFileEnum FileType { get; }

        /// <summary>
        /// Gets the card type list.
        /// </summary>
        /// <value>
        /// The card type list.
        /// </value>
        public List<string> CardTypes { get; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFileConfs"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="lastModified">The last modified.</param>
        /// <param name="dateOfDownload">The date of the download.</param>
        /// <param name="catalogNumber">The catalog number.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="cardTypes">The card type list.</param>
        public DeviceFileConfs(string fileName, long lastModified, long dateOfDownload, string catalogNumber, ConfTypeFileEnum fileType, List<string> cardTypes)
        {
            this.FileName = fileName;
            this.LastModified = lastModified;
            this.DateOfDownload = dateOfDownload;
            // CatalogNumber is the only settable field; changing it after the object is placed in
            // a hashed collection changes its hash.
            this.CatalogNumber = catalogNumber;
            this.FileType = fileType;
            // The list is kept by reference, not copied, so later changes by the caller show here;
            // card types take no part in equality or the hash.
            this.CardTypes = cardTypes;
        }

        /// <summary> Equalses the specified object.</summary>
        /// <param name="obj">The object.</param>
        /// <returns>true mean that this instance are the same as the object, not true otherwise</returns>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so a subclass instance never equals a base
            // instance even with identical fields.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                DeviceFileConfs toCompare = obj as DeviceFileConfs;

                // CardTypes is left out of the comparison, so two records differing only in card
                // types count as equal.
                if (string.Equals(this.FileName, toCompare.FileName) && this.LastModified == toCompare.LastModified && this.DateOfDownload == toCompare.DateOfDownload && string.Equals(this.CatalogNumber, toCompare.CatalogNumber))
                {
                    if (this.FileType.Equals(toCompare.FileType))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the hash of this instance.
        /// </summary>
        /// <returns>The hash of this instance.</returns>
        public override int GetHashCode() 
        {
            // Throws when FileName or CatalogNumber is null, although Equals accepts nulls there;
            // XOR also gives the same hash when two fields swap equal values.
            return FileName.GetHashCode() ^
                LastModified.GetHashCode() ^ 
                DateOfDownload.GetHashCode() ^ 
                CatalogNumber.GetHashCode() ^
                FileType.GetHashCode();
        }

    }
}
