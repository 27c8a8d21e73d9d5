using System;
using System.Text.RegularExpressions;
using FENROBEX.Translator;

namespace FENROBEX.Data.Common
{
    public static class ValidateUtils
    {
        #region consts
        /// <summary>
        /// These strings are public static and writable, so a change made anywhere affects every
        /// caller.
        /// </summary>
        public static string SPECIAL_CHARACTERS = "%!@#$%^&*()?/>.<,:;'|}]{[~`+=";
        public static string SPECIAL_CHARACTERS_WITH_SLASH = "%!@#$%^&*()?/>.<,:;'\\|}]{[~`+=";
        public static string SPECIAL_CHARACTERS_WITHOUT_URL_SLASH_AND_DOT = "%!@#$%^&*()?/><,:;'|}]{[~`+=";

        /// <summary>
        /// Requires a lower case letter, an upper case letter, a digit, any other character, and at
        /// least 8 characters.
        /// </summary>
        public static string MATCH_REGEX_PASWORD_VALIDATION = "^(?=.*[a-z])(?=.*[A-Z])(?=.*\\d)(?=.*[^\\da-zA-Z]).{8,}$";
        public static string SPECIAL_CHARACHTERS_FOR_PASSWORD = "!@#$%^&*()_-+";

        /*
         * Attention! All keyboard seqences inside are regular expresions, so do not copy&paste this array for other purposes
         * if you want different ones, add only 3-char sequences and keep those 2-chars able to copy&paste into an another 3-char one
         * */
        public static string[] KEYBOARD_LETTERS_SEQUENCE = new String[] { "qwe", "wer", "ert", "rty", "tyu", "yui", "uio", "iop",
                                                                         "asd", "sdf", "dfg", "fgh", "ghj", "hjk", "jkl", "kl;", "l;'", ";'\\\\",
                                                                         "zxc", "xcv", "cvb", "vbn", "bnm", "nm,", "m,\\.", ",\\./",
                                                                         "123", "234", "345", "456", "567", "678", "789", "890", "90-", "0-=",
                                                                         "!@\\#", "@\\#\\$", "\\#\\$%", "\\$%\\^", "%\\^&", "\\^&\\*", "&\\*\\(", "\\*\\(\\)", "\\(\\)_", "\\)_\\+"}; 
        #endregion

        #region api

        /// <summary>
        /// Validates a password
        /// </summary>
        /// <param name="password">The password to validate</param>
        /// <param name="errorMessage">if in invalid, filled when return false</param>
        /// <returns>true iff valid</returns>
        public static bool ValidatePassword(string password, out bool tooShort, out string errorMessage)
        {
            errorMessage = String.Empty;
            tooShort = false;
            if (password.Length < 8)
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserPasswordPattern_LengthPasswordNotValid", "The length of the password will be at least eight (8) characters.");
                tooShort = true;
                return false;
            }

            uint categoryCount = 0;
            // Password SHOULD contain three of following:
            // 1) Upper case Roman letters
            if (Regex.IsMatch(password, "[A-Z]")) { categoryCount++; }
            // 2) Lower case Roman letters
            if (Regex.IsMatch(password, "[a-z]")) { categoryCount++; }
            // 3) Digits (0-9)
            if (Regex.IsMatch(password, @"(?=.*\d)")) { categoryCount++; }
            // 4) At least one special character (such as, !, @ , #, $, %, ^, &, *, (, ), _, -, and " + ") 
            if (ValidateUtils.HasSpecialCharacters(password, SPECIAL_CHARACHTERS_FOR_PASSWORD)) { categoryCount++; }
            if (categoryCount < 3)
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddUserDialog_UserPasswordPattern_PasswordPatternNotValid", "The password will contain at least 3 of the following 4 categories : 1)Lower case Roman letters 2)Upper case Roman letters" +
                                                                                            "3)At least one special character {0} 4)Digits (0-9)");
                // The {0} placeholder, in the default text and in any translation, is filled with
                // the special character list.
                errorMessage = String.Format(errorMessage, SPECIAL_CHARACHTERS_FOR_PASSWORD);
                return false;
            }

            return true;
        }

        public static bool HasSpecialCharacters(string str, string specialCharacters)
        {
            var chars = specialCharacters.ToCharArray();

            if (str.IndexOfAny(chars) == -1)
                return false;

            return true;
        }
        #endregion
    }
}
