/*
 * Holds the byte that the SQLListCreator constructor reads from the creator's class and writes
 * first in every list; subclasses inherit it.
 */
using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
    [AttributeUsage(System.AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed partial class FirstByteSQLTypeIndicatorAttribute : Attribute
    {
        public readonly byte SqlType;
        public FirstByteSQLTypeIndicatorAttribute(byte prmSqlType)
        {
            this.SqlType = prmSqlType;
        }
    }
}
