// Stand-in for mCore, the outside SMS library (not served by any registry) that drives a GSM
// modem on a serial port. It does the work with the framework's SerialPort and the standard
// GSM AT commands (text mode). The licence fields are only kept: this stand-in knows no licence
// scheme and makes no key.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace mCore
{
    public enum BaudRate
    {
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

    public enum DataBits { Four = 4, Five = 5, Six = 6, Seven = 7, Eight = 8 }

    public enum Parity { None = 0, Odd = 1, Even = 2, Mark = 3, Space = 4 }

    public enum StopBits { One = 1, Two = 2, OnePointFive = 3 }

    public enum FlowControl { None, Hardware, XonXoff }

    public class License
    {
        public string Company { get; set; }
        public string LicenseType { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// Any failure of the modem or of its port.
    /// </summary>
    public class GeneralException : Exception
    {
        public GeneralException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class SMS
    {
        private const int TIMEOUT = 10000;
        private readonly License _license = new License();
        private SerialPort _port;

        public string Port { get; set; } = "COM1";
        public BaudRate BaudRate { get; set; } = BaudRate.BaudRate_9600;
        public DataBits DataBits { get; set; } = DataBits.Eight;
        public Parity Parity { get; set; } = Parity.None;
        public StopBits StopBits { get; set; } = StopBits.One;
        public FlowControl FlowControl { get; set; } = FlowControl.None;
        public bool DisableCheckPIN { get; set; }

        public License License()
        {
            return _license;
        }

        public bool IsConnected
        {
            get { return _port != null && _port.IsOpen; }
        }

        /// <summary>
        /// Opens the port and checks that a modem answers (and, unless DisableCheckPIN, that its
        /// SIM is ready).
        /// </summary>
        public bool Connect()
        {
            try
            {
                _port = new SerialPort(Port, (int)BaudRate, (System.IO.Ports.Parity)Parity, (int)DataBits,
                    StopBits == StopBits.Two ? System.IO.Ports.StopBits.Two : StopBits == StopBits.OnePointFive ? System.IO.Ports.StopBits.OnePointFive : System.IO.Ports.StopBits.One);
                _port.Handshake = FlowControl == FlowControl.Hardware ? Handshake.RequestToSend : FlowControl == FlowControl.XonXoff ? Handshake.XOnXOff : Handshake.None;
                _port.ReadTimeout = TIMEOUT;
                _port.WriteTimeout = TIMEOUT;
                _port.Open();
                Command("AT", "OK");
                if (!DisableCheckPIN && !Command("AT+CPIN?", "OK").Contains("READY"))
                    throw new GeneralException("The SIM card is not ready (PIN required)");
                return true;
            }
            catch (Exception ex)
            {
                Disconnect();
                throw ex as GeneralException ?? new GeneralException(ex.Message, ex);
            }
        }

        public void Disconnect()
        {
            if (_port != null)
                _port.Close();
            _port = null;
        }

        /// <summary>
        /// Sends a text message; an alert goes as a flash message (class 0). Returns the message
        /// reference the modem gives.
        /// </summary>
        public string SendSMS(string phone, string text, bool isAlert)
        {
            try
            {
                Command("AT+CMGF=1", "OK");
                Command(isAlert ? "AT+CSMP=17,167,0,16" : "AT+CSMP=17,167,0,0", "OK");
                Command("AT+CMGS=\"" + phone + "\"", ">");
                _port.Write(text + "\x1A");
                string answer = ReadUntil("OK");
                int reference = answer.IndexOf("+CMGS:", StringComparison.Ordinal);
                return reference < 0 ? string.Empty : answer.Substring(reference + 6).Split('\r', '\n')[0].Trim();
            }
            catch (Exception ex)
            {
                throw ex as GeneralException ?? new GeneralException(ex.Message, ex);
            }
        }

        private string Command(string command, string expected)
        {
            _port.DiscardInBuffer();
            _port.Write(command + "\r");
            return ReadUntil(expected);
        }

        private string ReadUntil(string expected)
        {
            StringBuilder answer = new StringBuilder();
            DateTime end = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
            while (DateTime.UtcNow < end)
            {
                if (_port.BytesToRead > 0)
                    answer.Append(_port.ReadExisting());
                else
                    Thread.Sleep(50);
                string text = answer.ToString();
                if (text.Contains(expected))
                    return text;
                if (text.Contains("ERROR"))
                    throw new GeneralException("The modem answered: " + text.Trim());
            }
            throw new GeneralException("The modem did not answer in time");
        }
    }
}
