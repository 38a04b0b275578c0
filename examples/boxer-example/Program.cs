/*
 * Packs the files named on the command line through the native boxer adapter, lists the entries of
 * the zip it wrote, then has the native side parse a small JSON text and prints the result. The
 * steps run in a fixed order: build the class object, create the adapter from it, add the files,
 * write the index, read back the path and resource name, finalize, then parse. The exit code is 2
 * without a pack argument, 1 when the pack can't be written, else 0.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

// Plays the native side: a boxer adapter class object in native memory, its adapter packing
// the files named on the command line, then parseJson on a small JSON text.
internal static class Program
{
    private static unsafe int Main(string[] args)
    {
        // Without a pack path there is nothing to build, so exit before any native memory is
        // allocated.
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: mono boxer-example.exe PACK [FILE...]");
            return 2;
        }

        slClassFxCCBoxerAdapter* boxerClass = (slClassFxCCBoxerAdapter*)Module1.@new(24);
        // The full pack path is stored at byte offset 12 of the 24-byte class object, which must
        // happen before the adapter is created from it.
        Module1.setString(Module1.allocString((NHandle*)((nint)boxerClass + 12)), Path.GetFullPath(args[0]));
        CXXCliWrapper* adapter = (CXXCliWrapper*)Module1.createBoxerAdapter(boxerClass);
        for (int i = 1; i < args.Length; i++)
        {
            // A rejected file is reported but doesn't stop the run; with "a b" and b rejected, the
            // pack still holds a.
            if (!Module1.addElement(adapter, Path.GetFullPath(args[i])))
            {
                Console.Error.WriteLine("not added: " + args[i]);
            }
        }
        if (!Module1.writeIndex(adapter))
        {
            Console.Error.WriteLine("the pack could not be written");
            return 1;
        }

        Console.WriteLine("path: " + Module1.getPath(adapter));
        Console.WriteLine("resource name: " + Module1.getResourceName(adapter));
        // Opening the path the adapter reports lists exactly the file it wrote.
        using (ZipArchive pack = new ZipArchive(File.OpenRead(Module1.getPath(adapter))))
        {
            foreach (ZipArchiveEntry entry in pack.Entries)
            {
                Console.WriteLine("entry: " + entry.FullName + " (" + entry.Length + " bytes)");
            }
        }
        Module1.finalizeCommander(adapter);

        // For "out.zip a b" this gives {"pack":"out.zip","files":2}.
        byte[] json = Encoding.UTF8.GetBytes("{\"pack\":\"" + Path.GetFileName(args[0]) + "\",\"files\":" + (args.Length - 1) + "}");
        // Pinning keeps the array still while the native parser reads json.Length bytes from it.
        fixed (byte* bytes = json)
        {
            JTokenBase* token = Module1.parseJson(null, bytes, json.Length);
            Console.WriteLine("json: " + Module1.getJToken((FxCCJTokenListener*)((nint)token + 4)).ToString(Formatting.None));
        }
        return 0;
    }
}
