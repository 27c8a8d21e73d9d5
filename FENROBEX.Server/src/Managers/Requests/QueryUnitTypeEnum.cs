namespace FENROBEX.Server.Managers.Requests
{
    /// <summary>
    /// Unit kind the investigation request (CREATE_INVESTIGATION_PROCESS) writes as a byte into
    /// STD_UNIT_TYPE for the component it creates from uploaded files; the unit driver itself goes
    /// in UnitName (G4/G5).
    /// </summary>
    public enum QueryUnitTypeEnum : byte
    {
        FileFetcher = 0
    }
}
