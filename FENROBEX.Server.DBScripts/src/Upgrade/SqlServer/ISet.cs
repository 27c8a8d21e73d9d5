/*
 * Extends the non-generic IList with Add and AddAll methods that return bool, plus a First method.
 */
using System.Collections.Generic;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    internal interface ISet : System.Collections.IList
    {
        bool Add(object obj);
        bool AddAll(System.Collections.ICollection c);
        object First();
    }
}
