/*
 * A plain pair of a feeder id and its name, both set by the constructor and left writable.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.PQ.FilterConfiguration.Presentation
{
  public class FeederItemViewModel
  {
    public int FeederId { get; set; }

    public string FeederName { get; set; }

    public FeederItemViewModel(int id, string name)
    {
      this.FeederId = id;
      this.FeederName = name;
    }
  }
}
