using System;

using FENROBEX.Server.Common;
using FENROBEX.DBFramework;

namespace FENROBEX.DAL.Database
{
  /// <summary>
  /// Provides the infrastructure for the <see cref="DAL">component library</see> built for specific entities.
  /// </summary>
  public abstract class DbDALComponent
  {
    private FENROBEX.Server.Common.WeakReference<DbDAL> _Parent;

    /// <summary>
    /// Initializes a new instance of the DbDALComponent class.
    /// </summary>
    /// <param name="Parent">Specifies the parent database.</param>
    protected DbDALComponent(DbDAL Parent)
    {
      // A component cannot exist without a parent database, so a null parent is rejected here
      // rather than failing later when a data agent is requested.
      if (Parent == null)
        throw new ArgumentNullException("Parent");
      _Parent = Parent;
    }

    /// <summary>
    /// Returns the parent database.
    /// </summary>
    public DbDAL Parent
    {
      get { return _Parent; }
      private set { _Parent = value; }
    }

    /// <summary>
    /// Creates a new <see cref="DBFramework.DataAgent">DataAgent</see>.
    /// </summary>
    protected DataAgent NewDataAgent()
    {
      // Every data agent comes from the parent database, so all components of one parent share its
      // connection settings.
      return Parent.NewDataAgent();
    }
  }

}
