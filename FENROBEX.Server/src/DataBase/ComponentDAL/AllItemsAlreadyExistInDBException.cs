using System;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Occurs when all events already exist in db;
    /// </summary>
    public class AllItemsAlreadyExistInDBException : Exception
    {
    }
}
