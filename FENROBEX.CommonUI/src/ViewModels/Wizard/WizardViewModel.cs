/*
 * Base for a multi-page wizard: subclasses fill Pages and set CurrentPage, and the Next, Previous
 * and Cancel commands move through that ordered list. Each move marks the page being left as
 * before or after the current one, makes the new page current and hides notifications. Next on the
 * last page and Cancel raise RequestClose for the owning view, with Cancel calling the subclass
 * CleanUp first. VisualState blocks moving on and closing while data loads, and helpers let
 * subclasses trim or insert pages as the route changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;

using FENROBEX.CommonUI.Commands;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    public abstract class WizardViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Assigning this field directly skips the notifications raised by the CurrentPage setter.
        /// </summary>
        protected IWizardPage _currentPage;

        protected WizardVisualState _wizardVisualState;
        protected string _notificationMessage;
        protected string _additionalMessage;

        public abstract void CleanUp();

        public abstract string ModuleName { get; }

        public WizardViewModel()
        {
            Pages = new ObservableCollection<IWizardPage>();

            // The can-execute lambdas read the virtual properties each time, so subclass overrides
            // take effect.
            MoveNextCommand = new RelayCommand(MoveToNextPage, () => CanMoveToNextPage);
            MovePreviousCommand = new RelayCommand(MoveToPrevoiusPage, () => CanMoveToPrevoiusPage);
            CancelCommand = new RelayCommand(() => Cancel(), CanCancel);

            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = string.Empty;
        }

        public virtual void Cancel()
        {
            if (CanCancel())
            {
                CleanUp();
                OnWizardClose();
            }
        }

      
        public ObservableCollection<IWizardPage> Pages { get; private set; }

        public IWizardPage CurrentPage
        {
            get
            {
                return _currentPage;
            }
            protected set
            {
                // Only a real change notifies; NextButtonCaption and IsOnLastPage are raised too
                // because both derive from the current page.
                if (value != _currentPage)
                {
                    _currentPage = value;

                    RaisePropertyChanged("CurrentPage");
                    RaisePropertyChanged("NextButtonCaption");
                    RaisePropertyChanged("IsOnLastPage");
                }
            }
        }

        public virtual string NextButtonCaption
        {
            get
            {
                string nextButtonTranslationTag = string.Empty;
                string nextButtonDefaultText = string.Empty;

                // Last page after success shows Close, last page otherwise shows Finish, any other
                // page shows Next, each translated with an English default.
                if (IsOnLastPage)
                {
                    if (this.VisualState == WizardVisualState.SuccessfulFinish)
                    {
                        nextButtonTranslationTag = "Common_CloseButtonCaption";
                        nextButtonDefaultText = "Close";
                    }
                    else
                    {
                        nextButtonTranslationTag = "Common_Wizard_FinishButtonCaption";
                        nextButtonDefaultText = "Finish";
                    }
                }
                else
                {
                    nextButtonTranslationTag = "Common_Wizard_NextButtonCaption";
                    nextButtonDefaultText = "Next";
                }

                return TranslationManager.Instance.TranslateOrSetDefault(nextButtonTranslationTag, nextButtonDefaultText);
            }
        }

        public virtual bool IsOnLastPage
        {
            get
            {
                // With no current page the index is -1, and with empty Pages Count - 1 is also -1,
                // so an empty wizard counts as being on its last page.
                return CurrentPageIndex == Pages.Count - 1;
            }
        }

        public string WizardName { get; set; }

        public string TaskTitle { get; set; }

        public WizardVisualState VisualState
        {
            get
            {
                return _wizardVisualState;
            }
            set
            {
                _wizardVisualState = value;

                this.RaisePropertyChanged("VisualState");
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _notificationMessage;
            }
            set
            {
                _notificationMessage = value;

                this.RaisePropertyChanged("NotificationMessage");
            }
        }

        public string AdditionalMessage
        {
            get
            {
                return _additionalMessage;
            }
            set
            {
                _additionalMessage = value;

                this.RaisePropertyChanged("AdditionalMessage");
            }
        }

        public RelayCommand MoveNextCommand{ get; private set; }
        public ICommand MovePreviousCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public event EventHandler RequestClose;

        protected virtual bool CanMoveToNextPage
        {
            get
            {
                // Moving on needs a current page that reports itself valid and no loading in
                // progress.
                return CurrentPage != null 
                    && CurrentPage.IsValid()
                    && VisualState != WizardVisualState.LoadingData;
            }
        }

        protected virtual bool CanMoveToPrevoiusPage
        {
            get
            {
                return CurrentPage != null && CurrentPageIndex > 0;
            }
        }

        protected int CurrentPageIndex
        {
            get
            {
                if (CurrentPage == null)
                {
                    return -1;
                }
                else
                {
                    // IndexOf also gives -1 when the current page is not in Pages.
                    return Pages.IndexOf(CurrentPage);
                }
            }
        }

        protected virtual void MoveToNextPage()
        {
            try
            {
                // Rechecked because this virtual method can be called directly, not only through
                // the command.
                if (!CanMoveToNextPage)
                {
                    return;
                }

                VisualState = WizardVisualState.NotificationsHidden;

                if (CurrentPageIndex < Pages.Count - 1)
                {
                    CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;

                    // The index is read before CurrentPage is reassigned, since CurrentPageIndex
                    // is derived from CurrentPage.
                    CurrentPage = Pages[CurrentPageIndex + 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                }
                else
                {
                    // On the last page Next acts as Finish and closes the wizard.
                    OnWizardClose();
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void MoveToPrevoiusPage()
        {
            if (!CanMoveToPrevoiusPage)
            {
                return;
            }

            VisualState = WizardVisualState.NotificationsHidden;

            if (CurrentPageIndex > 0)
            {
                CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;

                CurrentPage = Pages[CurrentPageIndex - 1];
                CurrentPage.PageLocation = WizardPageLocation.Current;
            }
        }

        /// <summary>
        /// Override point for subclasses; the base only raises RequestClose.
        /// </summary>
        protected virtual void OnWizardClose()
        {
           
            CloseWizard();
        }

        protected void CloseWizard()
        {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a null invoke.
            EventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps pages 0 to fromIndex, calling CleanUp on each removed page from the end: with five
        /// pages and fromIndex 1 it removes indices 4, 3 and 2, leaving two.
        /// </summary>
        protected virtual void ClearOldWizardPages(int fromIndex)
        {
            while (Pages.Count > fromIndex + 1)
            {
                Pages[Pages.Count - 1].CleanUp();
                Pages.RemoveAt(Pages.Count - 1);
            }
        }

        /// <summary>
        /// Valid indexes run from 0 to Count, where Count appends. Example: [A, B, C] with index 1
        /// and page X becomes [A, X, B, C]. Observers of Pages see removals and additions rather
        /// than one insert, and the moved pages are not cleaned up.
        /// </summary>
        protected virtual bool InsertPageAtIndex(int index, IWizardPage page)
        {
            if (Pages.Count < index || index < 0)
            {
                return false;
            }

            List<IWizardPage> tmpList = new List<IWizardPage>();

            // save the pages after the specified index
            for (int i = index; i < Pages.Count; i++)
            {
                tmpList.Add(Pages[i]);
            }
            // delete the pages after the specified index 
            while (Pages.Count > index)
            {
                Pages.RemoveAt(Pages.Count - 1);
            }
            // add the new page at the specified index 
            Pages.Add(page);
            // add the pages after specified index one by one
            foreach (IWizardPage p in tmpList)
            {
                Pages.Add(p);
            }

            return true;

        }

        public virtual bool CanClose
        {
            get
            {
                // The owner may close at any time except while data is loading.
                return VisualState != WizardVisualState.LoadingData;
            }
        }

        protected virtual bool CanCancel()
        {
            // Cancel is also disabled after a successful finish, as well as during loading.
            return VisualState != WizardVisualState.LoadingData && VisualState != WizardVisualState.SuccessfulFinish;
        }
    }
}
