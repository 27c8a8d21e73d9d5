/*
 * An exception type with two constructors: one without a message and one that takes a message.
 */
using System;

namespace FENROBEX.Server.Common.Security
{
    public class AuthenticationException : global::System.Exception
    {

        public AuthenticationException() 
        {}

        public AuthenticationException(string msg)
            :base(msg)
        {        }
    }
}
