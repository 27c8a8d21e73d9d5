/*
 * Builds one virtual channel per cycle as a weighted sum of the harmonic spectra of up to four
 * physical channels. It then wraps that sum with the first physical channel's frequency and adds
 * it to the cycle. The constructor picks one of four summing routines by the number of physical
 * channels. It also registers one IsSignalChanged flag in each of those channels'
 * IsVirtualNeedToChangedList; this class only reads and clears that flag. Build checks the flag: a
 * harmonics change recomputes the spectrum and runs the statistics check, a frequency-only change
 * reuses the spectrum with the new frequency, and no change reuses the previous signal. Each
 * change is passed on to the flags in IsChangedList.
 */
namespace FENROBEX.Server.MathProcessor.Utils.CycleBuild {
    using FENROBEX.Data.MathProcessor;
    using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
    using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
    using FENROBEX.Server.MathProcessor.Data;
    using System.Collections.Generic;


    public class VirtualChannelSignalBuilder : IBuilder {

        #region Private Methods

        /// <summary>
        /// Sums four channels into the union layout. For channel k, entry j of its spectrum, scaled
        /// by Factor_Channelk, is added at union position UnionIndexMap_Channelk[j]. Example: union
        /// length 3, map1 [0,1], map2 [0,2], factors 2 and -1, and empty maps for channels 3 and 4
        /// give real [2*a0 - b0, 2*a1, -b1]. Positions that no channel maps to stay zero.
        /// </summary>
        private void UpdateRealAndImageVectors4(out double[] real, out double[] image) {
            SignalCycleData outSignal = _physicalChannelsData[0].CurrCycleSignalData;
            SignalCycleData l2Signal = _physicalChannelsData[1].CurrCycleSignalData;
            SignalCycleData l3Signal = _physicalChannelsData[2].CurrCycleSignalData;
            SignalCycleData l4Signal = _physicalChannelsData[3].CurrCycleSignalData;

            // New arrays start at zero, which the += accumulation below relies on. Their length
            // comes from UnionHarmonicIndex, not from any one channel.
            real = new double[_harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[_harmonicStruct.UnionHarmonicIndex.Length];

            double factorL1 = _harmonicStruct.Factor_Channel1;
            double factorL2 = _harmonicStruct.Factor_Channel2;
            double factorL3 = _harmonicStruct.Factor_Channel3;
            double factorL4 = _harmonicStruct.Factor_Channel4;


            unsafe
            {
                // fixed pins the arrays so the pointers stay valid while they are in use. Pointer
                // access skips bounds checks, so every map value must be below the union length,
                // and each channel's real and image arrays must be at least as long as its map.
                fixed (double* lpReal = real, lpImage = image)
                    fixed (double* pOutReal = outSignal.RealOriginal, pOutImage = outSignal.ImageOriginal,
                                   pL2Real = l2Signal.RealOriginal, pL2Image = l2Signal.ImageOriginal,
                                   pL3Real = l3Signal.RealOriginal, pL3Image = l3Signal.ImageOriginal,
                                   pL4Real = l4Signal.RealOriginal, pL4Image = l4Signal.ImageOriginal)
                    {
                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel1.Length; j++)
                        {
                            // When several channels map to the same union position, their scaled
                            // values add up at that position rather than overwrite one another.
                            int index = _harmonicStruct.UnionIndexMap_Channel1[j];

                            *(lpReal + index) += *(pOutReal + j) * factorL1;
                            *(lpImage + index) += *(pOutImage + j) * factorL1;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel2.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel2[j];

                            *(lpReal + index) += *(pL2Real + j) * factorL2;
                            *(lpImage + index) += *(pL2Image + j) * factorL2;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel3.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel3[j];

                            *(lpReal + index) += *(pL3Real + j) * factorL3;
                            *(lpImage + index) += *(pL3Image + j) * factorL3;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel4.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel4[j];

                            *(lpReal + index) += *(pL4Real + j) * factorL4;
                            *(lpImage + index) += *(pL4Image + j) * factorL4;
                        }
                    }
            }
        }

