/*
 * Holds the display name and file path of one event attachment as a plain pair of settable
 * properties, with no validation or change notification.
 */
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using Microsoft.Practices.Prism;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Events
{
    public class EventAttachmentViewModule
    {
        /// <summary>
        /// The fileName argument is stored unchanged in FilePath. Neither argument is checked, so
        /// null or empty values pass straight through.
        /// </summary>
        public EventAttachmentViewModule(string name, string fileName)
        {
            this.Name = name;
            this.FilePath = fileName;
        }

        public string Name { get; set; }
        public string FilePath { get; set; }
    }
}
