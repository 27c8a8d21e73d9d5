/*
 * Declares P/Invoke bindings to a custom MKL build's vector math routines: element-wise divide,
 * sine, cosine, multiply, add, hypotenuse and two-argument arctangent, plus calls that free thread
 * buffers and manage VML mode and error callbacks. The vs and vd entries use the process-wide mode
 * set by vmlSetMode, while each vms entry takes a mode for that call alone. Pointer overloads need
 * caller-pinned buffers of at least N elements; array overloads rely on the marshaler pinning the
 * blittable arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 1591

namespace mkl
{
    /// <summary>
    /// Skips the unmanaged-code permission stack walk on each call into these entry points.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal sealed class VMLNative
    {
        /// <summary>
        /// The private constructor keeps this a static-only holder of extern declarations.
        /// </summary>
        private VMLNative()
        {
        }

        #region Real single-precision vector math functions

        /// <summary>
        /// Computes Y[i] = A[i] / B[i] for the first N elements; N must not exceed the length of A,
        /// B or Y, since the native side reads and writes N elements unchecked.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vdDiv", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vdDiv(Int32 N,[In]Double[] A,[In]Double[] B, [Out]Double[] Y);


        #region Trigonometric Functions

        [DllImport("mkl_custom.dll", EntryPoint = "vsSin", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsSin(Int32 N, [In]Single[] A, [Out]Single[] Y);

        /// <summary>
        /// The mode argument applies only to this call and leaves the global mode from vmlSetMode
        /// unchanged.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vmsSin", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsSin(Int32 N, [In]Single* A, [Out]Single* Y, Int64 mode);

        [DllImport("mkl_custom.dll", EntryPoint = "vmsCos", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsCos(Int32 N, [In]Single* A, [Out]Single* Y, Int64 mode);

        [DllImport("mkl_custom.dll", EntryPoint = "vsCos", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsCos(Int32 N, [In]Single* A, [Out]Single* Y);


        [DllImport("mkl_custom.dll", EntryPoint = "vmsMul", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsMul(Int32 N, [In]Single* A, [In]Single* B, [Out]Single* Y, Int64 mode);


        [DllImport("mkl_custom.dll", EntryPoint = "vsMul", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsMul(Int32 N, [In]Single* A, [In]Single* B, [Out]Single* Y);


        [DllImport("mkl_custom.dll", EntryPoint = "vmsAdd", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsAdd(Int32 N, [In]Single* A, [In]Single* B, [Out]Single* Y, Int64 mode);


        [DllImport("mkl_custom.dll", EntryPoint = "vsAdd", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsAdd(Int32 N, [In]Single* A, [In]Single* B, [Out]Single* Y);


        /// <summary>
        /// Writes c[i] = sqrt(a[i]² + b[i]²); for example, a=3 and b=4 give 5.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vsHypot", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsHypot(Int32 N, [In]Single* a, [In]Single* b, [Out]Single* c);

        [DllImport("mkl_custom.dll", EntryPoint = "vmsHypot", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsHypot(Int32 N, [In]Single* a, [In]Single* b, [Out]Single* c, Int64 mode);

        /// <summary>
        /// a is the y operand and b the x operand, so a=1 and b=0 give about 1.5708, which is π/2.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vmsAtan2", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vmsAtan2(Int32 N, [In] Single* a, [In] Single* b, [Out] Single* c, Int64 mode);


        [DllImport("mkl_custom.dll", EntryPoint = "vsAtan2", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsAtan2(Int32 N, [In] Single* a, [In] Single* b, [Out] Single* c);

        /// <summary>
        /// Binds the same native vsCos as the pointer overload, but through managed arrays that the
        /// marshaler pins for the call.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vsCos", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int32 vsCos(Int32 N, [In]Single[] A, [Out]Single[] Y);
        #endregion


        [DllImport("mkl_custom.dll", EntryPoint = "mkl_thread_free_buffers", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern void mkl_thread_free_buffers();

        #endregion

        #region VML Service Functions
        /// <summary>
        /// Returns the previously active mode, which callers can pass back to restore it.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vmlSetMode", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern Int64 vmlSetMode(Int64 mode);

        /// <summary>
        /// The delegate passed in must stay referenced on the managed side while it is registered,
        /// because the native library keeps only a function pointer that the garbage collector
        /// cannot see.
        /// </summary>
        [DllImport("mkl_custom.dll", EntryPoint = "vmlSetErrorCallBack", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern VML.vmlDelegateErrorCallBack vmlSetErrorCallBack(VML.vmlDelegateErrorCallBack handle);

        [DllImport("mkl_custom.dll", EntryPoint = "vmlClearErrorCallBack", CallingConvention = CallingConvention.Cdecl)]
        unsafe internal static extern VML.vmlDelegateErrorCallBack vmlClearErrorCallBack();
        #endregion
    }
}
