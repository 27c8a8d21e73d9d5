/*
 * Two thin stored-procedure parameter types over SPParameter. Each fixes the direction to Input or
 * Output, and the size defaults to 50 when none is given.
 */
using System.Data;


using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Data.SqlClient;


namespace FENROBEX.Server.DataBase.DBFramework.StoredProcedures
{
    public class SPInputParameter : SPParameter
    {
        public SPInputParameter(string prmParameterName, DBDataType prmDBDataType, object prmValue) : this(prmParameterName, prmDBDataType, 50, prmValue) { }

        public SPInputParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize, object prmValue) : base(prmParameterName, prmDBDataType, ParameterDirection.Input, prmSize, prmValue) { }
        /// <summary>
        /// Copies name, data type, size and value from a query parameter, so its size overrides the
        /// default of 50.
        /// </summary>
        public SPInputParameter(QueryParameter prmParam) : this(prmParam.ParameterName, prmParam.DataType, prmParam.Size, prmParam.Value) { }
    }


    public class SPOutputParameter : SPParameter
    {
        public SPOutputParameter(string prmParameterName, DBDataType prmDBDataType) : this(prmParameterName, prmDBDataType, 50) { }
        /// <summary>
        /// Output parameters always start with a null value.
        /// </summary>
        public SPOutputParameter(string prmParameterName, DBDataType prmDBDataType, int prmSize) : base(prmParameterName, prmDBDataType, ParameterDirection.Output, prmSize, null) { }
    }

}
