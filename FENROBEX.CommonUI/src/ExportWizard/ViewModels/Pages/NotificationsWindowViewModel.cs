using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.TaskSummary;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    /// <summary>
    /// Last page of the export wizards: who is told when the task runs (popup, emails, SMS text)
    /// and the summary of the task about to be saved. Emails and phone numbers are edited as one
    /// text each, separated by ';' or ','.
    /// </summary>
    public class NotificationsWindowViewModel : WizardPageBase
    {
        private static readonly char[] SEPARATORS = new[] { ';', ',' };

        protected readonly ExportWizardDataSource _wizardDataSource;
        private readonly TaskSummaryViewModel _taskSummary;

        private bool _isEnablePopups;
        private bool _isEnableEmails;
        private bool _isEnableSMSText;
        private string _emails;
        private string _phones;
        private Visibility _notificationsVisibility = Visibility.Visible;
        private Visibility _sendEmailsVisibility = Visibility.Visible;
        private Visibility _sendSMSTextVisibility = Visibility.Visible;

        public NotificationsWindowViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, bool includeParameters)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_Notifications", "Notifications"))
        {
            _wizardDataSource = wizardDataSource;
            _taskSummary = new TaskSummaryViewModel(wizardDataSource);
            _taskSummary.IncludeParameters = includeParameters;

            // The data source holds what an edited task had; a new task starts from its defaults.
            _isEnablePopups = wizardDataSource.IsEnablePopups;
            _isEnableEmails = wizardDataSource.IsEnableEmails;
            _isEnableSMSText = wizardDataSource.IsEnableSMSText;
            _emails = wizardDataSource.Emails == null ? string.Empty : string.Join(";", wizardDataSource.Emails);
            _phones = wizardDataSource.Phones == null ? string.Empty : string.Join(";", wizardDataSource.Phones);
        }

        public bool IsEnablePopups
        {
            get { return _isEnablePopups; }
            set
            {
                _isEnablePopups = value;
                RaisePropertyChanged("IsEnablePopups");
            }
        }

        public bool IsEnableEmails
        {
            get { return _isEnableEmails; }
            set
            {
                _isEnableEmails = value;
                RaisePropertyChanged("IsEnableEmails");
            }
        }

        public bool IsEnableSMSText
        {
            get { return _isEnableSMSText; }
            set
            {
                _isEnableSMSText = value;
                RaisePropertyChanged("IsEnableSMSText");
            }
        }

        public string Emails
        {
            get { return _emails; }
            set
            {
                _emails = value;
                RaisePropertyChanged("Emails");
            }
        }

        public string Phones
        {
            get { return _phones; }
            set
            {
                _phones = value;
                RaisePropertyChanged("Phones");
            }
        }

        public Visibility NotificationsVisibility
        {
            get { return _notificationsVisibility; }
            set
            {
                _notificationsVisibility = value;
                RaisePropertyChanged("NotificationsVisibility");
            }
        }

        public Visibility SendEmailsVisibility
        {
            get { return _sendEmailsVisibility; }
            set
            {
                _sendEmailsVisibility = value;
                RaisePropertyChanged("SendEmailsVisibility");
            }
        }

        public Visibility SendSMSTextVisibility
        {
            get { return _sendSMSTextVisibility; }
            set
            {
                _sendSMSTextVisibility = value;
                RaisePropertyChanged("SendSMSTextVisibility");
            }
        }

        /// <summary>
        /// The summary lines of the task as the wizard pages have set it so far.
        /// </summary>
        public virtual IEnumerable<string> TaskSummarySource
        {
            get { return _taskSummary.TaskSummary; }
        }

        /// <summary>
        /// Writes the choices to the wizard data source; hidden options are saved as off.
        /// </summary>
        public override void SaveData()
        {
            bool notificationsShown = NotificationsVisibility == Visibility.Visible;

            _wizardDataSource.IsEnablePopups = notificationsShown && IsEnablePopups;
            _wizardDataSource.IsEnableEmails = notificationsShown && SendEmailsVisibility == Visibility.Visible && IsEnableEmails;
            _wizardDataSource.IsEnableSMSText = notificationsShown && SendSMSTextVisibility == Visibility.Visible && IsEnableSMSText;
            _wizardDataSource.Emails = Split(Emails);
            _wizardDataSource.Phones = Split(Phones);
        }

        private static List<string> Split(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new List<string>();

            return text.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}
