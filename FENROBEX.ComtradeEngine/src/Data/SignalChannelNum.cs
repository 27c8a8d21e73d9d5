/*
 * Pairs a PQZDateTime start with an unsigned ChannelNum; the parameterless constructor leaves
 * StartTime at its type's default and ChannelNum at 0.
 */
using TelroLor;

namespace FENROBEX.ComtradeEngine.Data
{
    class SignalChannelNum
    {
        public PQZDateTime StartTime { get; set; }
        public uint ChannelNum { get; set; }

        public SignalChannelNum()
        {}

        public SignalChannelNum(PQZDateTime startTime, uint channelNum)
        {
            StartTime = startTime;
            ChannelNum = channelNum;
        }
    }
}
