namespace FENROBEX.Data.Configurations.Enums
{
    public enum GetStatisticModeEnum
    {
       /// <summary>
       /// Currently the only member, so every value of this type is LINEAR (0).
       /// </summary>
       LINEAR, // we will reuse that same enum anf later if we will get more request for other str. we will change it here
       DenormBestFit,
       // Names the server and other parts use.
       Statistics,
       FixAbsoluteNominal,
       FlagBased,
       NoMoreThanRange_Max
    }
}
