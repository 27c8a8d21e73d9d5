namespace FENROBEX.Server.Managers.FileProcess
{
  public class FileProgress
  {
    public double FileProcessProgress { get; set; }

    public int NumberOfNotHandleRecords { get; set; }

    public int NumOfHandleRecords { get; set; }

    public FileProgress()
    {
      FileProcessProgress = 0.0;
      NumberOfNotHandleRecords = 0;
      NumOfHandleRecords = 0;
    }

    /// <summary>
    /// Weighs file reading as 30 and record handling as 70. For example, FileProcessProgress 1.0
    /// with 50 of 200 records handled gives 30 + 0.25 * 70 = 47.5.
    /// </summary>
    public double GetFileProgress()
    {
      double totalFileProgress = 0.0;
      totalFileProgress = FileProcessProgress * 30.0;
      // Record progress is added only once reading has reached 1 and both counts are non-zero. The
      // zero check on NumberOfNotHandleRecords keeps the division from dividing by zero.
      if (FileProcessProgress >= 1 && NumberOfNotHandleRecords != 0 && NumOfHandleRecords != 0)
      {
        totalFileProgress += ((double)NumOfHandleRecords / NumberOfNotHandleRecords) * 70;
      }

      return totalFileProgress;
    }
  }
}
