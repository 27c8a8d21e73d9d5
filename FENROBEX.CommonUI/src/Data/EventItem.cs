namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// One event as an export row: every column already formatted as text.
    /// </summary>
    public class EventItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Phase { get; set; }
        public string Severity { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Duration { get; set; }
        public string Value { get; set; }
        public string Deviation { get; set; }
        public string EventSource { get; set; }
        public string ComponentName { get; set; }
        public string Message { get; set; }
    }
}
