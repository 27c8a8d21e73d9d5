namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Written for the build: the range a channel's RMS phase angle is given in (the COMTRADE engine
    /// writes its frequency channel with ANGLE_360, 0 to 360 degrees).
    /// </summary>
    public enum PhaseAngleEnum : byte
    {
        ANGLE_360
    }
}
