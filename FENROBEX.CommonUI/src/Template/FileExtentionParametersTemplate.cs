/*
 * Describes a template tied to one supported file format; its name is the format's enum name, and
 * the setter discards any assigned value.
 */
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Template
{
    public class FileExtentionParametersTemplate : TemplateBase
    {
        public FileExtentionParametersTemplate(SupportedFileFormatType fileType)
            : base(ParametersTemplateType.File)
        {
            FileType = fileType;
        }
        public SupportedFileFormatType FileType { get; private set; }
        public bool IsAllTopologiesHaveSameParameters { get; private set; }
        public override string Name
        {
            get { return FileType.ToString(); }
            set { }
        }
    }

}
