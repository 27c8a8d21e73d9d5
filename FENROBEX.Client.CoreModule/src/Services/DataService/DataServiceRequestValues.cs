namespace FENROBEX.Client.CoreModule.Services.DataService
{
    /// <summary>
    /// The kind of program that opens a session: sent as a byte in StandardConfigurationEnum.ObjectType
    /// of the New_Session_Request.
    /// </summary>
    public enum FENROBEXObjectType : byte
    {
        PQSCLIENT,
    }

    /// <summary>
    /// Which tag map information the GetOperationInfo operation asks for: sent as a byte in
    /// StandardConfigurationEnum.OPERATION_GET_TAGMAP_INFO_TYPE.
    /// </summary>
    public enum GetOperationInfoType : byte
    {
        All,
    }
}
