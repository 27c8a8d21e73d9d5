/*
 * Declares an exception type that carries no message or data of its own.
 */
using System;

namespace FENROBEX.Server.Common.Exceptions
{
    public class NoIPDefinedException : Exception
    {
        public NoIPDefinedException()
        {

        }
    }
}
