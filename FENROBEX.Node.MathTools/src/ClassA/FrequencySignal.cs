using FENROBEX.Server.Common.Data.Codes;
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.MathTools.ClassA {
   using Node = FENROBEX.Node.Common.Data.Enums;

   /// <summary>
   /// Frequency signal meta-class.
   /// Popiulates 1~3s aggregations of frequency
   /// </summary>
   public class FrequencySignal {

      #region Member's

      protected const int FREQUENCY_OF_BIN = 5;

      /// <summary>
      /// holds The block information.
      /// </summary>
      private ClassABaseData _CurrentData;

      /// <summary>
      /// Holds the system frequency.
      /// </summary>
      private Node.BaseFrequency _SystemFrequency;

      /// <summary>
      /// Holds the frequency nominal.
      /// </summary>
      private double _FrequencyNominal;

      private float _LastPointValue = Single.NaN;

      private long _LastPointTime;

      private List<long> _ZeroCrossingTimeInterval;


      private bool _IsSummUpFrequency;
      private SummaryDataClassA _SummaryDataFrequency;

      private bool _IsSummUpZeroCrossing;
      private SummaryDataClassA _SummaryDataZeroCrossing;

      private int _IndexOfFundamental;

      #endregion Member's

      #region Init

      /// <summary>
      /// Ctor.
      /// </summary>
      /// <param name="FrequencyNominal"></param>
      public FrequencySignal(Node.BaseFrequency FrequencyNominal) {
         _SystemFrequency = FrequencyNominal;

         // Set the frequency.
         if (_SystemFrequency == Node.BaseFrequency.Freq50Hz) {
            _FrequencyNominal = 50.0;
         } else {
            _FrequencyNominal = 60.0;
         }
         // Bin index of the fundamental at 5 Hz per bin: 50 Hz gives 10, 60 Hz gives 12.
         _IndexOfFundamental = (int)(_FrequencyNominal / FREQUENCY_OF_BIN);
         _ZeroCrossingTimeInterval = new List<long>();
      }

      /// <summary>
      /// Updates the next group.
      /// I is reset everyghing is required for the next group 
      /// </summary>
      /// <param name="BaseData"></param>
      public void NextGroup(ClassABaseData BaseData) {
         if (BaseData == null) {
            throw new ArgumentNullException("BaseData Can't be null");
         }
         _CurrentData = BaseData;
         Initialazation();
      }

      #endregion Init

      /// <summary>
      /// Calculates the frequency 
      /// </summary>
      public void Calculate() {
         if (_CurrentData == null) {
            throw new ArgumentNullException("_CurrentData Can't be null");
         }

         float[] sampleInterval = _CurrentData.SampleInterval;
         long[] timeInterval = _CurrentData.TimeInterval;

         // Keeps a band of 10 bins either side of the fundamental; with bin 10 this is bins 0 to
         // 20. Real and imaginary parts are interleaved, so bin i / 2 sits at indices i and i + 1.
         int lowBand = _IndexOfFundamental - 10;
         int highBand = _IndexOfFundamental + 10;
         for (int i = 0; i < sampleInterval.Length; i += 2) {
            if (((i / 2) < lowBand) || ((i / 2) > highBand)) {
               sampleInterval[i] = 0.0f;
               sampleInterval[i + 1] = 0.0f;
            }
         }
         // The spectrum is filtered in place, so after this call sampleInterval holds the filtered
         // time-domain signal.
         FourierWrapper.IFFTReal(ref sampleInterval);

         int start = 0;
         // NaN marks no previous point; the first sample seeds it, so a crossing across the block
         // boundary is detected on later calls.
         if (float.IsNaN(_LastPointValue)) {
            _LastPointValue = sampleInterval[0];
            start = 1;
         }
         // Stops one short of the end, so the last sample is not used as a crossing end or carried
         // to the next block.
         for (int i = start; i < sampleInterval.Length - 1; i++) {
            // A negative product means a sign change between the previous and current sample.
            if ((_LastPointValue * sampleInterval[i]) < 0) {
               long dForZero = timeInterval[i] - _LastPointTime;
               double sum = _LastPointValue - sampleInterval[i];
               double tempmul = _LastPointValue * (double)dForZero;
               double div = tempmul / sum;
               // Linear interpolation of the zero: with previous value 2, current -2 and a
               // 100-tick gap, the crossing is at previous time plus 50 ticks.
               long timeOfZeroInTicks = _LastPointTime + (long)div;

               _ZeroCrossingTimeInterval.Add(timeOfZeroInTicks);
            }
            _LastPointValue = sampleInterval[i];
            _LastPointTime = timeInterval[i];
         }


      }

      /// <summary>
      /// Summing up the aggregations.
      /// </summary>
      public void SummUp() {
         if (_IsSummUpFrequency) {
            SummUpFrequency();
         }
         if (_IsSummUpZeroCrossing) {
            SummUpZeroCrossing();
         }
      }

      /// <summary>
      /// Initialazes all per cycle object.
      /// </summary>
      private void Initialazation() {
         // Only the zero-crossing list is cleared between groups; the last point value and time
         // carry over for continuity.
         _ZeroCrossingTimeInterval.Clear();
      }


      #region Summarize frequency
      public void InitializeSummaryFrequency() {
         _SummaryDataFrequency = new SummaryDataClassA(AvgCalculationType.Arithmetic);
         this._IsSummUpFrequency = true;
      }

      private void SummUpFrequency() {
         for (int i = 0; i < _ZeroCrossingTimeInterval.Count - 1; i++) {
            long cycleDuration = _ZeroCrossingTimeInterval[i + 1] - _ZeroCrossingTimeInterval[i];
            double frequency = 1 / cycleDuration;
         }
      }

      #endregion Summarize frequency

      #region Summarize zeroCrossing
      public void InitializeSummaryZeroCrossing() {
         _SummaryDataZeroCrossing = new SummaryDataClassA(AvgCalculationType.Arithmetic);
         this._IsSummUpZeroCrossing = true;
      }

      private void SummUpZeroCrossing() {
         for (int i = 0; i < _ZeroCrossingTimeInterval.Count - 1; i++) {
         }
      }
      #endregion Summarize zeroCrossing

      public void CalculateInSuppressMode() {
      }

      public void SummUpInSuppressMode() {
      }

      public void SummUpFlush() {
      }
   }
}
