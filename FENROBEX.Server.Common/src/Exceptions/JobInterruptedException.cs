/*
 * Defines a bare exception type that carries no message or data.
 */
using System;

namespace FENROBEX.Server.Common.Exceptions
{
  public class JobInterruptedException : Exception
  {
    /// <summary>
    /// Its only constructor, so the base Exception supplies the default message.
    /// </summary>
    public JobInterruptedException()
    {
    }
  }
}
