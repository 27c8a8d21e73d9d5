using FENROBEX.DBFramework;
using FENROBEX.DAL.Database;


namespace FENROBEX.Node.DAL.Database
{
    ///<summary>
    /// Base class for all DbNodeDAL components
    ///</summary>
    public abstract class DbNodeDALComponent : DbDALComponent
    {

        protected DbNodeDALComponent(DbNodeDAL Parent): base (Parent)
        {
        }

        /// <summary>
        /// Gets the DbNodeDAL owner of this component
        /// </summary>
        new public DbNodeDAL Parent
        {
            // Gives null if the base parent is not a DbNodeDAL. The constructor only takes a
            // DbNodeDAL, so a parent set through it always converts.
            get { return base.Parent as DbNodeDAL; }
        }

    }

}
