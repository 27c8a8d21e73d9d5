/*
 * Builds sets of current-based K-factor parameter codes, one factory per variant: per-cycle
 * values, Class A values, and Class A values aggregated over three seconds or over ten minutes.
 * Each factory creates a fresh HashSet and adds one VoltageCurrentCode per current channel. Every
 * code shares the same unit, current type, harmonic scope and RMS averaging. The codes differ only
 * in name, basic type, phase, computation type and aggregation type. GetKFactorCodesAll merges
 * whichever variants its flags select and passes the same CodesAttribute to every code. No state
 * is kept between calls, so the methods can be called in any order and any number of times.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Private version of GetKFactorodesCycleBase(); It gets FENROBEX_Codes for KFactor Classes for cycle
        /// </summary>
        /// <param name="Att">PQZIP attribute of CodesGroup 25, which is a codes group of KFactor and counterparts</param>
        /// <returns>Hashset of ParameterCodes</returns>
        private static HashSet<ParameterCode> GetKFactorodesCycleBase(CodesAttribute Att)
        {
            // A new set is built on every call, so a caller can add or remove codes without
            // touching sets returned by other calls. Every entry here uses BinaryCycleBased
            // computation with Base aggregation; only the name, basic type and phase change from
            // one entry to the next.
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();

            //KFActor1
            //BinaryBasedBasicCodesType
            BinaryBasedBasicCodesType bas = BinaryBasedBasicCodesType.I1;
            // The basic type and phase must stay paired (I1 with L1, I2 with L2, and so on).
            // Because bas holds an enum value that is read when the constructor runs, reassigning
            // bas before the next entry does not alter codes already created.
            VoltageCurrentCode kfactor1 = new VoltageCurrentCode("KFACTOR_I1", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            // Add leaves the set unchanged and returns false if an equal code is already present;
            // whether two codes count as equal is decided by ParameterCode's equality, not by this
            // method.
            c.Add(kfactor1);

            //KFactor2
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I2;
            // Only the name suffix, basic type and phase move to the second channel; the remaining
            // arguments are identical across all entries of this factory.
            VoltageCurrentCode kfactor2 = new VoltageCurrentCode("KFACTOR_I2", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor2);

            //KFactor3
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I3;
            VoltageCurrentCode kfactor3 = new VoltageCurrentCode("KFACTOR_I3", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor3);

            //KFActorN
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.IN;
            // The neutral entry pairs the IN basic type with the LN phase and is still tagged as a
            // current in amperes, like the phase entries.
            VoltageCurrentCode kfactorN = new VoltageCurrentCode("KFACTOR_IN", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactorN);

            //KFactor5
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I5;
            // The I5/L5 pair appears only in this cycle factory, which gives it 8 entries against
            // 7 in each other factory. GetKFactorCodesAll adds no Class A or aggregated partner
            // for it, so a request for both cycle and Class A codes returns KFACTOR_I5 without a
            // matching _CLASSA code.
            VoltageCurrentCode kfactor5 = new VoltageCurrentCode("KFACTOR_I5", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L5, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor5);

            //KFActor1to2
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I12;
            // The last three entries pair two-digit basic types with the matching two-digit
            // phases. The digits in the name, the basic type and the phase all have to agree.
            VoltageCurrentCode kfactor12 = new VoltageCurrentCode("KFACTOR_I12", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor12);

            //KFActor2to3
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I23;
            VoltageCurrentCode kfactor23 = new VoltageCurrentCode("KFACTOR_I23", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor23);

            //KFActor3to1
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I31;
            VoltageCurrentCode kfactor31 = new VoltageCurrentCode("KFACTOR_I31", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            c.Add(kfactor31);

            // Returns 8 codes, provided ParameterCode equality does not merge any of them.
            return c;
        }

        /// <summary>
        /// Private version of GetKFactorCodesClassA(); It gets hashset of FENROBEX_Codes for KFactor Currents above ClassA Discrimination Threshold for Cycle rms computation.
        /// </summary>
        /// <param name="Att">PQZIP attribute of CodesGroup 25, which is a codes group of KFactor and counterparts</param>
        /// <returns>Hashset of ParameterCodes</returns>
        private static HashSet<ParameterCode> GetKFactorCodesClassABase(CodesAttribute Att)
        {
            // Differs from the cycle factory in three ways: computation type BinaryClassABased,
            // aggregation type BaseClassA, and a _CLASSA suffix on every name. There is no I5
            // entry, so the set has 7 codes.
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();

            //Kfactor1ClassA
            //BinaryBasedBasicCodesType
            BinaryBasedBasicCodesType bas = BinaryBasedBasicCodesType.I1;
            // Name suffix, computation type and aggregation type together tell the variants apart,
            // so an entry copied between factories needs all three updated to match its new set.
            VoltageCurrentCode kfactor1 = new VoltageCurrentCode("KFACTOR_I1_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor1);

            //Kfactor2ClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I2;
            VoltageCurrentCode kfactor2 = new VoltageCurrentCode("KFACTOR_I2_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor2);

            //Kfactor3ClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I3;
            VoltageCurrentCode kfactor3 = new VoltageCurrentCode("KFACTOR_I3_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor3);

            //KfactorNClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.IN;
            // The neutral entry keeps the same Class A computation and aggregation as the phase
            // entries; only the IN basic type and the LN phase differ.
            VoltageCurrentCode kfactorN = new VoltageCurrentCode("KFACTOR_IN_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactorN);

            //Kfactor1to2ClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I12;
            // The three paired entries follow the same order and the same basic-type and phase
            // pairing as in the cycle factory, which keeps the variants comparable line by line.
            VoltageCurrentCode kfactor12 = new VoltageCurrentCode("KFACTOR_I12_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor12);

            //Kfactor2to3ClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I23;
            VoltageCurrentCode kfactor23 = new VoltageCurrentCode("KFACTOR_I23_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor23);

            //Kfactor3to1ClassA
            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I31;
            VoltageCurrentCode kfactor31 = new VoltageCurrentCode("KFACTOR_I31_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS);
            c.Add(kfactor31);

            // Returns 7 codes, under the same equality caveat as the cycle set.
            return c;
        }

        /// <summary>
        /// Private version of GetKFactorCodes3SecAgg(); It gets hashset of FENROBEX_Codes for KFactor Currents above ClassA Discrimination Threshold for 3 sec average rms computation.
        /// </summary>
        /// <param name="Att">PQZIP attribute of CodesGroup 25, which is a codes group of KFactor and counterparts</param>
        /// <returns>Hashset of ParameterCodes</returns>
        private static HashSet<ParameterCode> GetKFactorCodes3SecAggregationBase(CodesAttribute Att)
        {
            // Keeps the Class A computation type but switches aggregation to ThreeSeconds. Each
            // name carries both the 3SECAGGREGATION infix and the _CLASSA suffix, so it stays
            // distinct from the base Class A name for the same channel.
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();

            //BinaryBasedBasicCodesType
            BinaryBasedBasicCodesType bas = BinaryBasedBasicCodesType.I1;
            // The first channel follows the same I1/L1 pairing as the other factories; only the
            // aggregation type and the name mark this code as the three-second variant.
            VoltageCurrentCode kfactor1 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I1_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor1);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I2;
            VoltageCurrentCode kfactor2 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I2_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor2);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I3;
            VoltageCurrentCode kfactor3 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I3_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor3);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.IN;
            // The neutral entry again pairs IN with LN under three-second aggregation.
            VoltageCurrentCode kfactorN = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_IN_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactorN);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I12;
            VoltageCurrentCode kfactor12 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I12_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor12);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I23;
            VoltageCurrentCode kfactor23 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I23_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor23);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I31;
            VoltageCurrentCode kfactor31 = new VoltageCurrentCode("KFACTOR_3SECAGGREGATION_I31_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            c.Add(kfactor31);


            // Returns 7 codes, one per channel present in the Class A factory.
            return c;
        }

        /// <summary>
        /// Private version of GetKFactorCodes10MinAgg(); It gets hashset of FENROBEX_Codes for KFactor Currents above ClassA Discrimination Threshold for 10 min average rms computation.
        /// </summary>
        /// <param name="Att">PQZIP attribute of CodesGroup 25, which is a codes group of KFactor and counterparts</param>
        /// <returns>Hashset of ParameterCodes</returns>
        private static HashSet<ParameterCode> GetKFactorCodes10MinAggregationBase(CodesAttribute Att)
        {
            // Mirrors the three-second factory exactly except for TenMinutes aggregation and the
            // 10MINAGGREGATION infix in each name.
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();

            //BinaryBasedBasicCodesType
            BinaryBasedBasicCodesType bas = BinaryBasedBasicCodesType.I1;
            // As with the other variants, the name, aggregation type and computation type must
            // stay consistent for each entry.
            VoltageCurrentCode kfactor1 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I1_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor1);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I2;
            VoltageCurrentCode kfactor2 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I2_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor2);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I3;
            VoltageCurrentCode kfactor3 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I3_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor3);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.IN;
            // The neutral entry again pairs IN with LN under ten-minute aggregation.
            VoltageCurrentCode kfactorN = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_IN_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactorN);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I12;
            VoltageCurrentCode kfactor12 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I12_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                   CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor12);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I23;
            VoltageCurrentCode kfactor23 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I23_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor23);

            //BinaryBasedBasicCodesType
            bas = BinaryBasedBasicCodesType.I31;
            VoltageCurrentCode kfactor31 = new VoltageCurrentCode("KFACTOR_10MINAGGREGATION_I31_CLASSA", CodesGroup.KFactor, bas, Att, CodesQuantityUnit.Ampere,
                    CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            c.Add(kfactor31);


            // Returns 7 codes covering the same channels as the Class A and three-second sets.
            return c;
        }

        /// <summary>
        /// Private version of GetKFactorCodesAll(); It gets hashset of FENROBEX_Codes for all needed versions of KFactor codes on given analysis tasks
        /// </summary>
        /// <param name="Att">PQZIP attribute of CodesGroup 25, which is a codes group of KFactor and counterparts</param>
        /// <returns>Hashset of ParameterCodes, typically needed within one DataSource</returns>
        private static HashSet<ParameterCode> GetKFactorCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            // Starts empty, so a call with every flag false returns an empty set rather than null.
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();

            // IsCycleNeeded is independent of the Class A flags. With it false and the Class A
            // flags true, the result holds only Class A codes and their aggregates. UnionWith
            // copies each member of the temporary set into c, and the temporary set is not kept.
            if (IsCycleNeeded)
            {
                c.UnionWith(GetKFactorodesCycleBase(Att));
            }

            // The Class A branches need both IsClassANeeded and IsClassACurrentNeeded; if either
            // is false, the three-second and ten-minute flags are ignored. For example,
            // IsCycleNeeded true, IsClassANeeded true, IsClassACurrentNeeded false and
            // Is3SecAggregationNeeded true yields only the 8 cycle codes.
            if (IsClassANeeded)              //Guarantee that ClassA codes are extended if needed
            {
                if (IsClassACurrentNeeded)
                {
                    // The base Class A set is added before either aggregation set. Any aggregated
                    // code in the result is therefore accompanied by the base Class A code for the
                    // same channel.
                    c.UnionWith(GetKFactorCodesClassABase(Att));

                    // The three-second and ten-minute flags are checked separately, so either,
                    // both or neither aggregation set can be added on top of the base Class A
                    // codes.
                    if (Is3SecAggregationNeeded)
                    {
                        c.UnionWith(GetKFactorCodes3SecAggregationBase(Att));
                    }

                    if (Is10MinAggregationNeeded)
                    {
                        // Asking for ten-minute aggregation does not pull in the three-second set;
                        // each aggregation has to be requested by its own flag.
                        c.UnionWith(GetKFactorCodes10MinAggregationBase(Att));
                    }
                }
            }
            
            // With every flag true the count traces as 8 cycle + 7 Class A + 7 three-second + 7
            // ten-minute = 29 codes, provided ParameterCode equality merges none of them. With
            // only the Class A flags and the ten-minute flag true, it is 7 + 7 = 14.
            return c;
        }
    }
}
