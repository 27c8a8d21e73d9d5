using System.Linq;

namespace FENROBEX.DAL.Request
{
  /// <summary>
  /// Represents a general filter.
  /// </summary>
  public abstract class DALRequest
  {
    /// <summary>
    /// Prevents a default instance of the <see cref="DALRequest"/> class from being created.
    /// </summary>
    protected DALRequest() { }
  }
}
