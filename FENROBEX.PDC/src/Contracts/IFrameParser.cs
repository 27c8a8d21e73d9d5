/*
 * Declares a three-level logging contract and the shared contract for phasor frame parsers. A
 * parser is initialized from a connection string and then started and stopped. While it runs, it
 * reports frames, buffer images, parsing errors and connection changes through events, exposes
 * queue sizes and connection state, and accepts raw bytes through Write. The configuration frame,
 * device id, protocol and checksum settings can be set, so a caller can tune how frames are
 * parsed.
 */
using GSF;
using GSF.PhasorProtocols;
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.PDC.Contracts
{
    public interface ILogger
    {
        void LogInfo(string message);
        void LogError(string message);
        void LogWarning(string message);
    }

    public interface IFrameParser
    {
        event EventHandler<EventArgs<IChannelFrame>> ReceivedUndeterminedFrame;
        event EventHandler<EventArgs<FundamentalFrameType, int>> ReceivedFrameImage;
        event EventHandler<EventArgs<FundamentalFrameType, byte[], int, int>> ReceivedFrameBufferImage;
        event EventHandler ConfigurationChanged;
        event EventHandler<EventArgs<Exception>> ParsingException;
        event EventHandler BufferParsed;
        event EventHandler ConnectionAttempt;
        event EventHandler<EventArgs<Exception, int>> ConnectionException;
        event EventHandler ConnectionEstablished;
        event EventHandler ConnectionTerminated;

        int QueuedBuffers { get; }
        int QueuedOutputs { get; }
        int RedundantFramesPerPacket { get; }
        IConfigurationFrame ConfigurationFrame { get; set; }
        IConnectionParameters ConnectionParameters { get; set; }
        CheckSumValidationFrameTypes CheckSumValidationFrameTypes { get; set; }
        bool TrustHeaderLength { get; set; }
        bool Enabled { get; set; }
        bool IsInitialized { get; }
        bool IsConnected { get; }
        string ConnectionInfo { get; }
        string ConnectionString { get; set; }
        ushort DeviceId { get; set; }
        CommunicationProtocol CommunicationProtocol { get; set; }

        void Initialize(string connectionString);
        void Start();
        void Stop();
        void Write(byte[] buffer, int offset, int count);
    }
}
