/*
 * Exception type with the four usual constructors, each passing its message and inner exception
 * straight to Exception. The constructor that takes only an inner exception supplies a fixed
 * message text.
 */
using System;

namespace FENROBEX.Server.Managers.DataComposer.Exceptions
{
    public class NoDataOrConfigurationFoundInDB : Exception
    {
        public NoDataOrConfigurationFoundInDB()
        {
        }

        public NoDataOrConfigurationFoundInDB(Exception prmInnerException)
            : base("InvalidParametersSyncFormat", prmInnerException)
        {
        }

        public NoDataOrConfigurationFoundInDB(string prmMessage)
            : base(prmMessage)
        {
        }

        public NoDataOrConfigurationFoundInDB(string prmMessage, Exception prmInnerException)
            : base(prmMessage, prmInnerException)
        {
        }
    }
}
