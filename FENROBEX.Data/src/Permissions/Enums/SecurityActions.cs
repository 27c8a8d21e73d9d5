namespace FENROBEX.Data.Permissions.Enums
{
    /// <summary>
    /// SecurityActions enum: 
    /// the less value here ,the more restricted the security action is.
    /// this is valid for both 'None' (security action that is restricted) 
    /// and 'NoAction' (security action that is not restricted)
    /// </summary>
    /// 
    public enum SecurityActions
    {
        /// <summary>
        /// Per the summary above, lower values count as more restricted. New members must therefore
        /// be placed by restrictiveness, not simply appended.
        /// </summary>
        None,
        NoAction,
        SupportRealTimeParameters,
        SupportUserManagement,
        AddComponent,
        AddTags,
        SupportScheduleTask,
        AddTasks,
        SupportGeoMap,
        SupportElectricalMap,
        SupportEnergyModule,
        CanResetPassword,
        SupportCompensationSystemInOverview,
        Access,
        DisplayView,
        Write,
        // Names the server and other parts use.
        AddUser,
        AutoFetch,
        AddComp,
        SelectAction,
        TypeDefinition,
        View,
        AreRealTimeParmaetersSupported,
        SupportCompensationSystemsInOverview,
        CanShowComonentOnMap,
        IsElectricalModuleSupported,
        IsEnergyModuleSupported,
        AddComponents,
        ScheduleTask,
        IsAdmin,
        UnknownError,
        AuthenticateLocalUserAsAdminUser,
        NoSecurityRequired,
        FmModule,
        G3_CONTROLLER_VIEW_MODE,
        ViewComponent,
        CreateOVLineDiagrams,
        CreateOVGeoMaps,
        CreateOVListOfComponents,
        CreateOVCompensationSystems,
        ReadOnly,
        Scheduling,
        ViewModule,
        EnergyModule_View,
        ConfigureServer
    };
}
