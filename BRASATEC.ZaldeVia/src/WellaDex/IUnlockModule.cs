/*
 * Declares a COM interface, bound to its native counterpart by the GUID, with two methods. Each
 * method passes an int array by reference as a SAFEARRAY of 32-bit integers, so the callee may
 * replace it, and returns a VARIANT_BOOL marshalled as bool.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WellaDex
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier, Guid("CBC00A0F-5205-11D1-A694-444553540000")]
    public interface IUnlockModule
    {
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool UnlockA([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref int[] psalKey);
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool UnlockB([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I4)] ref int[] psalKey);
    }
}
