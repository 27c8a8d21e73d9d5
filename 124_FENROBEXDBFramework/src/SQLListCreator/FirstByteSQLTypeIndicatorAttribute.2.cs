using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
    /// <summary>
    ///     This attribute is internal and is used to identify the first byte value of the SQL list created by 
    ///     the derived class of the corresponding SQLListCreator class. Each SQLListCreator derived class creates 
    ///     a collecion of values encoded in a special format that SQL understands. This attribute indicates what is 
    ///     the 1st byte value of this collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class FirstByteSQLTypeIndicatorAttribute : Attribute
    {
        /// <summary>
        /// Fixed by the attribute argument on each creator class, for example 105 for
        /// uniqueidentifier lists and 106 for bigint lists.
        /// </summary>
        byte _sqlTypeIndicator;

        public FirstByteSQLTypeIndicatorAttribute(byte sqlTypeIndicator)
        {
            _sqlTypeIndicator = sqlTypeIndicator;
        }

        /// <summary>
        /// Read-only. The value comes from the class declaration and cannot change at run time.
        /// </summary>
        public byte SqlTypeIndicator {  get { return _sqlTypeIndicator; } }
    }
}
