/*
 * Handles a raw 24-byte struct only through pointers: CopyFrom zeroes the destination's ints at
 * offsets 16 and 20, then calls SDREngine string routines, and Release calls SDREngine.TidyString.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct NativeBuffer
    {
        public static unsafe void CopyFrom(NativeBuffer* destination, NativeBuffer* source)
        {
            *(int*)((IntPtr)destination + 16) = 0;
            *(int*)((IntPtr)destination + 20) = 0;
            SDREngine.TidyString(destination, false, 0);
            SDREngine.AssignString(destination, source, 0, 0xffffffff);
        }

        public static unsafe void Release(NativeBuffer* buffer)
        {
            SDREngine.TidyString(buffer, true, 0);
        }

    }
}
