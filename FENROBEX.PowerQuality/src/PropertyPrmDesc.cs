/*
 * Names parameter-description properties, numbered 0 (PrmsDescription) to 7 (Range) by position.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality
{
    public enum PropertyPrmDesc
    {
        PrmsDescription,
        PrmCode,
        PrmDesc,
        PrmDescTag,
        PrmDescData,
        PrmDisplayName,
        NominalRanges,
        Range
    } 
}
