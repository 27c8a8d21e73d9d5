/*
 * Base for queries generated from a table name. It requires a non-empty name, throwing
 * ArgumentNullException for null or empty, and stores it for subclasses to wrap in brackets in
 * their SQL.
 */
namespace FENROBEX.DBFramework.Queries {
    using System;

    public abstract class StandardQuery : QueryBase, IWriteQuery {
        /// <summary>
        /// Inserted into generated SQL inside [ ] without escaping.
        /// </summary>
        protected string _TableName;

        public StandardQuery(string prmTableName)
            : base() {
            Initialize(prmTableName);
        }

        public StandardQuery(string prmTableName, QueryParameters prmParameters)
            : base(prmParameters) {
            Initialize(prmTableName);
        }

        private void Initialize(string prmTableName) {
            if (string.IsNullOrEmpty(prmTableName)) {
                throw new ArgumentNullException("prmTableName");
            }

            _TableName = prmTableName;
        }
    }
}
