using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    ///     This attribute is internal and is used to identify the first byte value of the SQL list created by 
    ///     the derived class of the corresponding SQLListCreator class. Each SQLListCreator derived class creates 
    ///     a collecion of values encoded in a special format that SQL understands. This attribute indicates what is 
    ///     the 1st byte value of this collection.
    /// </summary>
    partial class FirstByteSQLTypeIndicatorAttribute
    {
        /// <summary>
        /// Read-only. The value comes from the class declaration and cannot change at run time.
        /// </summary>
        public byte SqlTypeIndicator {  get { return SqlType; } }
    }
}
