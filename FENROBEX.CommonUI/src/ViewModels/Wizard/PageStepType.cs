namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    /// <summary>
    /// The Style of a page location.
    /// </summary>
    public enum PageStepType
    {
        /// <summary>
        /// The first page of the wizard.
        /// </summary>
        First,

        /// <summary>
        /// The last page in the wizard.
        /// </summary>
        Last,

        /// <summary>
        /// A page that is in the middle of the wizard
        /// </summary>
        Middle,

        /// <summary>
        /// Used for a page with no set position among First, Middle and Last.
        /// </summary>
        None,
        // Names the server and other parts use.
        Mandatory,
        Optional,
        Desicion,
        Left,
        Right,
        Single,
        SecondaryPage,
        DynamicStatusConfiguration,
        FunctionalPage,
        SelectionPage,
        Step_1_3,
        Step_3_3,
        Step_2_3,
        End,
        Start,
        Prerequisaite,
        Step,
        Message,
        ExtendWideface,
        Initializer,
        Intro,
        TaskSettings,
        Event,
        Intermediary,
        NotNavigation,
        Navigation,
        InitialSettingsStep,
        GeneralSettingsInput,
        FirstStep,
        Regular,
        EventsSelection,
        Normal,
        Initial,
        Standard,
        Final,
        Configuration,
        EntryPage,
        BetweenStartAndEnd,
        Both,
        Intermediate,
        Custom,
        Review,
        TitleOnly
    }
}
