/*
 * Extends the text message element with a URL and a command that passes the URL to Process.Start;
 * a null or empty URL makes the command do nothing.
 */
using Microsoft.Practices.Prism.Commands;
using System.Diagnostics;
using System.Windows.Input;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class LinkMessageConfigurationViewModel : TextMessageConfigurationViewModel
    {
        public LinkMessageConfigurationViewModel(string description, string message, string url) : base(description, message)
        {
            URL = url;
            OpenLinkCommand = new DelegateCommand(OpenLink);
        }

        /// <summary>
        /// Set only at construction.
        /// </summary>
        public string URL { get; private set; }

        public ICommand OpenLinkCommand { get; private set; }

        public void OpenLink()
        {
            if (!string.IsNullOrEmpty(URL))
            {
                Process.Start(new ProcessStartInfo(URL));
            }
        }
    }
}
