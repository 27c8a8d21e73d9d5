/*
 * Declares a void callback type that receives one untyped state object.
 */
namespace FENROBEX.Server.Common.Threading
{
  #region Delegates
  public delegate void FinishedCallback(object State);
  #endregion
}
