/*
 * Holds a configuration value as a string along with a flag that says whether it was updated and a
 * slot for its previous value.
 */
namespace FENROBEX.Mobile.Core
{
    public class ConfValueAndState
    {
        public ConfValueAndState()
        {
            IsUpdated = false;
            ConfVal = null;
            OldConfVal = null;
        }

        /// <summary>
        /// OldConfVal is not assigned here, so it stays null.
        /// </summary>
        public ConfValueAndState(bool isUpdated, string confVal)
        {
            IsUpdated = isUpdated;
            ConfVal = confVal;
        }

        public bool IsUpdated { get; set; }

        public string ConfVal { get; set; }

        public string OldConfVal { get; set; }

    }
}
