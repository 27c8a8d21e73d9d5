/*
 * Contract for reading compliance records, either by time range and compliance standard or by
 * request, and for deleting compliance data within a time range.
 */
using System;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;

namespace FENROBEX.Node.DAL
{
    public interface ICompliance
    {
        ComplianceRecord GetCompliance(DateTime StartTime, DateTime EndTime, CodeComplianceStandard Standard);
        ComplianceRecord GetCompliance(ComplianceRequest Request);
        int Delete(DateTime StartTime, DateTime EndTime);
    }
}
