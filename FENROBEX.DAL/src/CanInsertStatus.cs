namespace FENROBEX.DAL
{
  /// <summary>
  /// Result of checking whether data can be inserted into the storage.
  /// </summary>
  public enum CanInsertStatus
  {
    /// <summary>
    /// Zero is the only status that allows inserting; a failed check is a separate value, not
    /// treated as success.
    /// </summary>
    NoProblemo = 0,
    NotEnoughDiskSpace = 1,
    ErrorCheckingCanInsert = 2
  }
}
