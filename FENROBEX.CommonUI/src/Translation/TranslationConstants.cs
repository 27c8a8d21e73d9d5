namespace FENROBEX.CommonUI
{
    /// <summary>
    /// Keys of the texts the wizard pages translate, as they appear in the language files.
    /// </summary>
    public static class TranslationConstants
    {
        public const string Common_AddTaskWizard_ThisFieldIsRequired = "Common_AddTaskWizard_ThisFieldIsRequired";
        public const string Common_AddTaskWizard_TaskNameCannotContainAnyOfTheFollowingCharacters = "Common_AddTaskWizard_TaskNameCannotContainAnyOfTheFollowingCharacters";
        public const string Common_AddTaskWizard_PathCannotContainAnyOfTheFollowingCharacters = "Common_AddTaskWizard_PathCannotContainAnyOfTheFollowingCharacters";
        public const string Common_AddTaskWizard_OutputPathIsDisabled = "Common_AddTaskWizard_OutputPathIsDisabled";
        public const string Common_AddTaskWizard_TaskInitialConfiguration = "Common_AddTaskWizard_TaskInitialConfiguration";
        public const string Common_FileFetcherStatusEnum_FailToConnect = "Common_FileFetcherStatusEnum_FailToConnect";
    }
}
