using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// Base rules table. contains the common statistic rule items.
    /// </summary>
    /// <seealso cref="FENROBEX.Client.PQModule.ViewModels.ComplianceParameterWorkspaceBase" />
    public class RuleTableBaseViewModel : ComplianceParameterWorkspaceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleTableBaseViewModel"/> class.
        /// </summary>
        public RuleTableBaseViewModel()
            : base(string.Empty)
        {
            // Subclasses fill and sort this list; it starts empty so that an empty summary
            // produces an empty table, not a null one.
            Rules = new List<NotificationObject>();
        }

        /// <summary>
        /// Gets or sets the rules.
        /// </summary>
        /// <value>The rules.</value>
        public List<NotificationObject> Rules { get; set; }

        /// <summary>
        ///  Gets all the headers.
        /// </summary>
        public virtual string[] GetAllHeaders()
        {
            // The base class has one unnamed column; subclasses override this to return one header
            // per column.
            return new string[1];
        }
    }
}
