namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// The operation that IValidateOperationService is asked to validate. No caller names an
    /// operation yet.
    /// </summary>
    public enum ValidateOperationType
    {
    }
}
