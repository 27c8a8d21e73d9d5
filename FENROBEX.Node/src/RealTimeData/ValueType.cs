/*
 * Enumerates value encodings, from short integers through strings to file times, in declaration
 * order.
 */
using System;

namespace FENROBEX.Node.RealTimeData
{
    enum ValueType
    {
        ShortInt,
        Int,
        Bigint,
        Float,
        Double,
        String,
        FileTime
    }
}
