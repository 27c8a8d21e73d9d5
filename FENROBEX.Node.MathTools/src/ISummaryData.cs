/*
 * Summary results looked up by ParameterCode, either as a single binary or summary signal or as
 * all attributes of one parameter. They can also be looked up by VoltageCurrentCode for all
 * harmonics. The interface also provides a status and a Reset.
 */
using System.Collections.Generic;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools
{
    public interface ISummaryData
    {
        BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter);
        SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter);
        List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter);
        List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter);
        List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter);

        SummaryStatus Status { get;}
        void Reset();
    }
}
