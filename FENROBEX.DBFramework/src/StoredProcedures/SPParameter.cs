namespace FENROBEX.DBFramework.StoredProcedures
{
    /// <summary>
    /// Represents a stored procedure parameter.
    /// </summary>
    public abstract class SPParameter
    {
        /// <summary>
        /// Represents the stored procedure parameter name.
        /// </summary>
        public readonly string ParameterName;
        /// <summary>
        /// Represents the stored procedure parameter type.
        /// </summary>
        public readonly DBDataType DBDataType;
        /// <summary>
        /// Represents the stored procedure parameter size.
        /// </summary>
        public readonly int Size;
        /// <summary>
        /// Represents the stored procedure parameter direction.
        /// </summary>
        public readonly System.Data.ParameterDirection Direction;
        /// <summary>
        /// Only mutable state; name, type, size and direction are fixed once constructed.
        /// </summary>
        private object _Value;

        #region "..:: Constructors ::.."
        /// <summary>
        /// Initializes a new instance of the SPParameter class instance.
        /// </summary>
        /// <param name="prmParameterName">Parameter name</param>
        /// <param name="prmDBDataType">Parameter type</param>
        /// <param name="prmDirection">Parameter direction</param>
        /// <param name="prmSize">Parameter size</param>
        /// <param name="prmValue">Parameter value (optional)</param>
        /// <exception cref="System.ArgumentNullException">The value of "prmParameterName" cannot be null or empty.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The value of "prmDBDataType" or "prmDirection" is not defined in its enum.</exception>
        /// <exception cref="System.ArgumentException">The value of "prmSize" cannot be negative.</exception>
        protected SPParameter(string prmParameterName, DBDataType prmDBDataType, System.Data.ParameterDirection prmDirection, int prmSize, object prmValue)
        {
            // The name becomes the key in SPParameters, where case or whitespace differences make
            // distinct entries.
            if (string.IsNullOrEmpty(prmParameterName)) { throw new System.ArgumentNullException("prmParameterName"); }
            // IsDefined rejects integers cast to the enum that name no member.
            if (!System.Enum.IsDefined(typeof(DBDataType), prmDBDataType)) { throw new System.ArgumentOutOfRangeException("prmDBDataType doesn\'t exists as an enum"); }
            if (!System.Enum.IsDefined(typeof(System.Data.ParameterDirection), prmDirection)) { throw new System.ArgumentOutOfRangeException("prmDirectiond oesn\'t exists as an enum"); }
            // Zero is allowed: empty byte arrays and nulls pass size 0.
            if (prmSize < 0) { throw new System.ArgumentException("The prmSize argument cannot be negative"); }
            ParameterName = prmParameterName;
            this.DBDataType = prmDBDataType;
            Size = prmSize;
            Direction = prmDirection;
            // The value is not checked against DBDataType; any object, including null, is stored
            // as given.
            _Value = prmValue;
        }
        #endregion"

        #region "..:: Properties ::.."
        /// <summary>
        /// Gets or sets the stored procedure parameter value.
        /// </summary>
        /// <value>The stored procedure parameter value.</value>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion
    } //End of class SPParameter
} // end of namespace FENROBEX.DBFramework.StoredProcedures
