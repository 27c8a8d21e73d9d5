namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData.Oscillation
{
  /// <summary>
  /// Information about the extermum point
  /// </summary>
  public class ExtermumPointInfo
  {
    /// <summary>
    /// Extermum Time
    /// </summary>
    public long Time { get; set; }
    /// <summary>
    /// Extermum Value
    /// </summary>
    public float Value { get; set; }
    /// <summary>
    /// Is Max or is Min
    /// </summary>
    public ExtermumEnum ExtermumType { get; set; }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="time">Extermum time</param>
    /// <param name="value">Extermum Value</param>
    /// <param name="extermumType">Is Max or is Min</param>
    public ExtermumPointInfo(long time, float value, ExtermumEnum extermumType)
    {
      // Plain value holder; time and value are stored as given, with no check against the window.
      Time = time;
      Value = value;
      ExtermumType = extermumType;
    }
  }
}
