namespace FENROBEX.Telbetec.Gateway.Enums
{
    // The G3 controller's register addresses the connection reads and writes (cast to ushort into its
    // requests). The sources hold only their names, not the controller's register map: the members below
    // stand for those addresses and carry no device's values; a real G3 needs its documented addresses here.

    /// <summary>Addresses of the standard request/response block.</summary>
    public enum RequestResponseStandardAddresses : ushort
    {
        TimeManagerAdjust,
    }

    /// <summary>Addresses of the keyboard block.</summary>
    public enum RequestResponseStandardAddresses4 : ushort
    {
        TelbetecKeyboardAddress,
    }

    /// <summary>Addresses of the LCD block.</summary>
    public enum RequestResponseStandardAddresses5 : ushort
    {
        LcdAddressForText,
        LcdFileDataForbidden,
    }

    /// <summary>Addresses of the device information registers.</summary>
    public enum G3DeviceInfoConstants : ushort
    {
        SerialNumberHeadAddress,
        SerialNumberTailAddress,
        ModelCodeAddress,
        HWVersionAddress,
        ProductCodeAddress,
        FirmwareVersion,
    }
}
