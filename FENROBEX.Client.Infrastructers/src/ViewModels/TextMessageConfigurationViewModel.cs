/*
 * Implements IConfigurationElement for a plain text entry that holds a description, a message and
 * a status, which starts as Valid.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;

namespace FENROBEX.Client.Infrastructers.ViewModels
{

    public class TextMessageConfigurationViewModel : NotificationObject, IConfigurationElement
    {
        public TextMessageConfigurationViewModel(string description, string message)
        {
            Description = description;
            Message = message;
            Status = TextStatus.Valid;
        }

        public string Description { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Always returns true whatever Status holds, and any value assigned is discarded.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return true;
            }
            set
            { }
        }
        public TextStatus Status { get; set; }

    }
}
