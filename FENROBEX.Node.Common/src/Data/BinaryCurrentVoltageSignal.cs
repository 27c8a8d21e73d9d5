using System;
using System.Collections.Generic;
using System.Text;

using FENROBEX.Compression.LZO;
using FENROBEX.Compression.Zlib;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.Common.Data {
    /// <summary>
    /// Represents a binary current/voltage PQ signal.
    /// </summary>
    public abstract class BinaryCurrentVoltageSignal : BinarySignal {
        /// <summary>
        /// Upper limit checked by AddHarmonic. Serialization writes only the low two bytes of each
        /// harmonic number, so any limit must stay below 65536.
        /// </summary>
        private const Int32 MAX_HARMONIC_NUMBER = 4096;

        /// <summary>
        /// Starting value of _CompressionType. Compress uses the instance's CompressionType, not
        /// this constant.
        /// </summary>
        private const CompressionType DEFAULT_COMPRESSION = CompressionType.Zlib;

        /// <summary>
        /// Create a concrete instance that is the exact type as the called object.
        /// </summary>
        /// <returns></returns>
        protected abstract BinaryCurrentVoltageSignal CreateConcrete();

        #region Harmonic exception
        /// <summary>
        /// Base for the harmonic lookup and insert errors. It carries the harmonic number that
        /// caused the error so callers can report it.
        /// </summary>
        public abstract class HarmonicException : Exception {
            public readonly int HarmonicNumber;
            public HarmonicException(int HarmonicNumber) {
                this.HarmonicNumber = HarmonicNumber;
            }
        }

        public class HarmonicAlreadyExistsException : HarmonicException {
            public HarmonicAlreadyExistsException(int HarmonicNumber) : base(HarmonicNumber) { }
        }

        public class HarmonicNotExistsException : HarmonicException {
            public HarmonicNotExistsException(int HarmonicNumber) : base(HarmonicNumber) { }
        }
        #endregion HarmonicException

        #region member variables
        private Dictionary<int, Harmonic> _Harmonics;
        private CompressionType _CompressionType;
        /// <summary>
        /// -1 means the maximum is not known yet. The MaxHarmonic getter rescans the keys while it
        /// is -1.
        /// </summary>
        private int _MaxHarmonic;
        private float _Multiplier;
        private float _Factor;
        private float _Tolerance;
        private float _Nominal;
        /// <summary>
        /// Set only by the Nominal setter, so it always follows the float value.
        /// </summary>
        private Double _NominalDouble;
        private CodesPhase _Phase;

        #endregion member variables

        #region Constructors
        /// <summary>
        /// Creates a new instance of BinaryCurrentVoltageSignal class.
        /// </summary>
        public BinaryCurrentVoltageSignal() {
            this._Harmonics = new Dictionary<int, Harmonic>();
            // Marks the maximum as unknown. It stays -1 while there are no harmonics.
            this._MaxHarmonic = -1;
            //currently the multiplier, nominal and tollerance are not mendatory, lets set them to NaN
            this._Multiplier = float.NaN;
            //this factor has nothing to do with DSS
            //its is an internal factor that is needed in order
            //to manipulate the signal amplitude (multiply by some factor).
            this._Factor = 1;
            this._Tolerance = float.NaN;
            this._Nominal = float.NaN;

            this._CompressionType = DEFAULT_COMPRESSION;
        }

        /// <summary>
        /// Creates a new instance of BinaryCurrentVoltageSignal with 
        /// the given set of Harmonics.
        /// </summary>
        /// <param name="Harmonics"></param>
        public BinaryCurrentVoltageSignal(Dictionary<int, Harmonic> Harmonics)
            : this() {
            // The caller's dictionary is kept by reference. Later changes made through either
            // reference are seen by both. An empty dictionary leaves _MaxHarmonic at -1.
            this._Harmonics = Harmonics;
            foreach (KeyValuePair<int, Harmonic> item in this._Harmonics) {
                this._MaxHarmonic = Math.Max(_MaxHarmonic, item.Key);
            }
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Adds a new harmonic to this binary signal.
        /// </summary>
        /// <param name="NewHarmonic"></param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="HarmonicAlreadyExistsException"/>
        public void AddHarmonic(Harmonic NewHarmonic, int HarmonicNumber) {
            // All checks run before the dictionary is touched, so a rejected call leaves the
            // signal unchanged.
            if (NewHarmonic == null) {
                throw new ArgumentNullException("NewHarmonic");
            }

            if (HarmonicNumber < 0) {
                throw new ArgumentException("Harmonic number can't be bellow 0",
                    "HarmonicNumber");
            }
            if (HarmonicNumber > MAX_HARMONIC_NUMBER) {
                throw new ArgumentException(
                    String.Format("Harmonic number can't be above {0}",
                    MAX_HARMONIC_NUMBER.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    "HarmonicNumber");
            }

            // Adding the same number twice is an error, not an overwrite.
            if (_Harmonics.ContainsKey(HarmonicNumber)) {
                throw new HarmonicAlreadyExistsException(HarmonicNumber);
            }

            this._Harmonics.Add(HarmonicNumber, NewHarmonic);
            // Keeps the cached maximum current. For example, adding 7 to harmonics {1, 3} makes it
            // 7.
            this._MaxHarmonic = Math.Max(this._MaxHarmonic, HarmonicNumber);
        }

        /// <summary>
        /// Gets a harmonic.
        /// </summary>
        /// <param name="HarmonicNumber"></param>
        /// <returns></returns>
        /// <exception cref="HarmonicNotExistsException"/>
        public Harmonic GetHarmonic(int HarmonicNumber) {
            Harmonic harmonic;
            if (_Harmonics.TryGetValue(HarmonicNumber, out harmonic)) {
                return harmonic;
            }
            else {
                // Use TryGetHarmonic where a missing harmonic is expected, to avoid the exception.
                throw new HarmonicNotExistsException(HarmonicNumber);
            }
        }

        /// <summary>
        /// Equels to GetHarmonic(int HarmonicNumber), but uses tryget instead of index.
        /// </summary>
        /// <param name="HarmonicNumber"></param>
        /// <param name="Harmonic"></param>
        /// <returns></returns>
        public bool TryGetHarmonic(int HarmonicNumber, out Harmonic Harmonic) {
            return _Harmonics.TryGetValue(HarmonicNumber, out Harmonic);
        }

        /// <summary>
        /// Checks whether a harmonic exists.
        /// </summary>
        /// <param name="HamonicNumber"></param>
        /// <returns></returns>
        public Boolean HarmonicExists(Int32 HamonicNumber) {
            return this._Harmonics.ContainsKey(HamonicNumber);
        }

        /// <summary>
        /// Gets an enumerator over the harmonics.
        /// </summary>
        /// <returns></returns>
        public Dictionary<Int32, Harmonic>.Enumerator GetHarmonicEnumarator() {
            return this._Harmonics.GetEnumerator();
        }
        #endregion Public Methods

        #region Properties
        /// <summary>
        /// Gets a harmonic by its number.
        /// </summary>
        /// <param name="HarmonicNumber"></param>
        /// <returns></returns>
        public Harmonic this[int HarmonicNumber] {
            // Unlike GetHarmonic, a missing number here throws the dictionary's
            // KeyNotFoundException.
            get { return this._Harmonics[HarmonicNumber]; }
        }

        /// <summary>
        /// Gets a reference to the harmonics dictionary.
        /// </summary>
        public Dictionary<Int32, Harmonic> Harmonics {
            // Returns the live dictionary. Entries added through it skip the range and duplicate
            // checks in AddHarmonic.
            get { return this._Harmonics; }
        }

        /// <summary>
        /// Gets the highest harmonic number.
        /// </summary>
        public Int32 MaxHarmonic {
            get {
                // With no harmonics the scan finds nothing. It then runs again on every call and
                // returns -1.
                if (this._MaxHarmonic == -1) {
                    //we do not have the max harmonic so get it
                    Dictionary<Int32, Harmonic>.KeyCollection keys = this._Harmonics.Keys;
                    foreach (int keyValue in keys) {
                        this._MaxHarmonic = Math.Max(this._MaxHarmonic, keyValue);
                    }
                }

                return this._MaxHarmonic;
            }
        }

        /// <summary>
        /// Gets the number of harmonics.
        /// </summary>
        public Int32 NumberOfHarmonics {
            get { return this._Harmonics.Count; }
        }

        /// <summary>
        /// Gets a sorted array of harmonic numbers.
        /// </summary>
        public int[] HarmonicsList {
            get {
                //sorts the harmonics by their int representation
                List<int> lst = new List<int>(_Harmonics.Keys);
                // Dictionary order is unspecified, so the keys are sorted ascending here.
                lst.Sort();
                return lst.ToArray();
            }
        }

        /// <summary>
        /// normalization constant of the signal
        /// </summary>
        public float Nominal {
            set {
                this._Nominal = value;
                // The double copy is widened from the float, so NaN stays NaN.
                this._NominalDouble = value;
            }
            get {
                return this._Nominal;
            }
        }

        /// <summary>
        /// normalization constant of the signal, double version.
        /// </summary>
        public Double NominalDouble {
            get { return this._NominalDouble; }
        }

        /// <summary>
        /// gets tolerance of the signal
        /// </summary>
        public float Tolerance {
            get {
                return this._Tolerance;
            }
            set {
                this._Tolerance = value;
            }
        }

        /// <summary>
        /// Gets or sets the multiplier of this signal
        /// </summary>
        public float Multiplier {
            get {
                return this._Multiplier;
            }
            set {
                this._Multiplier = value;
            }
        }

        /// <summary>
        /// Gets or sets a Factor, to be used as an internal multiplier of harmonic values.
        /// </summary>
        public float Factor {
            get {
                return this._Factor;
            }
            set {
                this._Factor = value;
            }
        }

        /// <summary>
        /// Gets or sets the phase of this signal
        /// </summary>
        public CodesPhase Phase {
            get {
                return this._Phase;
            }
            set {
                this._Phase = value;
            }
        }

        public CompressionType CompressionType {
            get {
                return _CompressionType;
            }
            set {
                _CompressionType = value;
            }
        }
        #endregion Properties

        #region Public Methods


        /// <summary>
        /// An existing compressed blob is reused as is. Changes to harmonics or CompressionType
        /// after the first compression are not packed again until _CompressedData is cleared.
        /// Discarding empties the harmonics, and UnCompress rebuilds them from the blob.
        /// </summary>
        public override void Compress(Boolean DiscardData) {
            if (_CompressedData == null) {
                this._CompressedData = this.CompressHarmonicData(this._CompressionType);
            }
            if (DiscardData) {
                this._Harmonics.Clear();
            }
        }

        /// <summary>
        /// Does nothing when no blob is stored. Otherwise the current harmonics are replaced by the
        /// decoded ones.
        /// </summary>
        public override void UnCompress(Boolean DiscardCompressedData) {
            //if the compressed data is not stored, stop here
            if (this._CompressedData == null) {
                return;
            }

            this.UncompressRawData(_CompressedData);

            //discard the compressed data if it has to
            if (DiscardCompressedData) {
                this._CompressedData = null;
            }
        }

        /// <summary>
        /// Clones this BinaryCurrentVoltageSignal
        /// </summary>
        /// <param name="StartCycle"></param>
        /// <param name="NumberOfCycles"></param>
        /// <returns></returns>
        public override BinarySignal Clone(Int32 StartCycle, Int32 NumberOfCycles) {
            //create an empty, concrete binary signal (Voltage or Current)
            BinaryCurrentVoltageSignal ret = this.CreateConcrete();

            //It is impossible to construct a signal that is not binary (for instance, FENROBEXCurrentSignal)
            //If cloninging FENROBEXVoltageSignal, you will get BinaryVoltageSignal
            //If cloninging FENROBEXCurrentSignal, you will get BinaryCurrentSignal

            //add all harmonic to the new signal
            Dictionary<int, Harmonic>.Enumerator e = this._Harmonics.GetEnumerator();
            while (e.MoveNext()) {
                // Each harmonic is cloned to the requested cycle range. A harmonic left with three
                // values, whose last two slots are each 0 or 32768, is dropped.
                Harmonic h =
                    (Harmonic)e.Current.Value.Clone(StartCycle, NumberOfCycles);

                //make sure the harmonic is not only a Harmonic 0 with 0 values
                if (h.Data.Length != 3 || //it is worng to compare to Length==1 becuase
                                          //the len 1 always includes the NOC, so, len==1 means
                                          //that there are no wave data at all
                        (
                            ((h.Data[1] != 0) && (h.Data[1] != 32768))
                            ||
                            ((h.Data[2] != 0) && (h.Data[2] != 32768))
                    )) {
                    ret._Harmonics.Add(e.Current.Key, h);
                }
            }

            //make sure there is at least one single harmonic 
            if (ret._Harmonics.Count == 0) {
                // Keeps at least harmonic 0, so a clone is never empty.
                Harmonic h = new Harmonic(NumberOfCycles);
                ret._Harmonics.Add(0, h);
            }

            // Only these fields are carried over. Phase and CompressionType keep the new
            // instance's defaults.
            ret.NumberOfCycles = NumberOfCycles;

            //replicate important data
            ret.Multiplier = this._Multiplier;
            ret.Factor = this._Factor;
            ret.Nominal = this._Nominal;
            ret.Tolerance = this._Tolerance;

            return ret;
        }

        /// <summary>
        /// Joins 2 BinaryCurrentVoltageSignal together.
        /// </summary>
        /// <param name="Sig"></param>
        /// <returns></returns>
        public override BinarySignal Join(BinarySignal Sig) {
            BinaryCurrentVoltageSignal bcivSig1 = this;
            // Throws InvalidCastException when Sig is some other BinarySignal type.
            BinaryCurrentVoltageSignal bcivSig2 = (BinaryCurrentVoltageSignal)Sig;

            BinaryCurrentVoltageSignal joinRes = this.CreateConcrete();

            Dictionary<int, Harmonic>.Enumerator result = bcivSig1._Harmonics.GetEnumerator();
            Harmonic h1, h2, add;
            // A harmonic present in both signals is joined directly. One present only in the first
            // is padded with an empty harmonic of the second's cycle count, so every result covers
            // both cycle ranges.
            while (result.MoveNext()) {
                if (bcivSig2._Harmonics.ContainsKey(result.Current.Key)) {
                    h1 = result.Current.Value;
                    h2 = bcivSig2._Harmonics[result.Current.Key];

                    joinRes._Harmonics.Add(result.Current.Key, Harmonic.Join(h1, h2));
                }
                else {
                    add = (Harmonic)result.Current.Value.Clone();
                    add = add.Join(new Harmonic(bcivSig2.NumberOfCycles));
                    joinRes._Harmonics.Add(result.Current.Key, add);
                }
            }

            // Harmonics present only in the second signal get an empty prefix of the first
            // signal's cycle count, which keeps them aligned in time.
            result = bcivSig2._Harmonics.GetEnumerator();
            while (result.MoveNext()) {
                if (!bcivSig1._Harmonics.ContainsKey(result.Current.Key)) {
                    Harmonic add2 = new Harmonic(bcivSig1.NumberOfCycles);
                    add2 = add2.Join((Harmonic)result.Current.Value.Clone());
                    joinRes._Harmonics.Add(result.Current.Key, add2);
                }
            }

            // Metadata comes from the first signal only. Factor and Phase are not copied.
            joinRes.Multiplier = bcivSig1.Multiplier;
            joinRes.NumberOfCycles = bcivSig1.NumberOfCycles + bcivSig2.NumberOfCycles;

            joinRes.Nominal = bcivSig1.Nominal;
            joinRes.Tolerance = bcivSig1.Tolerance;

            return joinRes;
        }

        /// <summary>
        /// Multiplies the stored values in place. Factor is not reset, so a second call scales the
        /// data again.
        /// </summary>
        public void MultiplyHarmonicsByFactor() {
            //if there is not even one harmonic or if this is a multiplication by 1,0
            if ((_Harmonics == null)
                ||
                    (_Factor == 1f)
                ) {
                return;
            }

            foreach (Harmonic harmonic in _Harmonics.Values) {
                // Data is read in triples. Only slots k+1 (real) and k+2 (imaginary) are scaled;
                // slot k is left as is.
                for (int k = 0; k < harmonic.Data.Length; k += 3) {
                    float currentReal = FENROBEXConverters.Convert511ToFloat(harmonic.Data[k + 1]) * this._Factor;
                    float currentImag = FENROBEXConverters.Convert511ToFloat(harmonic.Data[k + 2]) * this._Factor;

                    //check if there is any overflow

                    if (currentReal >= 16) {
                        currentReal = 16;
                    }
                    else if (currentReal <= -16) {
                        currentReal = -16;
                    }

                    if (currentImag >= 16) {
                        currentImag = 16;

                    }
                    else if (currentImag <= -16) {
                        currentImag = -16;
                    }

                    harmonic.Data[k + 1] = FENROBEXConverters.ConvertFloatTo511(currentReal);
                    harmonic.Data[k + 2] = FENROBEXConverters.ConvertFloatTo511(currentImag);
                }
            }
        }

        /// <summary>
        /// A NaN tolerance stays NaN after the multiplication.
        /// </summary>
        public void MultiplyToleranceByFactor() {
            //if the is a multiplication by 1,0
            if (_Factor == 1f) {
                return;
            }

            // Applied each time it is called, like MultiplyHarmonicsByFactor.
            this._Tolerance *= this._Factor;
        }
        #endregion Public Methods

        #region Compress\Uncompress
        /// <summary>
        /// brings the harmonics into a raw bytes structure that can be dumped to disk.
        /// </summary>
        /// <param name="Compression"></param>
        /// <returns>a compressed byte array, prefixed by teh compression type id.</returns>
        protected byte[] CompressHarmonicData(CompressionType Compression) {
            // Record layout: 2 bytes harmonic number, 4 bytes count of values, then 2 bytes per
            // value, all in BitConverter byte order. For example, harmonic 3 with three values
            // takes 2+4+6 = 12 bytes.
            List<byte> ret = new List<byte>();
            Dictionary<int, Harmonic>.Enumerator e = this._Harmonics.GetEnumerator();
            ushort[] raw;
            while (e.MoveNext()) {
                //build the raw byte array that will be compressed
                raw = e.Current.Value.Data;
                // Only the low two bytes of the int key are written. This matches the UInt16 read
                // in UncompressRawData.
                byte[] harmonicNumber = BitConverter.GetBytes(e.Current.Key);
                ret.Add(harmonicNumber[0]);
                ret.Add(harmonicNumber[1]);

                byte[] len = BitConverter.GetBytes(raw.Length);
                ret.Add(len[0]);
                ret.Add(len[1]);
                ret.Add(len[2]);
                ret.Add(len[3]);

                for (int k = 0; k < raw.Length; k++) {
                    byte[] rawItem = BitConverter.GetBytes(raw[k]);
                    ret.Add(rawItem[0]);
                    ret.Add(rawItem[1]);
                }
            }

            byte[] rawData = ret.ToArray();

            byte[] compressedData = null;
            switch (Compression) {
                case CompressionType.Uncompressed:
                    compressedData = rawData;
                    break;

                case CompressionType.Zlib:
                    compressedData = ZLibWrapper.Compress(rawData);
                    break;

                case CompressionType.LZOx:
                    compressedData = LZOWrapper.Instance.Compress(rawData,
                        LZOWrapper.LZOCompressionAlgorithem.LZO1X_1);
                    break;

                case CompressionType.LZOz:
                    compressedData = LZOWrapper.Instance.Compress(rawData,
                        LZOWrapper.LZOCompressionAlgorithem.LZO1_15);
                    break;

                default:
                    throw new NotSupportedException("Compression type " + Compression + " not supported");
            }

            //add the compression type as a prefix
            byte[] ret2 = new byte[compressedData.Length + 2];
            // Two-byte id prefix. UncompressRawData accepts only ids 0, 1, 2 and 4, so these enum
            // values must map to the matching decoders.
            byte[] compressionType = BitConverter.GetBytes((UInt16)Compression);
            ret2[0] = compressionType[0];
            ret2[1] = compressionType[1];
            Array.Copy(compressedData, 0,
                ret2, 2, compressedData.Length);
            return ret2;
        }

        /// <summary>
        /// Converts compressed binary data intoas PQ-harmonic data.
        /// </summary>
        /// <param name="CompressedData">Compressed data, prefixed by the compression type id.</param>
        protected void UncompressRawData(Byte[] CompressedData) {
            //the first two bytes of a compressed binary are the compression type
            UInt16 compressionType = BitConverter.ToUInt16(CompressedData, 0);

            // The harmonics are cleared before decoding. A decode error leaves the signal empty.
            this._Harmonics.Clear();

            //the MaxHarmonic and NumberOfCycles is the same unless the CompressionType is changed
            //so lets set it to 0 so we won't be mislead
            this._MaxHarmonic = 0;

            byte[] raw = null;
            //save the compressed data (without the compression-id)
            switch (compressionType) {
                case 0: // uncompressed
                    raw = new byte[CompressedData.Length - 2];
                    Array.Copy(CompressedData, 2,
                        raw, 0, raw.Length);
                    break;

                case 1: // zlib
                    // The zlib wrapper is given the offset 2 to skip the prefix. The other cases
                    // copy the payload out first.
                    raw = ZLibWrapper.Uncompress(CompressedData, 2);
                    break;

                case 2: // lzo1x
                    byte[] rawData = new byte[CompressedData.Length - 2];
                    Array.Copy(CompressedData, 2,
                        rawData, 0,
                        rawData.Length);
                    raw = LZOWrapper.Instance.Decompress(rawData, LZOWrapper.LZODeCompressionAlgorithem.LZO1X, false);
                    break;

                case 4: // lzo1z
                    byte[] rawData2 = new byte[CompressedData.Length - 2];
                    Array.Copy(CompressedData, 2, rawData2, 0, rawData2.Length);

                    raw = LZOWrapper.Instance.Decompress(rawData2, LZOWrapper.LZODeCompressionAlgorithem.LZO1Z, false);
                    break;

                default:
                    throw new NotSupportedException("Compression type " + compressionType.ToString() + " not supported");
            }


            int idx = 0;
            while (idx < raw.Length) {
                // Each record needs its 6-byte header. A shorter tail means the data is truncated.
                if (raw.Length - idx < 6) {
                    throw new ArgumentException("Harmonic data is truncated", "CompressedData");
                }
                UInt16 harmonicNumber = BitConverter.ToUInt16(raw, idx);
                idx += 2;

                Int32 len = BitConverter.ToInt32(raw, idx);
                idx += 4;

                // len counts 2-byte values. Dividing the remaining bytes by 2 keeps the reads
                // inside the array.
                if (len < 0 || len > (raw.Length - idx) / 2) {
                    throw new ArgumentException("Harmonic data length is out of range", "CompressedData");
                }

                UInt16[] val = new UInt16[len];
                for (int k = 0; k < len; k++) {
                    val[k] = BitConverter.ToUInt16(raw, idx);
                    idx += 2;
                }

                // A repeated harmonic number in the data makes Dictionary.Add throw.
                this._Harmonics.Add((int)harmonicNumber, new Harmonic(val));

                this._MaxHarmonic = Math.Max(this._MaxHarmonic, (int)harmonicNumber);
            }
        }
        #endregion Compress\Uncompress
    }
}
