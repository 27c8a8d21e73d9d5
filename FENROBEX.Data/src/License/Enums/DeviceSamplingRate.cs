/*
 * Uint samples-per-cycle options whose numeric value is the count itself, e.g.
 * (uint)SamplesPerCycle512 is 512; the Description holds the same number as text.
 */
using System.ComponentModel;

namespace FENROBEX.Data.License.Enums
{
    public enum DeviceSamplingRate : uint
    {
        [Description("128")]
        SamplesPerCycle128 = 128,
        [Description("256")]
        SamplesPerCycle256 = 256,
        [Description("512")]
        SamplesPerCycle512 = 512,
        [Description("1024")]
        SamplesPerCycle1024 = 1024
    }
}
