/*
 * Tracks a pair of files, a data file and a configuration file, as one processing record. The base
 * path is empty, so these two paths give the locations.
 */
namespace FENROBEX.Server.Managers.FileProcess
{
  public class ComtradeFilePathAndProcessAttempts : FilePathAndProcessAttempts
  {
    public ComtradeFilePathAndProcessAttempts(string dataFilePath, string configFilePath) : base(string.Empty)
    {
      this.DataFilePath = dataFilePath;
      this.ConfigFilePath = configFilePath;
      IsMoreThenOneFile = true;
    }

    public string DataFilePath { get; private set; }

    public string ConfigFilePath { get; private set; }
  }
}
