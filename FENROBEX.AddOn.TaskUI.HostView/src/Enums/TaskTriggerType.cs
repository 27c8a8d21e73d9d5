namespace FENROBEX.AddOn.TaskUI.HostView.Enums
{
    /// <summary>
    /// None is the default value zero and marks an unknown trigger kind.
    /// </summary>
    public enum TaskTriggerType
    {
        /// <summary>
        /// Nicht bekannt
        /// (Nicht relevant)
        /// </summary>
        None,

        /// <summary>
        /// Instance
        /// (Ereignis "Start")
        /// </summary>
        Instance,

        /// <summary>
        /// Nach Zeitplan
        /// (Ereignis der Aufgabenplanung)
        /// </summary>
        Schedule,

        /// <summary>
        /// Ereignisbasiert
        /// (Event-Details)
        /// </summary>
        EventBase
    }
}
