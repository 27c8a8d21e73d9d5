using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.NotificationService
{
    /// <summary>
    /// File types supported by FENROBEX files.
    /// </summary>
    [DataContract(Name = "AttachmentType")]
    public enum AttachmentType
    {
        /// <summary>
        /// Each type has a fixed explicit number. New types must take numbers after 13 so that
        /// existing values keep their meaning.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// Text.
        /// </summary>
        TXT = 0,

        [EnumMember]
        /// <summary>
        /// Microsoft Word.
        /// </summary>        
        DOC = 1,

        [EnumMember]
        /// <summary>
        /// Microsoft Excel.
        /// </summary>
        XLS = 2,

        [EnumMember]
        /// <summary>
        /// Extensible Markup Language.
        /// </summary>
        XML = 3,

        [EnumMember]
        /// <summary>
        /// Tagged Image File Format.
        /// </summary>
        TIF = 4,

        [EnumMember]
        /// <summary>
        /// Portable Network Graphics.
        /// </summary>
        PNG = 5,

        [EnumMember]
        /// <summary>
        /// Bitmap Image File.
        /// </summary>
        BMP = 6,

        [EnumMember]
        /// <summary>
        /// Zip Compressed File.
        /// </summary>
        ZIP = 7,

        [EnumMember]
        /// <summary>
        /// Power Quality Data Interchange Format.
        /// </summary>
        PQDIF = 8,

        [EnumMember]
        /// <summary>
        /// PQZIP File.
        /// </summary>
        PQZIP = 9,

        [EnumMember]
        /// <summary>
        /// HTML.
        /// </summary>
        HTML = 10,

        /// <summary>
        /// Unknown is 11 and sits between HTML and PDF, so it is neither the default value nor the
        /// highest value. The default, zero, is TXT.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 11,

        /// <summary>
        /// PDF and XLSX were placed after Unknown, and the numbers before them were left unchanged.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// Portable Document Format.
        /// </summary>
        PDF = 12,

        [EnumMember]
        /// <summary>
        /// Office Open XML.
        /// </summary>
        XLSX = 13,
        // Names the server and other parts use.
        None = 14,
        COMTRADE = 15,
        Report = 16,
        FILE_PATH = 17
    }
}
