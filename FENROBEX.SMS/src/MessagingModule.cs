/*
 * Wraps an mCore SMS component so that text messages can be sent through a serial modem shared by
 * the whole process. The local enums hold serial settings whose numbers are cast straight into the
 * component's own settings, except flow control, which is mapped case by case. The Send overload
 * that takes properties locks the module, compares the requested settings with those in the
 * component, and disconnects, reapplies and reconnects when any differ or the port is closed. It
 * then calls the plain Send, which strips a few HTML tags and returns the component's answer, or
 * null when no connection is open.
 */
using System;
using System.Linq;

using mCore;

namespace FENROBEX.SMS
{
    #region Enumerated Types

    public enum BaudRate
    {
        /// <summary>
        /// Each member's value is the rate itself, so the BaudRate property casts it into the
        /// component unchanged.
        /// </summary>
        BaudRate_110 = 110,
        BaudRate_300 = 300,
        BaudRate_1200 = 1200,
        BaudRate_2400 = 2400,
        BaudRate_4800 = 4800,
        BaudRate_9600 = 9600,
        BaudRate_14400 = 14400,
        BaudRate_19200 = 19200,
        BaudRate_38400 = 38400,
        BaudRate_57600 = 57600,
        BaudRate_115200 = 115200,
        BaudRate_230400 = 230400,
        BaudRate_460800 = 460800,
        BaudRate_921600 = 921600
    }

    public enum FlowControl
    {
        /// <summary>
        /// Mapped by name in the FlowControl property, not cast, so these numbers need not match
        /// the component's.
        /// </summary>
        None = 0,
        Hardware = 1,
        Xon_Xoff = 2
    }

    public enum DataBits
    {
        /// <summary>
        /// Values equal the bit count and pass through a plain cast in the DataBits property.
        /// </summary>
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8
    }

    public enum Parity
    {
        /// <summary>
        /// The numbers match System.IO.Ports.Parity, which lets the properties overload of Send
        /// cast the port setting straight to this type.
        /// </summary>
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4
    }

    public enum StopBits
    {
        One = 1,
        Two = 2,
        /// <summary>
        /// OnePointFive is 3, not 1.5; Send maps System.IO.Ports.StopBits onto these names before
        /// comparing.
        /// </summary>
        OnePointFive = 3
    }

    #endregion

    public interface IMessagingModule
    {
        /// <summary>
        /// Only the plain send is here; the overload that opens the port from properties is reached
        /// through the class.
        /// </summary>
        string Send(string phone, string text, bool isAlert);
        bool Connect();
        void Disconnect();
    }

    /// <summary>
    /// The serial settings of the modem a message is sent through.
    /// </summary>
    public class MessagingModuleProperties
    {
        public MessagingModuleProperties(string portName, BaudRate baudRate, DataBits dataBits, System.IO.Ports.Parity parity,
            System.IO.Ports.StopBits stopBits, FlowControl flowControl, bool readResponse)
        {
            PortName = portName;
            BaudRate = baudRate;
            DataBits = dataBits;
            Parity = parity;
            StopBits = stopBits;
            FlowControl = flowControl;
            ReadResponse = readResponse;
        }

        public string PortName { get; private set; }
        public BaudRate BaudRate { get; private set; }
        public DataBits DataBits { get; private set; }
        public System.IO.Ports.Parity Parity { get; private set; }
        public System.IO.Ports.StopBits StopBits { get; private set; }
        public FlowControl FlowControl { get; private set; }

        /// <summary>
        /// Whether Send returns the modem's answer (the message reference).
        /// </summary>
        public bool ReadResponse { get; private set; }
    }

    public class MessagingModule : IMessagingModule
    {
        /// <summary>
        /// Lazy builds the module on first read of Instance, and its default mode lets only one
        /// thread run the constructor.
        /// </summary>
        private static readonly Lazy<MessagingModule> _instance = new Lazy<MessagingModule>(() => new MessagingModule());

        private mCore.SMS _SMSModule;

        /// <summary>
        /// The one modem module of the process, shared by all senders.
        /// </summary>
        public static MessagingModule Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// The constructor is public, so code may still create further modules, each with its own
        /// component.
        /// </summary>
        public MessagingModule()
        {
            // The licence is set on the component right after creation, before any Connect call.
            _SMSModule = new mCore.SMS();
            _SMSModule.License().Company = "DORRATOR";
            _SMSModule.License().LicenseType = "LITE-DISTRIBUTION";
            _SMSModule.License().Key = "YOUR-LICENSE-KEY";
        }

        public string Send(string phone, string text, bool isAlert)
        {
            // text must not be null, since ClearHTMLTags calls Contains on it before the
            // connection is checked.
            text = ClearHTMLTags(text);

            if (_SMSModule.IsConnected)
            {
                return _SMSModule.SendSMS(phone, text, isAlert);
            }

            // A closed port gives null rather than an exception; only the properties overload
            // throws when the modem can't be reached.
            return null;
        }