        /// <summary>
        /// The same sum as UpdateRealAndImageVectors4, for three channels; physical channel 0 is
        /// held in outSignal and weighted by Factor_Channel1.
        /// </summary>
        private void UpdateRealAndImageVectors3(out double[] real, out double[] image)
        {
            SignalCycleData outSignal = _physicalChannelsData[0].CurrCycleSignalData;
            
            SignalCycleData l2Signal = _physicalChannelsData[1].CurrCycleSignalData;
            SignalCycleData l3Signal = _physicalChannelsData[2].CurrCycleSignalData;

            real = new double[_harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[_harmonicStruct.UnionHarmonicIndex.Length];

            double factorL1 = _harmonicStruct.Factor_Channel1;
            double factorL2 = _harmonicStruct.Factor_Channel2;
            double factorL3 = _harmonicStruct.Factor_Channel3;

            unsafe
            {
                fixed (double* lpReal = real, lpImage = image)
                    fixed (double* pOutReal = outSignal.RealOriginal, pOutImage = outSignal.ImageOriginal,
                                                                    
                                   pL2Real = l2Signal.RealOriginal, pL2Image = l2Signal.ImageOriginal,
                                   pL3Real = l3Signal.RealOriginal, pL3Image = l3Signal.ImageOriginal)
                    {
                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel1.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel1[j];

                            *(lpReal + index) += *(pOutReal + j) * factorL1;
                            *(lpImage + index) += *(pOutImage + j) * factorL1;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel2.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel2[j];

                            *(lpReal + index) += *(pL2Real + j) * factorL2;
                            *(lpImage + index) += *(pL2Image + j) * factorL2;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel3.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel3[j];

                            *(lpReal + index) += *(pL3Real + j) * factorL3;
                            *(lpImage + index) += *(pL3Image + j) * factorL3;
                        }

                     
                    }
            }
        }

        /// <summary>
        /// The two-channel form of the same sum; for example, factors 1 and -1 give the difference
        /// of the two channels at each union position they share.
        /// </summary>
        private void UpdateRealAndImageVectors2(out double[] real, out double[] image)
        {
            SignalCycleData outSignal = _physicalChannelsData[0].CurrCycleSignalData;
            SignalCycleData l2Signal = _physicalChannelsData[1].CurrCycleSignalData;



            real = new double[_harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[_harmonicStruct.UnionHarmonicIndex.Length];

            double factorL1 = _harmonicStruct.Factor_Channel1;
            double factorL2 = _harmonicStruct.Factor_Channel2;

            unsafe
            {
                fixed (double* lpReal = real, lpImage = image)
                    fixed (double* pOutReal = outSignal.RealOriginal, pOutImage = outSignal.ImageOriginal,
                                        
                                   pL2Real = l2Signal.RealOriginal, pL2Image = l2Signal.ImageOriginal)
                    {
                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel1.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel1[j];

                            *(lpReal + index) += *(pOutReal + j) * factorL1;
                            *(lpImage + index) += *(pOutImage + j) * factorL1;
                        }

                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel2.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel2[j];

                            *(lpReal + index) += *(pL2Real + j) * factorL2;
                            *(lpImage + index) += *(pL2Image + j) * factorL2;
                        }

                      
                    }
            }
        }

        /// <summary>
        /// The single-channel case scales one channel into the union layout, or skips that work
        /// when the factor is exactly 1.
        /// </summary>
        private void UpdateRealAndImageVectors1(out double[] real, out double[] image)
        {
            SignalCycleData rmsSignal = _physicalChannelsData[0].CurrCycleSignalData;

            double factorCh1 = _harmonicStruct.Factor_Channel1;

            // This is an exact comparison, so a factor of 0.9999 still takes the summing path
            // below.
            if (factorCh1 == 1)
            {
                //fast set and out...
                real = rmsSignal.RealOriginal;
                // The returned arrays are the channel's own RealOriginal and ImageOriginal
                // instances, not copies, so the virtual signal shares storage with the physical
                // channel, and UnionIndexMap_Channel1 is not applied.
                image = rmsSignal.ImageOriginal;
                return;
            }

            real = new double[_harmonicStruct.UnionHarmonicIndex.Length];
            image = new double[_harmonicStruct.UnionHarmonicIndex.Length];

            unsafe
            {
                fixed (double* lpReal = real, lpImage = image)
                    fixed (double* pOutReal = rmsSignal.RealOriginal, pOutImage = rmsSignal.ImageOriginal)
                    {
                        for (int j = 0; j < _harmonicStruct.UnionIndexMap_Channel1.Length; j++)
                        {
                            int index = _harmonicStruct.UnionIndexMap_Channel1[j];

                            *(lpReal + index) += *(pOutReal + j) * factorCh1;
                            *(lpImage + index) += *(pOutImage + j) * factorCh1;
                        }
                    }
            }
        }
        #endregion //Private Methods

