/*
 * Runs request/response exchanges over a serial port and builds the retry policy used around them.
 * Both senders reject an empty request, hold LockerRequestResponse for the whole exchange so
 * exchanges taking that lock run one at a time, open the port through OpenConnection, write the
 * request and read the reply byte by byte. One sender sizes the reply from its third byte. The
 * other reads a caller-given length and then closes the port. GetTimeoutPolicyAsync retries on
 * timeout or access errors, marking the connection lost and closing the port on the first failure.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using FENROBEX.AddOn.Views;
using Polly;
using Polly.Retry;
using FENROBEX.Data;

namespace FENROBEX.Telbetec.Gateway
{
    public partial class TelbetecConnection
    {
        private byte[] SendAndWaitResponseForLCD(string serialProduct, byte[] bufferRequest)
        {
            if (bufferRequest == null || bufferRequest.Length == 0)
                throw new ArgumentException("Request cannot be null or empty");

            List<byte> operationCodeRes = new List<byte>();

            lock (LockerRequestResponse)
            {
                OpenConnection(serialProduct, false);

                _serialPort.Write(bufferRequest, 0, bufferRequest.Length);

                byte bTemp = (byte)_serialPort.ReadByte();
                operationCodeRes.Add(bTemp);

                bTemp = (byte)_serialPort.ReadByte();
                operationCodeRes.Add(bTemp);

                bTemp = (byte)_serialPort.ReadByte();
                operationCodeRes.Add(bTemp);

                // The third byte is a count, and the whole reply is count*2+8 bytes long; for
                // example, a count of 5 gives 18 bytes.
                int no_of_bytes = bTemp * 2 + 8;
                // The post-increment test starts at 3 and performs no_of_bytes-3 more reads, so
                // the list ends with exactly no_of_bytes bytes (18 in the example).
                for (int i = 3; i++ < no_of_bytes; )
                {
                    bTemp = (byte)_serialPort.ReadByte();
                    operationCodeRes.Add(bTemp);
                }
            }
            return operationCodeRes.ToArray();
        }


        private byte[] SendAndWaitResponse(string serialProduct, byte[] bufferRequest, bool checkIsSync, int expectedLength)
        {
            if (bufferRequest == null || bufferRequest.Length == 0)
                throw new ArgumentException("Request cannot be null or empty");

            byte[] bufferResult = new byte[expectedLength];

            lock (LockerRequestResponse)
            {
                try
                {
                    OpenConnection(serialProduct, false);

                    // Discarding stale input before writing stops leftover bytes from an earlier
                    // exchange being read as this reply.
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();

                    _serialPort.Write(bufferRequest, 0, bufferRequest.Length);

                    // ReadByte blocks until a byte arrives or the read timeout fires, so a short
                    // reply throws instead of returning a partly filled buffer.
                    for (int i = 0; i < expectedLength; i++)
                        bufferResult[i] = (byte)_serialPort.ReadByte();
                }
                finally
                {
                    // Because this is in finally, the port is closed even when a read fails. The
                    // 250 ms pause runs while the lock is still held, so the next exchange waits
                    // for it.
                    _serialPort.Close();
                    Thread.Sleep(250);
                }

            }

            return bufferResult;
        }

        private AsyncPolicy GetTimeoutPolicyAsync()
        {
            // Retries up to 5 times after waits of 1, 2, 3, 4 and 5 seconds.
            var timeOutPolicyAsync = Policy.Handle<TimeoutException>().WaitAndRetryAsync(5, retry => TimeSpan.FromSeconds(retry),
                    (ex, retCount, timespan) =>
                    {
                        _isConnectionLost = true;

                        // _isPortClosing lets the baud-rate message and the close run only once,
                        // since nothing here resets it.
                        if (!_isPortClosing)
                        {
                            lock (this)
                            {
                                SendSyncBaudRateMessage();
                                _serialPort.Close();
                                Thread.Sleep(250);
                                _isPortClosing = true;
                            }
                        }
                    }
            );

            var unauthorizedAccessPolicyAsync = Policy.Handle<UnauthorizedAccessException>().WaitAndRetryAsync(5, retry => TimeSpan.FromSeconds(retry),
                    (ex, retCount, timespan) =>
                    {
                        _isConnectionLost = true;

                        if (!_isPortClosing)
                        {
                            lock (this)
                            {
                                _serialPort.Close();
                                Thread.Sleep(250);
                                _isPortClosing = true;
                            }
                        }
                    }
            );
            // The timeout policy is the outer wrapper; each exception type is retried by its own
            // policy.
            return Policy.WrapAsync(timeOutPolicyAsync, unauthorizedAccessPolicyAsync);
        }
    }
}
