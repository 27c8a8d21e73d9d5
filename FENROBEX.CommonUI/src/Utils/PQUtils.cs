/*
 * Turns a power-quality event's tags into one comma-separated text of their descriptions. When the
 * Multiple tag appears alongside other tags, it is dropped from the output. Swell, sag and
 * interruption tags are then shown with their multi-phase descriptions instead.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.CommonUI.Utils
{
    public static class PQUtils
    {
        public static string ConvertPhasesToString(this PQEvent pqevent)
        {
            var sb = new StringBuilder();
            {
                var hashset = pqevent.GetTags();
                bool isMultiPhase = false;
                // Multiple on its own (Count 1) does not switch to multi-phase mode and is printed
                // as its own description. For example, {Multiple, SAG} gives only the
                // MultiPhaseSag description.
                if (hashset.Contains(TagConfigEnum.Multiple) && hashset.Count > 1)
                {
                    isMultiPhase = true;
                    hashset.Remove(TagConfigEnum.Multiple);
                }
                // Output order follows the set's enumeration order, and each description is
                // followed by a comma.
                foreach (var phase in hashset)
                {
                    if (isMultiPhase)
                    {
                        switch (phase)
                        {
                            case TagConfigEnum.SWELL:
                                {
                                    sb.Append(TagConfigEnum.MultiPhaseSwell.Description());
                                    break;
                                }
                            case TagConfigEnum.SAG:
                                {
                                    sb.Append(TagConfigEnum.MultiPhaseSag.Description());
                                    break;
                                }
                            case TagConfigEnum.INTERRUPTION:
                                {
                                    sb.Append(TagConfigEnum.MultiPhaseInterruption.Description());
                                    break;
                                }
                            default:
                                {
                                    sb.Append(phase.Description());
                                    break;
                                }

                        }
                    }
                    else
                    {
                        sb.Append(phase.Description());
                    }
                    sb.Append(',');
                }
                // Drops the trailing comma; an empty tag set yields an empty string.
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
            }
            return sb.ToString();
        }
    }
}
