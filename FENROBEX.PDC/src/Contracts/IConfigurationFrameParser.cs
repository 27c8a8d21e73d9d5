/*
 * Frame parser contract that also raises command, configuration, header and device events, and can
 * send device commands, start or stop real-time data, and request a configuration frame.
 */
using GSF;
using GSF.PhasorProtocols;
using FENROBEX.PDC.Models;
using System;

namespace FENROBEX.PDC.Contracts
{
    public interface IConfigurationFrameParser : IFrameParser
    {
        event EventHandler<EventArgs<ICommandFrame>> ReceivedCommandFrame;
        event EventHandler<EventArgs<IConfigurationFrame>> ReceivedConfigurationFrame;
        event EventHandler<EventArgs<IHeaderFrame>> ReceivedHeaderFrame;
        event EventHandler<EventArgs<PdcDevice>> ReceivedDevice;

        void SendDeviceCommand(DeviceCommand command);
        void SendRawDeviceCommand(ushort command);
        void StopRealTimeData();
        void StartRealTimeData();
        void RequestConfigFrame();
    }
}
