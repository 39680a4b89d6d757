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
            Module1.yq(destination, false, 0);
            Module1.yn(destination, source, 0, (uint)0xffffffff);
        }

        public static unsafe void Release(NativeBuffer* buffer)
        {
            Module1.yq(buffer, true, 0);
        }

    }
}
