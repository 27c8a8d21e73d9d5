/*
 * Tracks one file through processing: its path, attempt count, status, parse result and the
 * converter it needs. A new record counts one attempt, starts in Handling with an OK parse state,
 * and has both flags off and no converter.
 */
using FENROBEX.Data.FileProcess;

namespace FENROBEX.Server.Managers.FileProcess
{
  public class FilePathAndProcessAttempts
  {
    public FilePathAndProcessAttempts(string filePath)
    {
      this.FilePath = filePath;
      this.ProcessAttempts = 1;
      Status = FileProcessStatus.Handling;
      ParseError = ParseErrorEnum.OK;
      IsMoreThenOneFile = false;
      IsNeedToAddEnabledConfiguratiosn = false;
    }

    public string FilePath { get; private set; }

    public int ProcessAttempts { get; set; }

    public FileProcessStatus Status { get; set; }

    public ParseErrorEnum ParseError { get; set; }

    public bool IsMoreThenOneFile { get; set; }

    public string ConverterNeeded { get; set; }

    public bool IsNeedToAddEnabledConfiguratiosn { get; set; }
  }
}
