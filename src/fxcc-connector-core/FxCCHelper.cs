using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RalmeRex.Connector.Core
{
    // Moves data between the managed side and the native side's buffers and strings.
    internal static class FxCCHelper
    {
        internal static unsafe ByteBuffer* toNative(byte[] data)
        {
            ByteBuffer* buffer = (ByteBuffer*)Module1.@new(16);
            fixed (byte* bytes = data)
            {
                return Module1.createByteBuffer(buffer, bytes, (uint)data.Length, true);
            }
        }

        internal static unsafe byte[] toCLR(byte* buffer, int length)
        {
            byte[] clrBytes = new byte[length];
            Marshal.Copy((System.IntPtr)buffer, clrBytes, 0, length);
            return clrBytes;
        }

        internal static unsafe List<string> toCLR(CStringVector* strings)
        {
            List<string> ret = new List<string>();
            for (int* ptr = (int*)*(int*)strings; ptr != (int*)*(int*)((nint)strings + 4); ptr++)
            {
                ret.Add(new string((char*)*ptr, 0, *(int*)(*ptr - 12)));
            }
            return ret;
        }
    }
}

// Named by Module1.cs's usings; none of its types is used there.
namespace RalmeRex.Connector.Core.Internals
{
}
