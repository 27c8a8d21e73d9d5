namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Explicit int values; they must stay stable wherever the state is stored or compared as a
    /// number.
    /// </summary>
    public enum ConnectionEnum : int
    {
        ServiceConnected = (int)0,
        DeviceConnected = (int)1,   // Means fenrobex connected to the device (in fenrobex)
        DeviceNotConnected = (int)2,
        DeviceInConfWindow = (int)3 // This status appear when user in conf window and try to connect to gateway, therefore, this action not possible until user with conf window
    }
}
