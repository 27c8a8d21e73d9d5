namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Written for the build: the server's BinaryParameterComposer compares the byte value of the
    /// channel configuration StandardConfigurationEnum.ClassA_FlickerMethod with BlocksMethod and
    /// AvgBlocksMethod, and no file held the type. Standard (0) is the plain class A flicker
    /// method, so an unset configuration is not taken for a block method.
    /// </summary>
    public enum ClassAFlickerMethod : byte
    {
        Standard = 0,
        BlocksMethod = 1,
        AvgBlocksMethod = 2
    }
}
