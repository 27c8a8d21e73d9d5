/*
 * Holds the original, previous and new name of one legend item and reports validation errors
 * through IDataErrorInfo, so a data binding can show a message next to the edited name. Both the
 * indexer and IsValid go through GetValidationError, which checks only the properties listed in
 * ValidatedProperties. At present that is NewLegendName alone, which fails when null or empty and
 * gets a translated message.
 */
using System;
using System.ComponentModel;

namespace FENROBEX.Client.Infrastructers.CustomControls
{
    /// <summary>
    /// Display name of a legend item that can be renamed.
    /// </summary>
    public class LegendItemDisplayName : IDataErrorInfo
    {

        /// <summary>
        /// LegendItemDisplayName
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        /// <param name="originalName"></param>
        public LegendItemDisplayName(string oldName, string newName, string originalName)
        {
            OldLegendName = oldName;
            NewLegendName = newName;
            OriginalLegendName = originalName;
        }
        /// <summary>
        /// Always null, so there is no object-level error; errors are reported only per property
        /// through the indexer.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// This method validates the field as input for data entry
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                return GetValidationError(columnName);
            }
        }

        /// <summary>
        /// A name added here is checked only if GetValidationError also gets a matching rule;
        /// without one, the property always passes.
        /// </summary>
        private static readonly string[] ValidatedProperties =
        { 
            "NewLegendName",
        };

        public string OldLegendName
        { get; set; }

        public string NewLegendName
        { get; set; }

        public string OriginalLegendName
        { get; set; }


        /// <summary>
        /// Returns false at the first listed property that has an error, e.g. NewLegendName set to
        /// "" gives false.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                    return false;
            }

            return true;
        }

        private string GetValidationError(string propertyName)
        {
            // Properties outside the list always report no error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            // A name of only spaces is not empty for IsNullOrEmpty, so it passes.
            if (propertyName == "NewLegendName" && string.IsNullOrEmpty(this.NewLegendName))
            { error = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Cannot be empty"); }

            return error;
        }
    }
}
