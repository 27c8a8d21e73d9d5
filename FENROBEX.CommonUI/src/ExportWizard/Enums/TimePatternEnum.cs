namespace FENROBEX.CommonUI.ExportWizard.Enums
{
    /// <summary>
    /// Where a task takes its date and time format from: the workstation's operating system
    /// culture, or the fixed European pattern.
    /// </summary>
    public enum TimePatternEnum : byte
    {
        OS = 0,
        Europe5 = 1
    }
}