        #region Public Methods
        /// <summary>
        /// Only channels 1 to numOfPhysicals of harmonicStruct are used, and physicalChannelsData
        /// needs at least that many entries. nomianl becomes the nominal of each new
        /// SignalCycleVirtualChannel, and isChangedList holds the flags of dependent builders.
        /// </summary>
        public VirtualChannelSignalBuilder(SignalIdentifier signalID, int numOfPhysicals, List<PhysicalData> physicalChannelsData, VirtualChannelHarmonicsStruct harmonicStruct, double nomianl, List<IsSignalChanged> isChangedList)
        {

            _physicalChannelsData = physicalChannelsData;
            _harmonicStruct = harmonicStruct;
            _numOfPhysicals = numOfPhysicals;
            _signalID = signalID;
            _nominal = nomianl;
            _isChangedList = isChangedList;
            _isNewSignalChangedFromPrevCycle = new IsSignalChanged();
            // The same flag instance goes into each used channel's IsVirtualNeedToChangedList, so
            // this builder sees the mark whichever channel sets it.
            switch (numOfPhysicals)
            {
                case 1:
                    Delgate_UpdateRealImage = UpdateRealAndImageVectors1;
                    _physicalChannelsData[0].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    break;
                case 2:
                    Delgate_UpdateRealImage = UpdateRealAndImageVectors2;
                    _physicalChannelsData[0].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[1].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    break;
                case 3:
                    Delgate_UpdateRealImage = UpdateRealAndImageVectors3;
                    _physicalChannelsData[0].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[1].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[2].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    break;
                case 4:
                    Delgate_UpdateRealImage = UpdateRealAndImageVectors4;
                    _physicalChannelsData[0].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[1].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[2].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    _physicalChannelsData[3].IsVirtualNeedToChangedList.Add(_isNewSignalChangedFromPrevCycle);
                    break;
            }
        }

        public VirtualChannelHarmonicsStruct HarmonicsStruct { get { return _harmonicStruct; } }

        /// <summary>
        /// Null until the first Build; TripleVoltageCurrentBuilder reads it after this builder has
        /// built the current cycle.
        /// </summary>
        public SimpleSignalCycleWithChanged CurrVirtualSignalCycle {get{ return _currVirtualSignalCycle;}}

        /// <summary>
        /// Returns the list itself, so builders such as TripleVoltageCurrentBuilder add their flags
        /// to it and Build later marks them.
        /// </summary>
        public List<IsSignalChanged> IsChangedList
        {
            get { return _isChangedList; }
        }

        #endregion //Public Methods

        #region IBuilder Members

        /// <summary>
        /// This is the only place in this class that clears the flag, so it must run between
        /// cycles.
        /// </summary>
        public void InitNextCycle()
        {
            _isNewSignalChangedFromPrevCycle.IsHarmonicsChanged = false;
            _isNewSignalChangedFromPrevCycle.IsFreqChanged = false;
        }




