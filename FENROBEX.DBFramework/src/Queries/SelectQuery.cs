/*
 * Wraps caller-supplied SQL as a read query; Initialize adds no check beyond GenericQuery's null
 * and empty tests, so the text reaches GetQuery as given.
 */
namespace FENROBEX.DBFramework.Queries {

    public sealed class SelectQuery : GenericQuery, IReadQuery {
        /// <summary>
        /// Entries are plain words; if passed to ValidateQuery they match only as whole words
        /// outside brackets, ignoring case.
        /// </summary>
        private static string[] ILEGAL_WORDS = new string[]
        {
            "DELETE",
            "INSERT",
            "UPDATE",
            "DROP",
            "CREATE",
            "EXECUTE",
            "sp_executesql",
            "RESTORE",
            "BACKUP",
            "USE",
            "sp_rename",
            "sp_renamedb"
        };

        #region # Constructor #
        public SelectQuery(string prmQuery)
            : base(prmQuery) {
            Initialize(prmQuery);
        }

        public SelectQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmQuery, prmParameters) {
            Initialize(prmQuery);
        }
        #endregion

        #region # Public methods #
        /// <summary>
        /// Public and without effect, so calling it again changes nothing.
        /// </summary>
        public void Initialize(string prmQuery) {
            //No validation is performed at the moment.
        }
        #endregion
    }
}
