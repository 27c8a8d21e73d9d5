using System;

namespace mkl
{
    /// <summary>
    /// VML declarations shared with VMLNative.
    /// </summary>
    internal sealed class VML
    {
        private VML()
        {
        }

        /// <summary>
        /// Error callback that VMLNative.vmlSetErrorCallBack registers with the native library; it
        /// receives the native error context and returns the native status code.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate int vmlDelegateErrorCallBack(IntPtr errorContext);
    }
}