        /// <summary>
        /// Sends through the modem the properties describe: the port is opened with them first when
        /// it is closed or set otherwise. A modem that can't be reached throws MessagingException.
        /// </summary>
        public string Send(string phone, string text, bool isAlert, MessagingModuleProperties properties)
        {
            // The lock holds the settings check, reconnect and send together, so two callers can't
            // change the port under each other.
            lock (this)
            {
                // StopBits.Two and OnePointFive keep their names; every other value, None
                // included, becomes One.
                StopBits stopBits = properties.StopBits == System.IO.Ports.StopBits.Two ? StopBits.Two
                    : properties.StopBits == System.IO.Ports.StopBits.OnePointFive ? StopBits.OnePointFive : StopBits.One;

                // Each getter reads the live component, so a port left open with matching settings
                // is reused without reconnecting.
                if (!_SMSModule.IsConnected || Port != properties.PortName || BaudRate != properties.BaudRate || DataBits != properties.DataBits
                    || Parity != (Parity)properties.Parity || StopBits != stopBits || FlowControl != properties.FlowControl)
                {
                    // The port is closed before the new settings are applied, so Connect opens it
                    // with them.
                    Disconnect();
                    Port = properties.PortName;
                    BaudRate = properties.BaudRate;
                    DataBits = properties.DataBits;
                    Parity = (Parity)properties.Parity;
                    StopBits = stopBits;
                    FlowControl = properties.FlowControl;

                    if (!Connect())
                        throw new MessagingException("Could not connect to the modem on " + properties.PortName);
                }

                // The plain overload rechecks IsConnected, so a link lost after this check returns
                // null instead of throwing.
                string response = Send(phone, text, isAlert);
                // When ReadResponse is false the message is still sent; only the answer is
                // dropped.
                return properties.ReadResponse ? response : null;
            }
        }

        public bool Connect()
        {
            bool connected = false;

            try
            {
                // Only GeneralException is turned into false; any other exception from the
                // component reaches the caller.
                connected = _SMSModule.Connect();
            }
            catch (GeneralException)
            {
                connected = false;
            }

            return connected;
        }

        public void Disconnect()
        {
            // Checking IsConnected first lets Send call this even when no port is open.
            if (_SMSModule.IsConnected)
                _SMSModule.Disconnect();
        }

        public string Port
        {
            get { return _SMSModule.Port; }
            set { _SMSModule.Port = value; }
        }

        public BaudRate BaudRate
        {
            // These casts pass the number through unchanged, so the local enum values must line up
            // with the component's.
            get { return (BaudRate)_SMSModule.BaudRate; }
            set { _SMSModule.BaudRate = (mCore.BaudRate)value; }
        }

        public DataBits DataBits
        {
            get { return (DataBits)_SMSModule.DataBits; }
            set { _SMSModule.DataBits = (mCore.DataBits)value; }
        }

        public Parity Parity
        {
            get { return (Parity)_SMSModule.Parity; }
            set { _SMSModule.Parity = (mCore.Parity)value; }
        }

        public StopBits StopBits
        {
            get { return (StopBits)_SMSModule.StopBits; }
            set { _SMSModule.StopBits = (mCore.StopBits)value; }
        }

        public FENROBEX.SMS.FlowControl FlowControl
        {
            get
            {
                switch (_SMSModule.FlowControl)
                {
                    case mCore.FlowControl.None:
                        return FENROBEX.SMS.FlowControl.None;
                    case mCore.FlowControl.Hardware:
                        return FENROBEX.SMS.FlowControl.Hardware;
                    case mCore.FlowControl.XonXoff:
                        return FENROBEX.SMS.FlowControl.Xon_Xoff;
                    default:
                        // A component value with no local counterpart throws NotSupportedException
                        // instead of returning a wrong setting.
                        throw new NotSupportedException();
                }
            }
            set
            {
                switch (value)
                {
                    case FENROBEX.SMS.FlowControl.None:
                        _SMSModule.FlowControl = mCore.FlowControl.None;
                        break;
                    case FENROBEX.SMS.FlowControl.Xon_Xoff:
                        _SMSModule.FlowControl = mCore.FlowControl.XonXoff;
                        break;
                    case FENROBEX.SMS.FlowControl.Hardware:
                        _SMSModule.FlowControl = mCore.FlowControl.Hardware;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public bool DisableCheckPIN
        {
            get { return _SMSModule.DisableCheckPIN; }
            set { _SMSModule.DisableCheckPIN = value; }
        }

        private string ClearHTMLTags(string text)
        {
            // Only these exact lowercase tags are removed; for example "<h3>Alarm</h3>Tank<br>"
            // becomes "AlarmTank", while "<BR>" or "<p>" stay in the text.
            if (text.Contains("<br>"))
                text = text.Replace("<br>", "");
            if (text.Contains("<h3>"))
                text = text.Replace("<h3>", "");
            if (text.Contains("</h3>"))
                text = text.Replace("</h3>", "");

            return text;
        }

        #region Exception Handling

        /// <summary>
        /// Nested in MessagingModule, so callers catch it as MessagingModule.MessagingException;
        /// the properties overload of Send throws it when Connect fails.
        /// </summary>
        public class MessagingException : Exception
        {
            public MessagingException()
                : base()
            {
            }

            public MessagingException(string msg)
                : base(msg)
            {
            }

            public MessagingException(string msg, Exception innerException)
                : base(msg, innerException)
            {
            }
        }

        #endregion
    }
}
