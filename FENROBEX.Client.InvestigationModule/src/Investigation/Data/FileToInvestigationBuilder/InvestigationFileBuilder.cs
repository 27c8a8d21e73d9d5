/*
 * Rebuilds saved investigations from XML files listed as valid in an upload. Each file is read and
 * parsed on its own, so a bad file is logged and skipped without stopping the rest.
 */
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Investigation.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using System.Threading;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder
{
    public class InvestigationFileBuilder : FileBuilderBase
    {
        public InvestigationFileBuilder(UploadFilesObject filesToUpload, CancellationToken cancellationToken)
            : base(filesToUpload, cancellationToken)
        {
        }

        public override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> Build()
        {
            // Collects only the files that parsed successfully.
            var result = new List<InvestigationDataSource>();

            //wait 1 second to let the UI rendering animation start
            Thread.Sleep(1000);
            // Copies ValidFiles so the loop works on its own list.
            var workListFiles = new List<string>(_filesToUpload.ValidFiles);

            foreach (var validFile in workListFiles)
            {
                try
                {
                    // Reads the whole file into memory, then parses it with the investigation's
                    // data service.
                    var datasource = InvestigationXMLUtility.ReadInvestigation(File.ReadAllText(validFile), _investigationService.GetDataService());
                    result.Add(datasource);
                }
                catch (Exception e)
                {
                    // The exception is logged and that file is left out; the loop goes on with the
                    // next file.
                    UILoggerUtils.LogException(e, false);
                }
            }
            // For example, three files with one failing give two sources and OK; if every file
            // fails, or there are none, the result is null with NoValidFile.
            return result.Count > 0 ? new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(result, PQZStatus.OK) : new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.NoValidFile);
        }
    }
}
