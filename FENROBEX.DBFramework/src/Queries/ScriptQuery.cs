/*
 * Wraps caller-supplied SQL as both a read and a write query; its Initialize adds no check, so any
 * text that GenericQuery accepts passes through unchanged.
 */
namespace FENROBEX.DBFramework.Queries {

    public sealed class ScriptQuery : GenericQuery, IReadQuery, IWriteQuery {
        #region # Constructor #
        public ScriptQuery(string prmQuery)
            : base(prmQuery) {
            Initialize(prmQuery);
        }

        public ScriptQuery(string prmQuery, QueryParameters prmParameters)
            : base(prmQuery, prmParameters) {
            Initialize(prmQuery);
        }
        #endregion

        #region # Private methods #
        private void Initialize(string prmQuery) {
            //No validation is performed at the moment.
        }
        #endregion
    }
}
