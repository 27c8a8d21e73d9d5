using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Measurements.CustomParameter;

namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// Provides utilities for constructing measurement parameter names, cloning parameters,
    /// and deriving one parameter from another (for example, changing the resolution suffix
    /// or checking whether a feeder-based parameter can be composed from channel-based ones).
    /// </summary>
    public static class MeasurementParamName
    {
        /// <summary>
        /// Builds a new list of parameters where any segment that starts with <c>"IS"</c>
        /// is replaced by the provided <paramref name="intervalStr"/>.
        /// This keeps the same logical parameter while switching its time resolution.
        /// </summary>
        /// <param name="intervalStr">
        /// Short interval identifier to apply (for example a resolution token that the
        /// parameter name format expects).
        /// </param>
        /// <param name="paramList">Original list of parameters.</param>
        /// <returns>
        /// A new list of <see cref="MeasurementParameterBase"/> instances with updated names.
        /// </returns>
        public static List<MeasurementParameterBase> GetParamInAnotherResolution(string intervalStr, List<MeasurementParameterBase> paramList)
        {
            // The result has the same count and order as paramList. An empty list gives an empty
            // result.
            List<MeasurementParameterBase> newList = new List<MeasurementParameterBase>();

            for (int i = 0; i < paramList.Count; i++)
            {
                // Every '_' segment starting with "IS" is replaced, not just the first one. A
                // segment that happens to begin with "IS" would be swapped as well.
                string[] splits = paramList[i].BuidCodeFromParameter().Split('_');

                // Rebuild the code while replacing the IS segment
                StringBuilder tmpBuilder = new StringBuilder();
                for (int j = 0; j < splits.Length; j++)
                {
                    if (splits[j].StartsWith("IS") == false)
                    {
                        // Each segment is prefixed with the separator, and the leading one is
                        // stripped afterwards. Example: "A_IS10_B" with "IS60" builds "_A_IS60_B",
                        // which becomes "A_IS60_B".
                        tmpBuilder.Append("_" + splits[j]);
                    }
                    else
                    {
                        tmpBuilder.Append("_" + intervalStr);
                    }
                }
                // Split always yields at least one segment, so the builder holds at least "_" and
                // this removal cannot run past its end.
                tmpBuilder = tmpBuilder.Remove(0, 1);

                // The new parameter is rebuilt only from the code string with type REAL4. Fields
                // of the original that are not encoded in the code are not carried over.
                MeasurementParameterBase tmpParam = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(tmpBuilder.ToString(), FENROBEXType.REAL4, null, true, "");

                newList.Add(tmpParam);
            }

            return newList;
        }


        /// <summary>
        /// Returns a clone of the provided parameter but with a different
        /// <see cref="FENROBEX.Data.Measurements.Enums.QuantityEnum"/>.
        /// The returned instance preserves the original group, average type, harmonic number
        /// and other identifying fields; details are kept only for custom parameters.
        /// </summary>
        /// <param name="parameter">Original parameter.</param>
        /// <param name="newQuantity">Quantity to set on the cloned parameter.</param>
        /// <returns>
        /// A new <see cref="MeasurementParameterBase"/> instance with the same identifying aspects
        /// but using the new quantity.
        /// </returns>
        public static MeasurementParameterBase GetParamWithDiffrentQuantity(MeasurementParameterBase parameter, QuantityEnum newQuantity)
        {
            MeasurementParameterBase newParam;
            // Channel is tested first, then feeder. Every other type is treated as custom.
            if ((parameter as ChannelMeasurementParameter) != null)
            {
                // Clone channel-style parameter with new quantity
                ChannelMeasurementParameter tmpParam =
                    (parameter as ChannelMeasurementParameter);
                newParam = new ChannelMeasurementParameter(tmpParam.ChannelNumber,
                    tmpParam.Group, tmpParam.SyncInterval, tmpParam.CalcultionBase, newQuantity
                    , tmpParam.AvgType, tmpParam.HarmonicNum);

            }

            else if ((parameter as NetworkFeederMeasurementParameter) != null)
            {
                // Clone feeder-style parameter with new quantity
                NetworkFeederMeasurementParameter netParam =
                    (parameter as NetworkFeederMeasurementParameter);
                // The two trailing arguments are passed as null, so whatever the original held
                // there is not kept. Only the custom branch keeps Details.
                newParam = new NetworkFeederMeasurementParameter(netParam.SRCNumber,
netParam.NetworkNumber, netParam.FeederNumber, netParam.Phase, netParam.Group,
                    netParam.SyncInterval, netParam.CalcultionBase, newQuantity
                    , netParam.AvgType,
                    netParam.HarmonicNum, null, null);

            }
            else
            {
                // Fallback for custom parameters
                CustomMeasurementParameter tmpParam =
                    (parameter as CustomMeasurementParameter);
                newParam = new CustomMeasurementParameter(tmpParam.Group, tmpParam.Type,
                    tmpParam.SyncInterval, tmpParam.CalcultionBase, newQuantity
                    , tmpParam.AvgType,
                    tmpParam.HarmonicNum, null, tmpParam.Details);
            }

            return newParam;


        }


        /// <summary>
        /// Determines whether a feeder/network parameter can be mapped to one or more
        /// channel parameters (used when a measurement needs to be rebuilt from channels).
        /// Angle, impedance, admittance and energy parameters are never composable.
        /// </summary>
        /// <param name="parameter">Feeder or network parameter to evaluate.</param>
        /// <returns>
        /// <c>true</c> if the parameter can be reconstituted from channel parameters; otherwise <c>false</c>.
        /// </returns>
        public static bool IsParaemterPossibleToCompsedFromSeveralChannelParameters(MeasurementParameterBase parameter)
        {

            // Only feeder/network parameters can qualify. Channel and custom parameters, and a
            // null argument, return false.
            NetworkFeederMeasurementParameter parameter1 = parameter as NetworkFeederMeasurementParameter;
            if (parameter1 != null)
            {
                // Angle groups, impedance/admittance groups and energy parameters are rejected
                // before the phase is looked at, whatever the phase is.
                if (parameter1.Group == Group.PHASORANG ||
                    parameter1.Group == Group.PHASORANGSIN ||
                    parameter1.Group == Group.PHASORANGCOS ||
                    parameter1.Group == Group.IHRMSPA ||
                    parameter1.Group == Group.IHRMSPASIN ||
                    parameter1.Group == Group.IHRMSPACOS ||
                    parameter1.Group == Group.IMPANG ||
                    parameter1.Group == Group.IMPANGSIN ||
                    parameter1.Group == Group.IMPANGCOS ||
                    parameter1.Group == Group.IMPAMPCOUNT ||
                    parameter1.Group == Group.ADMAMPCOUNT ||
                     parameter1.Group == Group.ADMANGCOS ||
                      parameter1.Group == Group.ADMANGSIN ||
                      IsGroupTypeUtil.IsEnergyParameter(parameter1))
                    return false;
                PhaseMeasurementEnum phase = parameter1.Phase;
                switch (phase)
                {
                    // Phases that map to a single measured channel, plus frequency, can be
                    // composed from channel parameters.
                    case PhaseMeasurementEnum.UV1N:
                    case PhaseMeasurementEnum.UV2N:
                    case PhaseMeasurementEnum.UV3N:
                    case PhaseMeasurementEnum.UV1G:
                    case PhaseMeasurementEnum.UV2G:
                    case PhaseMeasurementEnum.UV3G:
                    case PhaseMeasurementEnum.UV12:
                    case PhaseMeasurementEnum.UV23:
                    case PhaseMeasurementEnum.UV31:
                    case PhaseMeasurementEnum.UI1:
                    case PhaseMeasurementEnum.UI2:
                    case PhaseMeasurementEnum.UI3:
                    case PhaseMeasurementEnum.UIG:
                    case PhaseMeasurementEnum.UI12:
                    case PhaseMeasurementEnum.UI23:
                    case PhaseMeasurementEnum.UI31:
                    case PhaseMeasurementEnum.UFREQUENCY:

                    case PhaseMeasurementEnum.UVN:
                    case PhaseMeasurementEnum.UIN:
                    case PhaseMeasurementEnum.UVDC:
                    case PhaseMeasurementEnum.UIDC:
                    case PhaseMeasurementEnum.UIAUX:
                    case PhaseMeasurementEnum.UVLEAK:
                    case PhaseMeasurementEnum.UILEAK:
                        return true;

                    // Derived power, line, neutral-power and three-phase aggregate phases, as well
                    // as None, cannot be composed.
                    case PhaseMeasurementEnum.UP1:
                    case PhaseMeasurementEnum.UP2:
                    case PhaseMeasurementEnum.UP3:
                    case PhaseMeasurementEnum.UP12:
                    case PhaseMeasurementEnum.UP23:
                    case PhaseMeasurementEnum.UP31:
                    case PhaseMeasurementEnum.UP123:
                    case PhaseMeasurementEnum.UV123:
                    case PhaseMeasurementEnum.UI123:
                    case PhaseMeasurementEnum.UL1:
                    case PhaseMeasurementEnum.UL2:
                    case PhaseMeasurementEnum.UL3:
                    case PhaseMeasurementEnum.UL123:
                    case PhaseMeasurementEnum.ULN:
                    case PhaseMeasurementEnum.UL12:
                    case PhaseMeasurementEnum.UL23:
                    case PhaseMeasurementEnum.UL31:
                    case PhaseMeasurementEnum.UPN:
                    case PhaseMeasurementEnum.UPDC:
                    case PhaseMeasurementEnum.None:
                        return false;
                    default:
                        // A phase that is in neither list throws. Any new PhaseMeasurementEnum
                        // value must be added to one of them.
                        throw new NotSupportedException(parameter1.Phase.ToString());
                }
            }
            else
                return false;



        }



    }


}
