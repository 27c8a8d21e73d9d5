using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.DBFramework.Queries
{
    /// <summary>
    ///     Class that encapsulates the multiple values corresponding to a parameter that are used when building 
    ///     the query, before sending it to the database.
    /// </summary>
    public class MultiValues : ReadOnlyCollection<object>
    {
        /// <summary>
        ///     Constructor of the class, specifying the collection with the values to be used.
        /// </summary>
        /// <param name="prmList">The values.</param>
        internal MultiValues(IList<object> prmList) : base(prmList)
        {
        }
    }
}
