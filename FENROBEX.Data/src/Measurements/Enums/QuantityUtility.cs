/*
 * Maps single parameter quantities onto composite database quantities. It also merges a parameter
 * quantity into an existing composite to give the composite that covers both. Combinations that
 * are not listed throw NotSupportedException. This includes pairing a quantity with any composite
 * here that already contains it, such as QMIN with QMIN_QAVG.
 */
using System;

namespace FENROBEX.Data.Measurements.Enums
{
    public static class QuantityUtility
    {
        /// <summary>
        /// One-to-one mapping for the four single quantities; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static CompositeQuantityEnum ConvertParameterQuantityToDBQuantity(QuantityEnum paramQuantity)
        {
            switch (paramQuantity)
            {
                case QuantityEnum.QMIN:
                    return CompositeQuantityEnum.QMIN;
                case QuantityEnum.QMAX:
                    return CompositeQuantityEnum.QMAX;
                case QuantityEnum.QAVG:
                    return CompositeQuantityEnum.QAVG;
                case QuantityEnum.QSAMPLE:
                    return CompositeQuantityEnum.QSAMPLE;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// dbQunaity is the existing composite and paramQuantity is the quantity being added. For
        /// example, QMAX plus QMIN gives QMIN_QMAX, and QMIN_QMAX plus QAVG gives QMIN_QMAX_QAVG.
        /// </summary>
        public static CompositeQuantityEnum ConvertParameterQuantityAndDBQuantityToDBQuantity(CompositeQuantityEnum dbQunaity, QuantityEnum paramQuantity)
        {
            switch (paramQuantity)
            {
                // Composites that already contain QMIN, or that contain QSAMPLE, fall through to
                // default and throw.
                case QuantityEnum.QMIN:
                    {
                        switch (dbQunaity)
                        {
                            case CompositeQuantityEnum.QMAX:
                                return CompositeQuantityEnum.QMIN_QMAX;
                            case CompositeQuantityEnum.QAVG:
                                return CompositeQuantityEnum.QMIN_QAVG;
                            case CompositeQuantityEnum.QMAX_QAVG:
                                return CompositeQuantityEnum.QMIN_QMAX_QAVG;
                            default:
                                throw new NotSupportedException();
                        }
                    }

                // Mirrors the QMIN case with min and max swapped. Composites containing QMAX or
                // QSAMPLE throw.
                case QuantityEnum.QMAX:
                    {
                        switch (dbQunaity)
                        {
                            case CompositeQuantityEnum.QMIN:
                                return CompositeQuantityEnum.QMIN_QMAX;
                            case CompositeQuantityEnum.QAVG:
                                return CompositeQuantityEnum.QMAX_QAVG;
                            case CompositeQuantityEnum.QMIN_QAVG:
                                return CompositeQuantityEnum.QMIN_QMAX_QAVG;
                            default:
                                throw new NotSupportedException();
                        }
                    }

                // Of the composites holding a sample, only QSAMPLE and QSAMPLE_QMIN_QMAX are
                // accepted here. Any composite that already has QAVG throws.
                case QuantityEnum.QAVG:
                    {
                        switch (dbQunaity)
                        {
                            case CompositeQuantityEnum.QSAMPLE:
                                return CompositeQuantityEnum.QSAMPLE_QAVG;
                            case CompositeQuantityEnum.QMAX:
                                return CompositeQuantityEnum.QMAX_QAVG;
                            case CompositeQuantityEnum.QMIN:
                                return CompositeQuantityEnum.QMIN_QAVG;
                            case CompositeQuantityEnum.QMIN_QMAX:
                                return CompositeQuantityEnum.QMIN_QMAX_QAVG;
                            case CompositeQuantityEnum.QSAMPLE_QMIN_QMAX:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX_QAVG;
                            default:
                                throw new NotSupportedException();
                        }
                    }

                // Every result here is QSAMPLE_QAVG, QSAMPLE_QMIN_QMAX or QSAMPLE_QMIN_QMAX_QAVG,
                // so a lone QMIN or QMAX both become QSAMPLE_QMIN_QMAX. Composites that already
                // hold QSAMPLE throw.
                case QuantityEnum.QSAMPLE:
                    {
                        switch (dbQunaity)
                        {
                            case CompositeQuantityEnum.QMAX:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX;
                            case CompositeQuantityEnum.QMIN:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX;
                            case CompositeQuantityEnum.QAVG:
                                return CompositeQuantityEnum.QSAMPLE_QAVG;
                            case CompositeQuantityEnum.QMIN_QMAX:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX;
                            case CompositeQuantityEnum.QMIN_QAVG:
                                return CompositeQuantityEnum.QSAMPLE_QAVG;
                            case CompositeQuantityEnum.QMAX_QAVG:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX;
                            // QMIN_QMAX_QAVG with a sample keeps all of its quantities.
                            case CompositeQuantityEnum.QMIN_QMAX_QAVG:
                                return CompositeQuantityEnum.QSAMPLE_QMIN_QMAX_QAVG;
                            default:
                                throw new NotSupportedException();
                        }
                    }

                // Any quantity other than the four handled ones throws, whatever dbQunaity is.
                default:
                    throw new NotSupportedException();
            } 
        }
    }
}
