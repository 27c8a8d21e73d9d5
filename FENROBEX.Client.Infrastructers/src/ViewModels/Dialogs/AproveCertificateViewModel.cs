/*
 * Holds the state of a dialog that asks the user to approve a certificate, shown either by its
 * fingerprint or by its issued-to and issued-by names. OK and Cancel both record the answer in
 * IsApproved and then raise RequestClose, so whoever shows the dialog reads IsApproved after it
 * closes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class AproveCertificateViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Fingerprint form: IsFinger is set true, so IsCertificate reads false.
        /// </summary>
        public AproveCertificateViewModel(string fingerPrint)
        {
            this.FingerPrint = fingerPrint;
            this.IsFinger = true;
            this.OKCommand = new DelegateCommand(
                () =>
                {
                    IsApproved = true;
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }
                );
            this.CancelCommand = new DelegateCommand(
                () =>
                {
                    IsApproved = false;
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }
                );
        }

        /// <summary>
        /// Issuer form: IsFinger stays at its default false, so IsCertificate reads true.
        /// </summary>
        public AproveCertificateViewModel(string issuedTo, string issuedBy)
        {
            this.IssuedTo = issuedTo;
            this.IssuedBy = issuedBy;
            this.OKCommand = new DelegateCommand(
                () =>
                {
                    IsApproved = true;
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }
                );
            this.CancelCommand = new DelegateCommand(
                () =>
                {
                    IsApproved = false;
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }
                );
        }
        public bool IsFinger { get; set; }
        /// <summary>
        /// Always the opposite of IsFinger; it has no setter of its own.
        /// </summary>
        public bool IsCertificate { get { return !IsFinger; } }
        public string IssuedTo { get; set; }
        public string FingerPrint { get; set; }
        public string IssuedBy { get; set; }

        public bool CanClose
        {
            get { return true; }
        }
        public event EventHandler RequestClose;
        public bool IsApproved { get; set; }
        /// <summary>
        /// Has the same effect as CancelCommand: IsApproved is set false before RequestClose is
        /// raised, so listeners see the final answer.
        /// </summary>
        public void Cancel()
        {
            this.IsApproved = false;
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
    }
}
