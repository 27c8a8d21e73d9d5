/*
 * Runs a dialog in which the user picks a certificate file, checks it, and then confirms or
 * cancels. LoadCertificateCommand stores the chosen Path and clears any earlier validation.
 * ValidateCertificateCommand imports the file with X509Certificate and fills Result,
 * CertificateName and Issuer. AddCertificateCommand can only run after a successful validation, so
 * the intended order is load, validate, add. The properties are plain auto-properties, so each
 * command raises PropertyChanged and CanExecuteChanged itself; without these calls the bound view
 * would not refresh.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Data.Network.Certificate;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Services;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class AddCertificateDialogViewModel : NotificationObject, ICloseViewModel
    {
        public AddCertificateDialogViewModel(IDialogController controller)
        {
            LoadCertificateCommand = new DelegateCommand(() =>
            {
                try
                {
                    Path = controller.SelectFile(new List<string>() { "pfx", "cer" }, "Files");
                    if (string.IsNullOrEmpty(Path))
                        Message = string.Empty;
                    else
                        Message = TranslationManager.Instance.TranslateOrSetDefault("System_CertificateDetails_CertificateChosen", "Certificate chosen, please validate it");
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                }

                // Choosing a new file clears validation, so a certificate checked earlier cannot
                // be added under a new Path. Result keeps its old value, but Add also requires
                // IsValid.
                IsValid = false;
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged(nameof(Message));
                // Validate's can-execute depends on Path, so it must be re-queried after every
                // load, including an empty or failed one.
                ValidateCertificateCommand.RaiseCanExecuteChanged();
                AddCertificateCommand.RaiseCanExecuteChanged();
            });

            ValidateCertificateCommand = new DelegateCommand(() =>
            {
                try
                {
                    var cert = new X509Certificate();
                    // An empty password uses the one-argument Import, which suits a .cer file.
                    // Otherwise the password overload is used, as a protected .pfx needs.
                    if (string.IsNullOrEmpty(Password))
                        cert.Import(Path);
                    else
                        cert.Import(Path, Password, X509KeyStorageFlags.DefaultKeySet);
                    // Result keeps only the subject, the hash string from GetCertHashString and
                    // the issuer, not the certificate object.
                    Result = new CertificateObj(cert.Subject, cert.GetCertHashString(), cert.Issuer);
                    CertificateName = cert.Subject;
                    Issuer = cert.Issuer;
                    RaisePropertyChanged(nameof(CertificateName));
                    RaisePropertyChanged(nameof(Issuer));
                    IsValid = true;
                    Message = string.Empty;
                }
                catch (Exception ex)
                {

                    // On a failed import, Result, CertificateName and Issuer keep any earlier
                    // values, but IsValid false still blocks Add.
                    Message = ex.Message;
                    IsValid = false;
                }

                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged(nameof(Message));
                AddCertificateCommand.RaiseCanExecuteChanged();
            }, () =>
            {
                // File.Exists is checked only when the command re-queries, so a file deleted after
                // that still surfaces as an import error message.
                return !string.IsNullOrEmpty(Path) && File.Exists(Path);
            });

            AddCertificateCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }, () =>
            {
                return IsValid && Result != null;
            });

            CancelCommand = new DelegateCommand(() =>
            {
                // Clearing Result tells the caller that nothing was chosen. The public Cancel()
                // method raises RequestClose without touching Result.
                Result = null;
                RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }
        public bool IsValid
        {
            get; private set;
        }

        public string Issuer
        {
            get; set;
        }
        
        public string Path
        {
            get; set;
        }
        
        public string CertificateName
        {
            get; set;
        }

        public ICommand LoadCertificateCommand
        {
            get; set;
        }

        public DelegateCommand ValidateCertificateCommand
        {
            get; set;
        }

        public ICommand CancelCommand
        {
            get; set;
        }

        public DelegateCommand AddCertificateCommand
        {
            get; set;
        }

        public string Password
        {
            get; set;
        }

        /// <summary>
        /// The dialog never refuses to close.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return true;
            }
        }

        public bool HasError
        {
            get; set;
        }

        public event EventHandler RequestClose;

        public void Cancel()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public string Message
        {
            get; set;
        }

        public CertificateObj Result
        {
            get; private set;
        }
    }
}
