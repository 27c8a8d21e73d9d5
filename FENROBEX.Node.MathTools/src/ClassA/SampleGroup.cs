/*
 * Rebuilds a waveform from a group of consecutive cycles, each stored as harmonic phasors, by
 * evaluating the harmonic sum at evenly spaced times across the group. The two Sample overloads
 * share one path. They take the first cycle, find which harmonics stay at or below a cutoff
 * frequency, and for each time point move forward to the cycle whose window that time has reached,
 * redoing the cutoff search per cycle. They then add up the DC and harmonic terms, scaled by the
 * cycle's nominal. The second overload also tracks the lowest and highest sample, and
 * SampleOnlySeparator uses the same time grid only to mark where cycles change.
 */
using System;
using System.Linq;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class SampleGroup
    {
        private const double PI2 = 2 * Math.PI;
        private static readonly double SQRT_2 = Math.Sqrt(2);

        /// <summary>
        /// Fills NumOfPoints sample values and their tick times; the selected cycle's values are
        /// cached in locals and refreshed only when the selected cycle changes.
        /// </summary>
        public unsafe static void Sample(CycleGroup Group, int NumOfPoints, double MaxFrequency, out float[] SampleInterval, out long[] TimeInterval)
        {
            SampleInterval = new float[NumOfPoints];
            TimeInterval = new long[NumOfPoints];
            //------------------
            double TimeInterval1 = Group.EndTime - Group.StartTime;
            long StartTime = Group.StartTime;
            //------------------
            int Index = 0;
            CycleBase SelectedCycle = Group[Index];

            double Nominal = SelectedCycle.Nominal;
            long iSelectedStartTime = SelectedCycle.StartTime;
            double SelectedDuration = SelectedCycle.Duration;
            int[] HarmonicIndex = SelectedCycle.HarmonicIndex;
            double[] Real = SelectedCycle.Real;
            double[] Image = SelectedCycle.Image;
            double NumOfPointsF = NumOfPoints;
            //-----------------
            int Index_Of_DC = SelectedCycle.IndexOfDC;
            int Index_Of_First_Harmonic_Grather_Than_DC = SelectedCycle.IndexOfFirstHarmonicGraterThanDC;
            int Index_Maximum_Harmonic;
            double FrequencyNominal;
            // Only 50 Hz and 60 Hz nominals are accepted; any other value throws
            // InvalidCastException before any sample is computed.
            if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq50Hz)
            {
                FrequencyNominal = 50;
            }
            else if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq60Hz)
            {
                FrequencyNominal = 60;
            }
            else
            {
                throw new InvalidCastException("Invalid Frequency Nominal");
            }
            // The cutoff as a harmonic order, truncated: MaxFrequency 2500 at 50 Hz gives 50, and
            // at 60 Hz gives 41.
            Index_Maximum_Harmonic = (int)(MaxFrequency / FrequencyNominal);
            bool IsFoundInRangeHarmonic = false;
            // From here the variable changes meaning from an order to the array position of the
            // last harmonic at or below that order; orders {0,1,3,5,7} with cutoff order 4 give
            // position 2. If no entry qualifies, the flag stays false.
            for (int i = SelectedCycle.HarmonicIndex.Length - 1; i >= 0; i--)
            {
                if (SelectedCycle.HarmonicIndex[i] <= Index_Maximum_Harmonic)
                {
                    Index_Maximum_Harmonic = i;
                    IsFoundInRangeHarmonic = true;
                    break;
                }
            }
            //-----------------
            for (int iPoint = 0; iPoint < NumOfPoints; iPoint++)
            {
                // Computed from iPoint each time rather than by adding a step, so rounding does
                // not build up; the double result is truncated to whole ticks.
                long IntervalTime = StartTime + (long)((TimeInterval1 * iPoint) / NumOfPointsF);
                TimeInterval[iPoint] = IntervalTime;

                //Chanage Cycle if Nedd
                while (IntervalTime >= Group[Index].EndTime && Index + 1 < Group.Count)
                {
                    // Moves forward until the cycle whose range the sample time has reached is
                    // selected, even when samples are sparser than the cycles.
                    // After the last cycle the index stays put, so trailing samples reuse it.
                    if (Index + 1 < Group.Count)
                    {
                        // Each advance repeats the first-cycle setup for the new cycle, including
                        // the nominal check and the cutoff search, because each cycle carries its
                        // own harmonic arrays and nominal.
                        Index++;
                        SelectedCycle = Group[Index];

                        Nominal = SelectedCycle.Nominal;
                        iSelectedStartTime = SelectedCycle.StartTime;
                        SelectedDuration = SelectedCycle.Duration;
                        HarmonicIndex = SelectedCycle.HarmonicIndex;
                        Real = SelectedCycle.Real;
                        Image = SelectedCycle.Image;
                        Index_Of_DC = SelectedCycle.IndexOfDC;
                        Index_Of_First_Harmonic_Grather_Than_DC = SelectedCycle.IndexOfFirstHarmonicGraterThanDC;
                        if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq50Hz)
                        {
                            FrequencyNominal = 50;
                        }
                        else if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq60Hz)
                        {
                            FrequencyNominal = 60;
                        }
                        else
                        {
                            throw new InvalidCastException("Invalid Frequency Nominal");
                        }
                        Index_Maximum_Harmonic = (int)(MaxFrequency / FrequencyNominal);
                        IsFoundInRangeHarmonic = false;
                        for (int i = SelectedCycle.HarmonicIndex.Length - 1; i >= 0; i--)
                        {
                            if (SelectedCycle.HarmonicIndex[i] <= Index_Maximum_Harmonic)
                            {
                                Index_Maximum_Harmonic = i;
                                IsFoundInRangeHarmonic = true;
                                break;
                            }
                        }
                    }
                }
                double Value = 0;
                // When no harmonic lies within the cutoff, the DC term is skipped as well and the
                // sample is 0.
                if (IsFoundInRangeHarmonic)
                {
                    long RelativeTime = IntervalTime - iSelectedStartTime;
                    // Phase runs from 0 to 2π over the selected cycle's own duration, so cycles of
                    // different frequency each map to one full turn; past the last cycle's end it
                    // keeps growing beyond 2π.
                    double RelativeTimeD = (double)RelativeTime / (double)SelectedDuration;
                    double PiRelativeTime = RelativeTimeD * PI2;
                    if (Index_Of_DC != -1)
                    {
                        // The DC term is halved and divided by √2 before any harmonic is added, so
                        // after the final ×Nominal×√2 it contributes Real·Nominal/2; Real 0.2 with
                        // Nominal 230 gives 23.
                        Value += Real[Index_Of_DC] / 2.0;
                        Value = Value / SQRT_2;
                    }
                    if (Index_Of_First_Harmonic_Grather_Than_DC != -1)
                    {
                        // Pinning the arrays lets the loop read them through pointers, so the
                        // indexes are not checked against the array lengths.
                        fixed (int* PtHamonicIndex = HarmonicIndex)
                        fixed (double* PtReal = Real, PtImage = Image)
                        {
                            // Runs from the first harmonic above DC through the cutoff position
                            // inclusive; if the cutoff position is lower, no harmonic is added.
                            for (int i = Index_Of_First_Harmonic_Grather_Than_DC; i <= Index_Maximum_Harmonic; i++)
                            {
                                double k2M_Pi_TimeRelativeToStart = PtHamonicIndex[i] * PiRelativeTime;

                                double SinValue = Math.Sin(k2M_Pi_TimeRelativeToStart);
                                double CosValue = Math.Cos(k2M_Pi_TimeRelativeToStart);

                                // Adds Re·cos(kθ) − Im·sin(kθ), the real part of (Re +
                                // j·Im)·e^{jkθ}, for harmonic order k.
                                Value += +PtReal[i] * CosValue - PtImage[i] * SinValue;
                            }
                        }
                    }

                }
                // Scales the whole sum by Nominal·√2; a single order-1 term with Real 1 and Image
                // 0 at phase 0 gives 230·√2 ≈ 325.27 when Nominal is 230.
                Value *= Nominal * Math.Sqrt(2);

                // Narrowed to float, so precision beyond about seven significant digits is lost.
                SampleInterval[iPoint] = (float)Value;

            }
            //-----------------
        }
        /// <summary>
        /// Computes the same samples and times as the overload above and also returns their lowest
        /// and highest values.
        /// </summary>
        public unsafe static void Sample(CycleGroup Group, int NumOfPoints, double MaxFrequency, out float[] SampleInterval, out long[] TimeInterval, out float MinValue, out float MaxValue)
        {
            SampleInterval = new float[NumOfPoints];
            TimeInterval = new long[NumOfPoints];
            // Starting at the opposite extremes lets the first sample set both; with NumOfPoints 0
            // they keep these values.
            MinValue = float.MaxValue;
            MaxValue = float.MinValue;
            //------------------
            double TimeInterval1 = Group.EndTime - Group.StartTime;
            long StartTime = Group.StartTime;
            //------------------
            int Index = 0;
            CycleBase SelectedCycle = Group[Index];

            double Nominal = SelectedCycle.Nominal;
            long iSelectedStartTime = SelectedCycle.StartTime;
            double SelectedDuration = SelectedCycle.Duration;
            int[] HarmonicIndex = SelectedCycle.HarmonicIndex;
            double[] Real = SelectedCycle.Real;
            double[] Image = SelectedCycle.Image;
            double NumOfPointsF = NumOfPoints;
            //-----------------
            int Index_Of_DC = SelectedCycle.IndexOfDC;
            int Index_Of_First_Harmonic_Grather_Than_DC = SelectedCycle.IndexOfFirstHarmonicGraterThanDC;
            int Index_Maximum_Harmonic;
            double FrequencyNominal;
            if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq50Hz)
            {
                FrequencyNominal = 50;
            }
            else if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq60Hz)
            {
                FrequencyNominal = 60;
            }
            else
            {
                throw new InvalidCastException("Invalid Frequency Nominal");
            }
            Index_Maximum_Harmonic = (int)(MaxFrequency / FrequencyNominal);
            bool IsFoundInRangeHarmonic = false;
            for (int i = SelectedCycle.HarmonicIndex.Length - 1; i >= 0; i--)
            {
                if (SelectedCycle.HarmonicIndex[i] <= Index_Maximum_Harmonic)
                {
                    Index_Maximum_Harmonic = i;
                    IsFoundInRangeHarmonic = true;
                    break;
                }
            }
            //-----------------
            for (int iPoint = 0; iPoint < NumOfPoints; iPoint++)
            {
                long IntervalTime = StartTime + (long)((TimeInterval1 * iPoint) / NumOfPointsF);
                TimeInterval[iPoint] = IntervalTime;

                //Chanage Cycle if Nedd
                while (IntervalTime >= Group[Index].EndTime && Index + 1 < Group.Count)
                {
                    if (Index + 1 < Group.Count)
                    {
                        Index++;
                        SelectedCycle = Group[Index];

                        Nominal = SelectedCycle.Nominal;
                        iSelectedStartTime = SelectedCycle.StartTime;
                        SelectedDuration = SelectedCycle.Duration;
                        HarmonicIndex = SelectedCycle.HarmonicIndex;
                        Real = SelectedCycle.Real;
                        Image = SelectedCycle.Image;
                        Index_Of_DC = SelectedCycle.IndexOfDC;
                        Index_Of_First_Harmonic_Grather_Than_DC = SelectedCycle.IndexOfFirstHarmonicGraterThanDC;
                        if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq50Hz)
                        {
                            FrequencyNominal = 50;
                        }
                        else if (SelectedCycle.FrequencyNominal == BaseFrequency.Freq60Hz)
                        {
                            FrequencyNominal = 60;
                        }
                        else
                        {
                            throw new InvalidCastException("Invalid Frequency Nominal");
                        }
                        Index_Maximum_Harmonic = (int)(MaxFrequency / FrequencyNominal);
                        IsFoundInRangeHarmonic = false;
                        for (int i = SelectedCycle.HarmonicIndex.Length - 1; i >= 0; i--)
                        {
                            if (SelectedCycle.HarmonicIndex[i] <= Index_Maximum_Harmonic)
                            {
                                Index_Maximum_Harmonic = i;
                                IsFoundInRangeHarmonic = true;
                                break;
                            }
                        }
                    }
                }
                double Value = 0;
                if (IsFoundInRangeHarmonic)
                {
                    long RelativeTime = IntervalTime - iSelectedStartTime;
                    double RelativeTimeD = (double)RelativeTime / (double)SelectedDuration;
                    double PiRelativeTime = RelativeTimeD * PI2;
                    if (Index_Of_DC != -1)
                    {
                        Value += Real[Index_Of_DC] / 2.0;
                        Value = Value / SQRT_2;
                    }
                    if (Index_Of_First_Harmonic_Grather_Than_DC != -1)
                    {
                        fixed (int* PtHamonicIndex = HarmonicIndex)
                        fixed (double* PtReal = Real, PtImage = Image)
                        {
                            for (int i = Index_Of_First_Harmonic_Grather_Than_DC; i <= Index_Maximum_Harmonic; i++)
                            {
                                double k2M_Pi_TimeRelativeToStart = PtHamonicIndex[i] * PiRelativeTime;

                                double SinValue = Math.Sin(k2M_Pi_TimeRelativeToStart);
                                double CosValue = Math.Cos(k2M_Pi_TimeRelativeToStart);

                                Value += +PtReal[i] * CosValue - PtImage[i] * SinValue;
                            }
                        }
                    }
                }
                Value *= Nominal * Math.Sqrt(2);
                SampleInterval[iPoint] = (float)Value;
                // Compares against the float already stored, so the extremes equal returned
                // samples exactly.
                if (MinValue > SampleInterval[iPoint])
                {
                    MinValue = SampleInterval[iPoint];
                }
                if (MaxValue < SampleInterval[iPoint])
                {
                    MaxValue = SampleInterval[iPoint];
                }
            }
            //-----------------
        }
        /// <summary>
        /// Produces the same time grid as Sample but no waveform: every value is 0 except at points
        /// where a cycle change is detected.
        /// </summary>
        public static void SampleOnlySeparator(CycleGroup Group, int NumOfPoints, double MaxFrequency, out float[] SampleInterval, out long[] TimeInterval)
        {
            SampleInterval = new float[NumOfPoints];
            TimeInterval = new long[NumOfPoints];
            //------------------
            double TimeInterval1 = Group.EndTime - Group.StartTime;
            long StartTime = Group.StartTime;
            //------------------
            int Index = 0;
            CycleBase SelectedCycle = Group[Index];
            #region Unused Values
            double Nominal = SelectedCycle.Nominal;
            long iSelectedStartTime = SelectedCycle.StartTime;
            double SelectedDuration = SelectedCycle.Duration;
            int[] HarmonicIndex = SelectedCycle.HarmonicIndex;
            double[] Real = SelectedCycle.Real;
            double[] Image = SelectedCycle.Image;
            #endregion
            double NumOfPointsF = NumOfPoints;
            //-----------------
            for (int iPoint = 0; iPoint < NumOfPoints; iPoint++)
            {
                long IntervalTime = StartTime + (long)((TimeInterval1 * iPoint) / NumOfPointsF);
                TimeInterval[iPoint] = IntervalTime;

                //Chanage Cycle if Nedd
                if (IntervalTime >= Group[Index].EndTime)
                {
                    // Advances at most one cycle per point, unlike the while loop in Sample, and
                    // writes the constant 300 at the first point found at or past the selected
                    // cycle's end; once the last cycle is selected, no more marks are written.
                    if (Index + 1 < Group.Count)
                    {
                        Index++;
                        SampleInterval[iPoint] = 300;
                    }
                }

            }
            //-----------------
        }
    }
}
