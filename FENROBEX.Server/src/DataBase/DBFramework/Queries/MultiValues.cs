/*
 * A read-only list of parameter values that only this assembly can create.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Server.DataBase.DBFramework.Queries
{
    public class MultiValues : ReadOnlyCollection<object>
    {
        internal MultiValues(IList<object> prmList) : base(prmList)
        { }
    }
}