        /// <summary>
        /// בהנתן שינויים כלשהם של תדירות/הרמוניות אזי בונים ערוץ וירטואלי. בדיקות סטטיסטיקה וכו' עם הבדיקות התאימות על פריימים רצופים.
        /// </summary>
        public void Build(CalculatedParametersCollections calculatedParametersCollections, ref SignalsCycle newSignalsCycle)
        {
            // Harmonics take precedence: when both flags are set, the full rebuild runs and only
            // IsHarmonicsChanged is passed on.
            if (_isNewSignalChangedFromPrevCycle.IsHarmonicsChanged)
            {
                //Creation of new virtual data
                double[] realData;
                double[] imageData;
                // The delegate chosen in the constructor fills both arrays in union layout.
                Delgate_UpdateRealImage(out realData, out imageData);


                //Creation of new signal cycle
                var signalCycle = new CycleCollections.OneCycleSignals.BaseSignals.SignalCycleVirtualChannel(realData, imageData, _harmonicStruct.UnionHarmonicIndex, _nominal, _physicalChannelsData[0].FreqNominal);
                // Both the nominal frequency and the current frequency come from physical channel
                // 0; this class never reads the other channels' frequencies.
                var signalCycleWithFreq = new SignalCycleVirtualChannelWithFreq(signalCycle, _physicalChannelsData[0].CurrCycleFrequency);
                _currVirtualSignalCycle = new SimpleSignalCycleWithChanged(signalCycleWithFreq, false);

                //Calculating statistics
                CalculateParameters parameters = calculatedParametersCollections.SimpleVirtualParameters[_signalID];
                // Statistics run on the same channel object that the wrapper holds. The
                // SimpleVirtualParameters lookup above throws KeyNotFoundException if this signal
                // ID is missing.
                _currVirtualSignalCycle.Signal.SignalCycleWithFreq.SignalCycleVirtualChannel.CheckParameters(parameters);


                // Marks dependent builders, such as a TripleVoltageCurrentBuilder that registered
                // its flag, so they rebuild when they run later in the same cycle.
                foreach (var isChangedElement in _isChangedList)
                    isChangedElement.IsHarmonicsChanged = true;

            }
            else if (_isNewSignalChangedFromPrevCycle.IsFreqChanged)
            {
                //Creation of new signal cycle
                var signalCycleWithFreq = new SignalCycleVirtualChannelWithFreq(_currVirtualSignalCycle.Signal.SignalCycleWithFreq.SignalCycleVirtualChannel, _physicalChannelsData[0].CurrCycleFrequency);
                // The spectrum object is reused and only the frequency wrapper is new, so this
                // branch needs _currVirtualSignalCycle from an earlier harmonics build.
                _currVirtualSignalCycle = new SimpleSignalCycleWithChanged(signalCycleWithFreq, false);

                // Dependents get only IsFreqChanged, and TripleVoltageCurrentBuilder does not
                // rebuild on that flag.
                foreach (var isChangedElement in _isChangedList)
                    isChangedElement.IsFreqChanged = true;
            }
            else
            {
                // In an unchanged cycle, the same SignalCycleWithFreq is wrapped again with
                // IsEqualToPrevCycle set to true, which still creates a new WithFreqAndTime
                // object.
                _currVirtualSignalCycle = new SimpleSignalCycleWithChanged(_currVirtualSignalCycle.Signal.SignalCycleWithFreq, true);
            }


            // Every branch reaches this line, so the cycle always gets an entry for this signal
            // ID.
            newSignalsCycle.AddSimpleVirtualSignal(_signalID, _currVirtualSignalCycle.Signal);
        }

        private delegate void delegate_UpdateRealImage(out double[] real, out double[] image);
        /// <summary>
        /// Set once in the constructor according to the number of physical channels.
        /// </summary>
        private delegate_UpdateRealImage Delgate_UpdateRealImage;
        #endregion //IBuilder Members
        private int _numOfPhysicals;

        private SignalIdentifier _signalID;

        /// <summary>
        /// Index 0 also supplies FreqNominal and CurrCycleFrequency for the whole virtual channel.
        /// </summary>
        private List<PhysicalData> _physicalChannelsData;

        private VirtualChannelHarmonicsStruct _harmonicStruct;

        private double _nominal;

        /// <summary>
        /// Registered with the physical channels in the constructor, read by Build and cleared by
        /// InitNextCycle.
        /// </summary>
        private IsSignalChanged _isNewSignalChangedFromPrevCycle;

        private SimpleSignalCycleWithChanged _currVirtualSignalCycle;

        /// <summary>
        /// The flags of dependent builders; after each change Build sets either IsHarmonicsChanged
        /// or IsFreqChanged on every one of them.
        /// </summary>
        private List<IsSignalChanged> _isChangedList;

    }
}
