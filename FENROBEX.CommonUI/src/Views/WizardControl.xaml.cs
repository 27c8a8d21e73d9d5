/*
 * Code-behind for the wizard's frame, which gives keyboard focus a fixed order through the
 * configuration area and the Back, Next and Cancel buttons. A caller passes a button, and focus
 * moves to the next enabled target after it.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.Views
{
    /// <summary>
    /// Interaction logic for Wizard.xaml
    /// </summary>
    public partial class WizardControl : UserControl
    {
        #region Constructors

        public WizardControl()
        {
            InitializeComponent();
            UseNextButtonOnEnter = true;
        }

        #endregion

        #region Properties

        public bool UseNextButtonOnEnter { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Separates the three navigation buttons from other controls; null and the configuration
        /// area both give false.
        /// </summary>
        public bool IsNavigationButton(object control)
        {
            if (control == null)
                return false;

            if (control == BackButton || control == NextButton || control == CancelButton)
                return true;

            return false;
        }

        public void NavigateToNextValidNavigateButton(Button b)
        {
            // A null button focuses the first enabled one; none of the branches below match null,
            // so nothing else happens.
            if (b == null)
            {
                NavigateToFirstValidNavigateButton();
            }

            // From Next, focus tries the configuration area, then Cancel, and falls back to Back
            // without checking whether it is enabled.
            if (b == NextButton)
            {
                if (ConfigurationArea.IsEnabled)
                {
                    ConfigurationArea.Focus();
                    return;
                }

                if (CancelButton.IsEnabled)
                {
                    CancelButton.Focus();
                    return;
                }

                BackButton.Focus();
            }
            else if (b == BackButton)
            {
                // From Back the order is Next, configuration area, Cancel; if none is enabled, no
                // focus change is made.
                if (NextButton.IsEnabled)
                {
                    NextButton.Focus();
                    return;
                }

                if (ConfigurationArea.IsEnabled)
                {
                    ConfigurationArea.Focus();
                    return;
                }

                if (CancelButton.IsEnabled)
                {
                    CancelButton.Focus();
                }
            }
            else if (b == CancelButton)
            {
                // From Cancel the order is Back, Next, then the configuration area without an
                // enabled check.
                if (BackButton.IsEnabled)
                {
                    BackButton.Focus();
                    return;
                }

                if (NextButton.IsEnabled)
                {
                    NextButton.Focus();
                    return;
                }

                ConfigurationArea.Focus();
            }
        }

        public void NavigateToFirstValidNavigateButton()
        {
            // Cancel comes first here, then Back, then Next; with all three disabled no focus
            // change is made.
            if (CancelButton.IsEnabled)
            {
                CancelButton.Focus();
                return;
            }

            if (BackButton.IsEnabled)
            {
                BackButton.Focus();
                return;
            }

            if (NextButton.IsEnabled)
            {
                NextButton.Focus();
            }
        }

        #endregion
    }
}
