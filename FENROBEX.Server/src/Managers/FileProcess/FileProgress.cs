using System;
using System.Threading;

namespace FENROBEX.Server.Managers.FileProcess
{
  public class FileProgress
  {
    private double _fileProcessProgress;
    private int _numberOfSubscribers;

    /// <summary>
    /// Raised with the overall percentage (GetFileProgress) and the bytes sent so far each time the
    /// reading/sending progress changes; FENROBEXPhysicalComponent.SubscribeFileTransfer attaches to it.
    /// </summary>
    public event EventHandler<CompletedProcessEventArgs> CompletedPercentageFileProgressEvent;

    public double FileProcessProgress
    {
      get { return _fileProcessProgress; }
      set
      {
        _fileProcessProgress = value;
        CompletedPercentageFileProgressEvent?.Invoke(this, new CompletedProcessEventArgs(GetFileProgress(), CompletedSendBytes));
      }
    }

    /// <summary>
    /// Bytes of the file already accepted by the receiver when the file is pushed in chunks.
    /// </summary>
    public long CompletedSendBytes { get; set; }

    public int NumberOfSubscribers
    {
      get { return _numberOfSubscribers; }
    }

    public int NumberOfNotHandleRecords { get; set; }

    public int NumOfHandleRecords { get; set; }

    public FileProgress()
    {
      FileProcessProgress = 0.0;
      NumberOfNotHandleRecords = 0;
      NumOfHandleRecords = 0;
    }

    public void AddSubscriber()
    {
      Interlocked.Increment(ref _numberOfSubscribers);
    }

    public void RemoveSubscriber()
    {
      Interlocked.Decrement(ref _numberOfSubscribers);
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

  /// <summary>
  /// Progress of a file handled by FileProgress: the overall percentage and the bytes sent so far.
  /// </summary>
  public class CompletedProcessEventArgs : EventArgs
  {
    public double CompletedPercentage { get; private set; }

    public long CompletedSendBytes { get; private set; }

    public CompletedProcessEventArgs(double completedPercentage, long completedSendBytes)
    {
      CompletedPercentage = completedPercentage;
      CompletedSendBytes = completedSendBytes;
    }
  }
}
