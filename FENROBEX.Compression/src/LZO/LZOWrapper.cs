/*
 * Loads a native LZO library at run time and exposes its compressors and decompressors to managed
 * code through one shared instance. The private constructor loads the DLL, binds the init and
 * version exports and runs the library's init routine. Compress and Decompress then look up their
 * export by name on every call and invoke it through a Cdecl delegate. Compress appends the source
 * length as four bytes after the packed data, and Decompress reads those four bytes back to size
 * its output buffer. The module handle is static, and every compressor call reuses one cached work
 * buffer whose checks run under _MemorySync.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Web.Hosting;

namespace FENROBEX.Compression.LZO
{
    /// <summary>
    /// Wrapper class for LZO1x-999
    /// </summary>
    public class LZOWrapper
    {
        #region Constructor/Destructor

        /// <summary>
        /// PRIVATE! Use LZOWrapper.Instance
        /// </summary>
        private LZOWrapper()
        {
            // Prefers the copy of the DLL in the web application's bin folder.
            string path = HostingEnvironment.MapPath("~/bin/lzo202.dll");
            
            // When MapPath returns null, LoadLibrary gets the bare file name and the Windows DLL
            // search order decides which file is loaded.
            if (path == null) path = "lzo202.dll";
            // LoadLibrary returns a zero handle on failure, which becomes an exception, so no
            // instance exists without a loaded module.
            _hMod = LoadLibrary(path);
            if (_hMod == IntPtr.Zero)
                throw new Exception("Initialization of LZO-Compressor failed !");
            // The work buffer cache and its lock are created only after the DLL loaded, and every
            // compressor case in Compress relies on both.
            this._WorkMemory = new ThreadSafeMemory();
            this._MemorySync = new object();
            // Exports are found by exact name, and the resulting pointers are wrapped as Cdecl
            // delegates matching the native signatures declared below.
            IntPtr ptr = GetProcAddress(_hMod, "__lzo_init_v2");
            IntPtr ptr2 = GetProcAddress(_hMod, "lzo_version_string");
            IntPtr ptr3 = GetProcAddress(_hMod, "lzo_version_date");
            
            __lzo_init_v2 func = (__lzo_init_v2)Marshal.GetDelegateForFunctionPointer(ptr, typeof(__lzo_init_v2));
            this.version_string = (__lzo_version_string)Marshal.GetDelegateForFunctionPointer(ptr2, typeof(__lzo_version_string));
            this.version_date = (__lzo_version_date)Marshal.GetDelegateForFunctionPointer(ptr3, typeof(__lzo_version_date));

            bool includeZlib = false;
            // _SizeOfDictT is the multiplier for the work buffers of the 1 and 1_15 compressors,
            // and with includeZlib false it is 24, giving 16384 × 24 = 393216 and 32768 × 24 =
            // 786432 bytes.
            _SizeOfDictT = (includeZlib) ? 36 : 24;

            // The init routine returns 0 on success; any other value aborts construction, and
            // because Instance assigns _LZO only after the constructor returns, the singleton
            // stays null and a later Instance call tries again.
            int result = func(0x2010, 2, 4, 4, 4, 4, 4, 4, 4, _SizeOfDictT);
            
            if (result != 0)
                throw new Exception("Initialization of LZO-Compressor failed !");
        }

        /// <summary>
        /// Frees the DLL only while this object is still the registered singleton, so an instance
        /// already dropped by KillInstance does not release a module loaded afterwards.
        /// </summary>
        ~LZOWrapper()
        {
            if (_LZO == this)
            {
                ReleaseDLL();
                _LZO = null;
            }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Static module handle set by the constructor and passed to every GetProcAddress lookup in
        /// Compress and Decompress.
        /// </summary>
        static IntPtr _hMod = IntPtr.Zero;
        /// <summary>
        /// The singleton, created lazily by Instance and cleared by KillInstance or the finalizer.
        /// </summary>
        private static LZOWrapper _LZO;
        private int _SizeOfDictT;
        /// <summary>
        /// Cached compressor work buffer reused across Compress calls; its length decides whether
        /// it fits the chosen algorithm or must be replaced.
        /// </summary>
        private ThreadSafeMemory _WorkMemory;
        /// <summary>
        /// Held while the cached buffer is checked, fetched or replaced.
        /// </summary>
        private object _MemorySync;
        /// <summary>
        /// Serializes creation and teardown of _LZO.
        /// </summary>
        static Object _InstanceSync = new Object();

        static void ReleaseDLL()
        {
            if (_hMod != IntPtr.Zero)
            {
                // Calls FreeLibrary until it reports failure, so the module is released however
                // many times it was loaded.
                while (FreeLibrary(_hMod)) { }
            }
        }

        /// <summary>
        /// Checks whether the last 32 bytes are 0x00... That indicates a corrupted file
        /// </summary>
        /// <param name="Data">data</param>
        /// <returns>true if zeroed</returns>
        private static bool IsLast32BytesAreZero(byte[] Data)
        {
            // Inputs shorter than 32 bytes are never flagged, so short buffers skip this check.
            if (Data.Length < 32)
            {
                return false;
            }
            // Scans only the final 32 positions: a 100-byte array checks indices 68 to 99 and
            // stops at the first nonzero byte.
            for (Int32 i = Data.Length - 32; i < Data.Length; i++)
            {
                if (Data[i] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string hModule);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        #endregion

        #region Singleton functions

        /// <summary>
        /// Constructs the instance under _InstanceSync so concurrent first callers load the DLL
        /// once; a failing constructor throws out of this getter and leaves _LZO null.
        /// </summary>
        public static LZOWrapper Instance
        {
            get
            {
                lock (_InstanceSync)
                {
                    if (_LZO == null)
                    {
                        _LZO = new LZOWrapper();
                    }
                    return _LZO;
                }
            }
        }

        /// <summary>
        /// Frees the DLL, disposes the cached work buffer and clears the singleton, so the next
        /// Instance call loads the library again. An instance reference kept by a caller still
        /// holds delegates bound to the released module.
        /// </summary>
        public static void KillInstance()
        {
            lock (_InstanceSync)
            {
                if (_LZO != null)
                {
                    ReleaseDLL();
                    _LZO._WorkMemory.Dispose();
                    _LZO = null;
                }
            }
        }

        #endregion

        #region NativeMethods

        /// <summary>
        /// The versioning identification. Useful for debuging DLL
        /// </summary>
        private LZOWrapper.__lzo_version_string version_string;

        private LZOWrapper.__lzo_version_date version_date;

        /// <summary>
        /// Each compressor and decompressor signature takes the input buffer and its length, the
        /// output buffer, the output length by reference and a work buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1x_1_compress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1x_decompress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1x_1_15_compress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1x_999_compress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        /// <summary>
        /// Takes ten Int32 values, which the constructor passes positionally.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo_init_v2(Int32 up, Int32 p1, Int32 p2, Int32 p3, Int32 p4, Int32 p5, Int32 p6, Int32 p7, Int32 p8, Int32 p9);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr __lzo_version_string();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr __lzo_version_date();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1z_1_compress(byte[] src, uint src_len, byte[] dst, ref uint dst_len, byte[] wrkmem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1z_decompress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1z_999_compress(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 __lzo1x_decompress_safe(
             byte[] src,
            uint src_len,
            byte[] dst,
            ref uint dst_len,
            byte[] wrkmem);

        #endregion

        #region Methods

        /// <summary>
        /// Converts the null-terminated ANSI string the library returns into a managed string.
        /// </summary>
        public string Version
        {
            get
            {
                return Marshal.PtrToStringAnsi(version_string());
            }
        }

        public string VersionDate
        {
            get
            {
                return Marshal.PtrToStringAnsi(version_date());
            }
        }



        /// <summary>
        /// Selects which compressor export Compress binds; any value outside these makes Compress
        /// return null.
        /// </summary>
        public enum LZOCompressionAlgorithem
        {
            LZO_1x_1 = 0,
            LZO_1x_1_15,
            LZO_1x_999,
            LZO_1z_1,
            LZO_1z_999
        };

        /// <summary>
        /// Selects the lzo1x or lzo1z safe decompressor export in Decompress.
        /// </summary>
        public enum LZODeCompressionAlgorithem
        {
            LZO_1x,
            LZO_1z
        };

        /// <summary>
        /// Compress a table with huge redundancy
        /// </summary>
        /// <param name="src">Source data (unpacked)</param>
        /// <param name="Alg">compression algorithem</param>
        /// <returns>packed array or NULL on error</returns>
        public byte[] Compress(byte[] src, LZOWrapper.LZOCompressionAlgorithem Alg)
        {
            // Output capacity: a 1000-byte source gives 1000 + 15 + 16 + 3 + 4 = 1038 bytes. src
            // must not be null, since its Length is read first.
            byte[] dst = new byte[src.Length + src.Length / 64 + 16 + 3 + 4];
            UInt32 sizeOfTOut = 0;
            // Receives the native status code, where 0 means success.
            Int32 index = -1;
            switch (Alg)
            {
                case LZOCompressionAlgorithem.LZO_1x_1:
                    // The export is resolved on every call rather than cached.
                    IntPtr ptr = GetProcAddress(_hMod, "lzo1x_1_compress");
                    __lzo1z_1_compress func = (__lzo1z_1_compress)Marshal.GetDelegateForFunctionPointer(ptr, typeof(__lzo1z_1_compress));
                    byte[] wrkmem = null;

                    lock (_MemorySync)
                    {

                    // Reuses the cached buffer only if its length equals 16384 × _SizeOfDictT
                    // (393216 bytes with 24); otherwise a new one is allocated and stored, so
                    // alternating between algorithms with different sizes reallocates each time.
                    if (_WorkMemory.HasValue())
                    {
                        wrkmem = _WorkMemory.GetValue();

                            if (wrkmem.Length != 16384 * _SizeOfDictT)
                        {
                                wrkmem = new byte[16384 * _SizeOfDictT];
                            _WorkMemory.SetValue(wrkmem);
                        }
                    }
                    else
                    {
                            wrkmem = new byte[16384 * _SizeOfDictT];
                        _WorkMemory.SetValue(wrkmem);
                    }

                        if (wrkmem.Length != 16384 * _SizeOfDictT)
                        {
                            wrkmem = new byte[16384 * _SizeOfDictT];
                            _WorkMemory.SetValue(wrkmem);
                        }
                    }
                    // The native call runs after the lock is released, writing into dst and
                    // setting sizeOfTOut to the packed length.
                    index = func(
                        src,
                        (uint)src.Length,
                        dst,
                        ref sizeOfTOut,
                        wrkmem);
                    break;
                case LZOCompressionAlgorithem.LZO_1x_1_15:
                    IntPtr ptr2 = GetProcAddress(_hMod, "lzo1x_1_15_compress");
                    __lzo1x_1_15_compress func2 = (__lzo1x_1_15_compress)Marshal.GetDelegateForFunctionPointer(ptr2, typeof(__lzo1x_1_15_compress));
                    byte[] wrkmem2 = null;

                    lock (_MemorySync)
                    {

                    // Same reuse rule, with the size 32768 × _SizeOfDictT (786432 bytes with 24).
                    if (_WorkMemory.HasValue())
                    {
                        wrkmem2 = _WorkMemory.GetValue();
                            
                            if (wrkmem2.Length != 32768 * _SizeOfDictT)
                        {
                                wrkmem2 = new byte[32768 * _SizeOfDictT];
                            _WorkMemory.SetValue(wrkmem2);
                        }
                    }
                    else
                    {
                            wrkmem2 = new byte[32768 * _SizeOfDictT];
                        _WorkMemory.SetValue(wrkmem2);
                    }

                        if (wrkmem2.Length != 32768 * _SizeOfDictT)
                    {
                            wrkmem2 = new byte[32768 * _SizeOfDictT];
                        _WorkMemory.SetValue(wrkmem2);
                        }
                    }
                    index = func2(
                        src,
                        (uint)src.Length,
                        dst,
                        ref sizeOfTOut,
                        wrkmem2);
                    break;
                case LZOCompressionAlgorithem.LZO_1x_999:
                    IntPtr ptr3 = GetProcAddress(_hMod, "lzo1x_999_compress");
                    __lzo1x_999_compress func3 = (__lzo1x_999_compress)Marshal.GetDelegateForFunctionPointer(ptr3, typeof(__lzo1x_999_compress));
                    byte[] wrkmem3 = null;

                    lock (_MemorySync)
                    {

                    // The 999 compressors use a fixed 14 × 32768 = 458752-byte buffer that does
                    // not depend on _SizeOfDictT.
                    if (_WorkMemory.HasValue())
                    {
                        wrkmem3 = _WorkMemory.GetValue();

                            if (wrkmem3.Length != 14 * 32768)
                        {
                                wrkmem3 = new byte[14 * 32768];
                            _WorkMemory.SetValue(wrkmem3);
                        }
                    }
                    else
                    {
                            wrkmem3 = new byte[14 * 32768];
                        _WorkMemory.SetValue(wrkmem3);
                    }

                        if (wrkmem3.Length != 14 * 32768)
                        {
                            wrkmem3 = new byte[14 * 32768];
                            _WorkMemory.SetValue(wrkmem3);
                        }
                    }
                    index = func3(
                        src,
                        (uint)src.Length,
                        dst,
                        ref sizeOfTOut,
                        wrkmem3);
                    break;
                case LZOCompressionAlgorithem.LZO_1z_1:
                    IntPtr ptr4 = GetProcAddress(_hMod, "lzo1z_1_compress");
                    __lzo1z_1_compress func4 = (__lzo1z_1_compress)Marshal.GetDelegateForFunctionPointer(ptr4, typeof(__lzo1z_1_compress));
                    byte[] wrkmem4 = null;

                    lock (_MemorySync)
                    {

                        // Same 16384 × _SizeOfDictT size as the LZO_1x_1 case, so these two
                        // algorithms can share the cached buffer without reallocating.
                        if (_WorkMemory.HasValue())
                        {
                            wrkmem4 = _WorkMemory.GetValue();

                            if (wrkmem4.Length != 16384 * _SizeOfDictT)
                            {
                                wrkmem4 = new byte[16384 * _SizeOfDictT];
                                _WorkMemory.SetValue(wrkmem4);
                            }
                        }
                        else
                        {
                            wrkmem4 = new byte[16384 * _SizeOfDictT];
                            _WorkMemory.SetValue(wrkmem4);
                        }

                        if (wrkmem4.Length != 16384 * _SizeOfDictT)
                    {
                            wrkmem4 = new byte[16384 * _SizeOfDictT];
                        _WorkMemory.SetValue(wrkmem4);
                        }
                    }
                    index = func4(
                        src,
                        (uint)src.Length,
                        dst,
                        ref sizeOfTOut,
                        wrkmem4);
                    break;
                case LZOCompressionAlgorithem.LZO_1z_999:
                    IntPtr ptr5 = GetProcAddress(_hMod, "lzo1z_999_compress");
                    __lzo1z_999_compress func5 = (__lzo1z_999_compress)Marshal.GetDelegateForFunctionPointer(ptr5, typeof(__lzo1z_999_compress));
                    byte[] wrkmem5 = null;

                    lock (_MemorySync)
                    {

                        // Same 458752-byte size as LZO_1x_999, so the two 999 compressors share
                        // the cached buffer.
                        if (_WorkMemory.HasValue())
                        {
                            wrkmem5 = _WorkMemory.GetValue();

                            if (wrkmem5.Length != 14 * 32768)
                            {
                                wrkmem5 = new byte[14 * 32768];
                                _WorkMemory.SetValue(wrkmem5);
                            }
                        }
                        else
                        {
                            wrkmem5 = new byte[14 * 32768];
                            _WorkMemory.SetValue(wrkmem5);
                        }

                        if (wrkmem5.Length != 14 * 32768)
                        {
                            wrkmem5 = new byte[14 * 32768];
                            _WorkMemory.SetValue(wrkmem5);
                        }
                    }

                    index = func5(
                        src,
                        (uint)src.Length,
                        dst,
                        ref sizeOfTOut,
                        wrkmem5);
                    break;
                default:
                    // Unknown algorithm values return null without calling native code.
                    return null;
            }

            // A nonzero native status is reported as null, not as an exception.
            if (index != 0)
                return null;

            // The result is the packed bytes followed by four length bytes: 1000 source bytes
            // packed to 200 give a 204-byte array whose last four bytes hold 1000.
            UInt32 idx2 = sizeOfTOut + 4;
            byte[] dst2 = new byte[idx2];
            Array.Copy(dst, 0, dst2, 0, sizeOfTOut);
            // BitConverter writes in the machine's byte order, little-endian on x86 and x64;
            // Decompress's EndianSwitch reverses that order when reading.
            byte[] data = BitConverter.GetBytes(src.Length);
            Array.Copy(data, 0, dst2, sizeOfTOut, 4);
            return dst2;
        }

        /// <summary>
        /// Decompress a table with huge redundancy
        /// </summary>
        /// <param name="src">The array of compressed data. The original vector length length is stored in the last int32</param>
        /// <param name="Method">Decompression method</param>
        /// <param name="EndianSwitch">Endianness. The original vector length length is stored in the last int32</param>
        /// <returns>Decompressed array. NULL on Error</returns>
        public byte[] Decompress(byte[] src, LZOWrapper.LZODeCompressionAlgorithem Method, bool EndianSwitch)
        {
            if (src == null)
                throw new ArgumentNullException("src");

            // At least the four trailing length bytes are required.
            if (src.Length < 4)
            {
                throw new ErrorDecompressingException("Compressed data is too short to contain the original vector length.");
            }

            // Runs before the length field is read, so such input is rejected without allocating.
            if (IsLast32BytesAreZero(src))
            {
                throw new ErrorDecompressingException("Last 32 bytes are zero, this is probebly a file error.");
            }
            // Reads the original length from the last four bytes in machine byte order.
            UInt32 origlen = (UInt32)BitConverter.ToInt32(src, src.Length - 4);
            if (EndianSwitch)
            {
                // Reverses the byte order: 0x00001000 (4096) becomes 0x00100000 (1048576).
                origlen = ((origlen & 0xFFu) << 24) | ((origlen & 0xFF00u) << 8) | ((origlen & 0xFF0000u) >> 8) | (((origlen & 0xFF000000u) >> 24));
            }
            // Caps the output allocation at 0x8000000 bytes (128 MiB); a length read in the wrong
            // byte order can exceed this and is rejected before allocating.
            if (origlen > 0x8000000u) //134 217 728
            {
                throw new ErrorDecompressingException("Original vector length is too big.");
            }
            byte[] dst = new byte[origlen];
            // Goes in as the capacity of dst and comes back as the number of bytes actually
            // written.
            UInt32 toutlen = (uint)origlen;
            // The trailing length field is excluded from the input handed to the decompressor.
            UInt32 srclen = (UInt32)(src.Length - 4);
            try
            {
                switch (Method)
                {
                    case LZODeCompressionAlgorithem.LZO_1x:
                        // Resolved by name on each call, and no work buffer is passed.
                        IntPtr ptr = GetProcAddress(_hMod, "lzo1x_decompress_safe");
                        __lzo1x_decompress_safe func = (__lzo1x_decompress_safe)Marshal.GetDelegateForFunctionPointer(ptr, typeof(__lzo1x_decompress_safe));
                        Int32 retVal = func(src, srclen, dst, ref toutlen, null);
                        if (retVal != 0)
                        {
                            throw new ErrorDecompressingException("Result is not 0. res=" + retVal);
                        }
                        // A success status with a different byte count means the data and the
                        // length field disagree, so it is also treated as an error.
                        if (toutlen != origlen)
                        {
                            throw new ErrorDecompressingException("outlen = " + toutlen + " origlen = " + origlen);
                        }
                        break;
                    case LZODeCompressionAlgorithem.LZO_1z:
                        IntPtr ptr2 = GetProcAddress(_hMod, "lzo1z_decompress_safe");
                        __lzo1z_decompress func2 = (__lzo1z_decompress)Marshal.GetDelegateForFunctionPointer(ptr2, typeof(__lzo1z_decompress));
                        Int32 retVal2 = func2(src, srclen, dst, ref toutlen, null);
                        if (retVal2 != 0)
                        {
                            throw new ErrorDecompressingException("Result is not 0. res=" + retVal2);
                        }
                        if (toutlen != origlen)
                        {
                            throw new ErrorDecompressingException("outlen = " + toutlen + " origlen = " + origlen);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every exception from the try block, including the ErrorDecompressingException
                // instances thrown above, is wrapped again, so callers find the detailed message
                // in InnerException.
                throw new ErrorDecompressingException("Unknown LZO decompression error", ex);
            }
            return dst;
        }

        public void ClearWorkMemory()
        {
            _WorkMemory.ClearValue();
        }


        /// <summary>
        /// Thrown by Decompress for every failure it reports other than a null src.
        /// </summary>
        public class ErrorDecompressingException : Exception
        {
            public ErrorDecompressingException(string Message, Exception Inner) : base(Message, Inner) { }
            public ErrorDecompressingException(string Message) : base(Message) { }
        }
        #endregion
    }
}
