/*
 * Name-entry dialog that accepts a name only when it is non-empty and not already in a supplied
 * list, compared case-insensitively. Every text change reruns the validation, which shows the
 * error tooltip and disables Save when a name is rejected. Save copies the text into NameToSave
 * and sets IsForSave before closing, while Cancel clears IsForSave, so after closing, IsForSave
 * tells whether NameToSave holds the entered name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for SaveDialog.xaml
    /// </summary>
    public partial class SaveNameDialog
    {
        #region Members
        /// <summary>
        /// Names to reject; when null, only the empty-name check applies.
        /// </summary>
        private List<string> _listOfNames;
        #endregion

        public bool IsForSave { get; private set; }
        public string NameToSave { get; set; }

        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="listOfNames">A list of names that should be excluded.</param>
        public SaveNameDialog(List<string> listOfNames)
        {
            InitializeComponent();

            _listOfNames = listOfNames;
            ErrorMessageToolTip.Visibility = Visibility.Collapsed;
            IsForSave = false;
            // Save stays disabled until the TextChanged handler validates a name, because this
            // constructor does not run that check itself.
            SaveButton.IsEnabled = false;
        }
        /// <summary>
        /// Constructor with specified name
        /// </summary>
        /// <param name="fileName">The given name.</param>
        public SaveNameDialog( string title, List<string> listOfNames, string fileName = "")
        {
            InitializeComponent();

            _listOfNames = listOfNames;
            Title = title;
            TextBoxName.Text = fileName;
            ErrorMessageToolTip.Visibility = Visibility.Collapsed;

            TextBlockLable.Text = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Name", "Name") + ":"; 

            // Validates the prefilled name once; the handler ignores its arguments, so null is
            // fine. An empty fileName, or one already in the list, shows the error and disables
            // Save.
            TextBoxName_TextChanged(null, null);

            IsForSave = false;
        }
        #endregion

        #region Methods
        private void SaveToTemplate(object sender, RoutedEventArgs e)
        {
            IsForSave = true;            
            NameToSave = TextBoxName.Text;
            this.Close();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            IsForSave = false;
            this.Close();
        }

        private void TextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an exactly empty string counts as empty, so a name of spaces alone passes this
            // check.
            if (TextBoxName.Text == string.Empty)
            {
                ErrorMessageToolTip.Visibility = Visibility.Visible;
                SaveButton.IsEnabled = false;
            }
            else
            {
                // Lower-casing both sides makes the match case-insensitive: if the list holds
                // "Summer", typing "SUMMER" is rejected.
                if (_listOfNames != null && _listOfNames.Any(confName => confName.ToLower() == TextBoxName.Text.ToLower()))
                {
                    ErrorMessageToolTip.Visibility = Visibility.Visible;
                    SaveButton.IsEnabled = false;
                }
                else
                {
                    ErrorMessageToolTip.Visibility = Visibility.Collapsed;
                    SaveButton.IsEnabled = true;
                }
            }
        }
        #endregion
    }
}
