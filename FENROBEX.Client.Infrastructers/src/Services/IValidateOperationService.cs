/*
 * Contract answering whether an operation of a given ValidateOperationType is valid for the
 * supplied arguments.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IValidateOperationService
    {
        bool IsOperationValid(ValidateOperationType operation, BaseValidateOperationArgs args);
    }
}
