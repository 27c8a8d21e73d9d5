using FENROBEX.Data.Measurements.Enums;

using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection
{
    /// <summary>
    /// Data class that defined a parameter KeyWords and FetchingMethod contract.
    /// </summary>
    public class ParameterKeywordsAndFetchingMethod
    {
        /// <summary>
        /// Gets or sets the fetching method for this parameter.
        /// </summary>
        public FetchingMethodEnum FetchingMethod { get; set; }

        /// <summary>
        /// Gets or sets the keywords associated wit th measurement parameter.
        /// </summary>
        public List<List<string>> KeyWords { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterKeywordsAndFetchingMethod"/> class.
        /// </summary>
        public ParameterKeywordsAndFetchingMethod(FetchingMethodEnum fetchingMethod, List<List<string>> keyWords = null)
        {
            // Pairs a fetching method with the keyword combinations used for one parameter.
            FetchingMethod = fetchingMethod;
            // A null argument is replaced by an empty list, so KeyWords is non-null after
            // construction. A list that is passed in is stored as given, not copied, so later
            // changes to it by the caller show up here.
            if (keyWords != null) { KeyWords = keyWords; }
            else { KeyWords = new List<List<string>>(); }
        }

        /// <summary>
        /// Inirtializes a new instance of the <see cref="ParameterKeywordsAndFetchingMethod"/> class.
        /// </summary>
        public ParameterKeywordsAndFetchingMethod(FetchingMethodEnum fetchingMethod, string keyWord)
        {
            // Shortcut for a single combination holding a single keyword. A null keyWord is stored
            // as a one-element combination rather than being rejected.
            FetchingMethod = fetchingMethod;
            KeyWords = new List<List<string>>();
            KeyWords.Add(new List<string> { keyWord });
        }
    }
}
