/*
 * Maps an upload's file format to the builder that can read it. Callers get a FileBuilderBase and
 * then call Build without knowing the concrete reader. Several formats share a builder: CHANNELS
 * uses the same PQDiff reader as PQDIFF, and PQZIP and COMPOZIP both go to the combined zip
 * builder. Any other format throws NotSupportedException, whose message is the format name, so
 * each new format needs a case here.
 */
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder.DataSourceBuilders;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder
{
    public static class InvestigationBuilderFactory
    {
        public static FileBuilderBase Create(UploadFilesObject filesToUpload, System.Threading.CancellationToken cancellationToken)
        {
            // Each case passes the same upload and token through unchanged.
            switch (filesToUpload.FileFormat)
            {
                case SupportedFileFormatType.PQDIFF:
                    return new PQDiffBuilder(filesToUpload, cancellationToken);

                case SupportedFileFormatType.PQZ:
                    return new PQZBuilder(filesToUpload, cancellationToken);

                case SupportedFileFormatType.COMTRADE:
                    return new ComtradeBuilder(filesToUpload, cancellationToken);

                // Channel uploads also go to the PQDiff reader.
                case SupportedFileFormatType.CHANNELS:
                    return new PQDiffBuilder(filesToUpload, cancellationToken);

                case SupportedFileFormatType.COMPONENTBASE:
                    return new ComponentBasedFileBuilder(filesToUpload, cancellationToken);

                case SupportedFileFormatType.PQZIP:
                case SupportedFileFormatType.COMPOZIP:
                    return new PQZPQZipBuilder(filesToUpload, cancellationToken);

                default:
                    // An unmapped value, such as a newly added enum member, throws here rather
                    // than returning null.
                    throw new System.NotSupportedException(filesToUpload.FileFormat.ToString());
            }
        }
    }
}
