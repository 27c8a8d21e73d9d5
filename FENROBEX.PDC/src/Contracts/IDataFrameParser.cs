/*
 * Frame parser contract that raises an event for each parsed data frame and for each batch of new
 * measurements.
 */
using GSF;
using GSF.PhasorProtocols;
using GSF.TimeSeries;
using System;
using System.Collections.Generic;

namespace FENROBEX.PDC.Contracts
{
    public interface IDataFrameParser : IFrameParser
    {
        event EventHandler<EventArgs<IDataFrame>> ReceivedDataFrame;
        event EventHandler<EventArgs<IEnumerable<IMeasurement>>> NewMeasurements;
    }
}
