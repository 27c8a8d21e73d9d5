using System;
using FENROBEX.Translator;
using System.ComponentModel;

namespace FENROBEX.CommonTask.ControlTaskData
{
    /// <summary>
    /// Digital Task Messages . data class for the Add Task wizard to hold the results
    /// </summary>
    public class DigitalTaskMessages : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Messages and Data Validation related
        /// <summary>
        /// wrong message length message
        /// </summary>
        private readonly string MAX_CHARS_ALLOWED_SMS_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_LimitSMSLength", "Message's length is limitted to 300 chars.");
        /// <summary>
        /// limit the length of messages for SMS
        /// </summary>
        private const int MAX_MESSAGE_LENGTH = 300;
        /// <summary>
        /// holds the chnnel number that the user chose
        /// </summary>
        private uint channelNumber = 0;
        /// <summary>
        /// holds the channel name that the user chose
        /// </summary>
        private string channelName;
        /// <summary>
        /// holds the message that should be sent the server when the digital input is ON
        /// </summary>
        private string onMessage;
        /// <summary>
        /// holds the message that should be sent the server when the digital input is OFF
        /// </summary>
        private string offMessage;
        /// <summary>
        /// error message can spit from validation
        /// </summary>
        private string errorMessage;
        /// <summary>
        /// Event that being by errors in the messages
        /// </summary>
        public event ErrorMessageEventHandler ErrorMessage_Occured;
        /// <summary>
        /// hold the error message, if there is any
        /// </summary>
        public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// ctor for the max values for the class
        /// </summary>
        public DigitalTaskMessages(uint num, string name, string messageOn, string messageOff)
        {
            // Each setter raises PropertyChanged during construction; this works because the field
            // initializer has already given the event an empty handler.
            ChannelNumber = num;
            ChannelName = name;
            OnMessage = messageOn;
            OffMessage = messageOff;
        }
        #endregion

        #region Properties
        /// <summary>
        /// holds the chnnel number that the user chose
        /// </summary>
        public uint ChannelNumber
        {
            get { return channelNumber; }
            set
            {
                channelNumber = value;
                // Raised on every assignment, even when the value does not change.
                PropertyChanged(this, new PropertyChangedEventArgs("ChannelNumber"));
            }
        }
        /// <summary>
        /// holds the channel name that the user chose
        /// </summary>
        public string ChannelName
        {
            get { return channelName; }
            set
            {
                channelName = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ChannelName"));
            }
        }
        /// <summary>
        /// holds the message that should be sent the server when the digital input is ON
        /// </summary>
        public string OnMessage
        {
            get { return onMessage; }
            set
            {
                onMessage = value;
                PropertyChanged(this, new PropertyChangedEventArgs("OnMessage"));
            }
        }
        /// <summary>
        /// holds the message that should be sent the server when the digital input is OFF
        /// </summary>
        public string OffMessage
        {
            get { return offMessage; }
            set
            {
                offMessage = value;
                PropertyChanged(this, new PropertyChangedEventArgs("OffMessage"));
            }
        }
        #endregion
        #region INotifyPropertyChanged members
        /// <summary>
        /// event for WPF application
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion
        #region IDataErrorInfo members
        /// <summary>
        /// Represents the current validation error, or null if there is no error
        /// </summary>
        public string Error
        {
            // Always null, so the only errors reported come from the per-property indexer.
            get { return null; }
        }
        /// <summary>
        /// Gets the error message for the property with the given name
        /// </summary>
        /// <param name="propertyName">property to check validation for</param>
        /// <returns>error string, or "" if no errors and check whether the property can/should be validated</returns>
        public string this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }
        // list of the names of the properties that should be validated
        private static readonly string[] PropertiesToValidate = new string[] { "OnMessage", "OffMessage" };
        /// <summary>
        /// Returns null when there is no error; WPF treats null as valid.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            // Names not in PropertiesToValidate report no error and do not raise
            // ErrorMessage_Occured.
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;
            string error = null;
            switch (propertyName)
            {
                case "OnMessage":
                    error = ValidateMessageLength(OnMessage);
                    break;
                case "OffMessage":
                    error = ValidateMessageLength(OffMessage);
                    break;
            }
            // Without subscribers the stored ErrorMessage keeps its old value. With subscribers it
            // is overwritten on every check, so a valid message clears an earlier error and the
            // event still fires.
            if (ErrorMessage_Occured != null)
            {
                errorMessage = error;
                ErrorMessage_Occured(this, new EventArgs());
            }
            return error;
        }
        private string ValidateMessageLength(string Message)
        {
            // The limit is inclusive: a 300-character message passes, and a 301-character one gets
            // the translated SMS length error.
            if (Message.Length > MAX_MESSAGE_LENGTH)
                return MAX_CHARS_ALLOWED_SMS_ERROR_MESSAGE;
            return null;
        }
        #endregion
        #region Event handler
        /// <summary>
        /// delegate to be used with the event to notify for data errors to the CONTROLLER
        /// </summary>
        public delegate void ErrorMessageEventHandler(object sender, EventArgs e);
        #endregion

    }
}
