namespace FENROBEX.Server.DataBase.DBFramework.StoredProcedures
{
    /// <summary>
    /// Stored procedure on the DB.
    /// </summary>
    public class StoredProcedure
    {
        /// <summary>
        /// StoredProcedure constructor.
        /// </summary>
        /// <param name="prmProcName">Name of the stored procedured on the database (e.g.: setApplication_Add).</param>
        public StoredProcedure(string prmProcName)
        {
            // The name is set only here, so ProcName never changes after construction.
            if (string.IsNullOrEmpty(prmProcName))
            {
                throw new global::System.ArgumentNullException("prmProcName");
            }
            this._ProcName = prmProcName;
            // Each procedure owns its own collection. Parameters returns this same instance, so
            // callers add to it directly and the changes stay with this procedure.
            this._Parameters = new SPParameters();
        }

        /// <summary>
        /// Stored procedure name stablished in the constructor.
        /// </summary>
        public string ProcName
        {
            get { return _ProcName; }
        }

        /// <summary>
        /// Parameters associated at this StoredProcedure class. It's an Asyncronized object; you can read and write in it by threads.
        /// </summary>
        public SPParameters Parameters
        {
            get
            {
                lock (_Parameters)
                {
                    return _Parameters;
                }
            }
        }

        private string _ProcName;
        private SPParameters _Parameters;
    }
}
