namespace FENROBEX.DBFramework.StoredProcedures
{
    /// <summary>
    /// Represents a stored procedure return parameter.
    /// </summary>
    public class SPReturnParameter : SPParameter
    {
        #region "..:: Constructors ::.."
        /// <summary>
        /// Initializes a new instance of the SPReturnParameter class instance.
        /// </summary>
        public SPReturnParameter()
            : this("@ReturnValue", DBDataType.Integer, 50)
        { }

        /// <summary>
        /// Initializes a new instance of the SPReturnParameter class instance.
        /// </summary>
        /// <param name="prmParameterName">Parameter name</param>
        public SPReturnParameter(string prmParameterName, DBDataType prmDBDataType)
            : this(prmParameterName, prmDBDataType, 50)
        { }
        /// <summary>
        /// Initializes a new instance of the SPReturnParameter class instance.
        /// </summary>
        /// <param name="prmParameterName">Parameter name</param>
        /// <param name="prmDBDataType">Parameter type</param>
        /// <param name="prmSize">Parameter size</param>
        public SPReturnParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize)
            : base(prmParameterName, prmDBDataType, System.Data.ParameterDirection.ReturnValue, prmSize, null)
        { }
        #endregion"
    } //End of class SPReturnParameter
} // end of namespace FENROBEX.DBFramework.StoredProcedures
