/*
 * Builds and reads native memory for the tests, starts child processes, and gives file tests a
 * temporary folder. Memory comes from Module1.@new and is zero-filled. cstring lays out a header
 * followed by characters and returns a slot that points at the characters, and header and text
 * step back from that slot.
 */
using System;
using System.Diagnostics;
using System.IO;

// Native memory laid out as the native side lays it out (32-bit slots, ATL CStrings).
internal static unsafe class Native
{
    internal static T* zeroed<T>(int size) where T : unmanaged
    {
        byte* block = (byte*)Module1.@new((uint)size);
        for (int i = 0; i < size; i++)
        {
            block[i] = 0;
        }
        return (T*)block;
    }

    // {string manager, nDataLength, nAllocLength, nRefs}, then the chars and a 0.
    internal static cstring* cstring(string text, int refs = 1)
    {
        // The block is 16 header bytes plus text.Length+1 UTF-16 chars, so "one" takes 16 + 4*2 =
        // 24 bytes, and the zero-fill supplies the trailing 0.
        int* data = zeroed<int>(16 + (text.Length + 1) * 2);
        data[1] = text.Length;
        data[2] = text.Length;
        data[3] = refs;
        char* chars = (char*)(data + 4);
        for (int i = 0; i < text.Length; i++)
        {
            chars[i] = text[i];
        }
        // The returned slot holds only the address of the chars, 16 bytes past the header, and
        // header() depends on that offset.
        int* s = zeroed<int>(4);
        *s = (int)chars;
        return (cstring*)s;
    }

    internal static int* header(cstring* s)
    {
        return (int*)(*(int*)s - 16);
    }

    internal static string text(cstring* s)
    {
        return new string((char*)*(int*)s, 0, header(s)[1]);
    }

    internal static NHandle* stringSlot(void* m, int offset, string value)
    {
        return Module1.setString(Module1.allocString((NHandle*)((nint)m + offset)), value);
    }

    internal static Process runChild(string mode)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Native).Assembly.Location + "\" " + mode)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        Process child = Process.Start(start);
        // Waits at most 60 seconds and returns the process even if it has not exited.
        child.WaitForExit(60000);
        return child;
    }
}

// A folder of its own for each test that writes files.
public abstract class TempFolder : IDisposable
{
    protected readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    protected string file(string name, string content)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, content);
        return path;
    }
}
