/*
 * Contract for reading energy records by time range or by request, and for deleting energy data in
 * a range.
 */
using System;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DAL
{
    public interface IEnergy
    {
        EnergyRecord GetEnergy(DateTime StartTime, DateTime EndTime);
        EnergyRecord GetEnergy(EnergyRequest Request);

        int Delete(DateTime StartTime, DateTime EndTime);
    }
}
