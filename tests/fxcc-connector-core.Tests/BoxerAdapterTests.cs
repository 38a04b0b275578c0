/*
 * Builds boxer adapter classes in zeroed memory, has Module1 create adapters from them, and checks
 * what each adapter reads from its class slots. The first test also drives the packer from adding
 * files to reading the written zip back.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

public unsafe class BoxerAdapterTests : TempFolder
{
    [Fact]
    public void the_adapter_packs_the_files_it_keeps()
    {
        string pack = Path.Combine(folder, "resources.pak");
        // The class is 24 zeroed bytes whose string slot at offset 12 holds the pack path.
        slClassFxCCBoxerAdapter* boxerClass = Native.zeroed<slClassFxCCBoxerAdapter>(24);
        Native.stringSlot(boxerClass, 12, pack);
        CXXCliWrapper* adapter = (CXXCliWrapper*)Module1.createBoxerAdapter(boxerClass);

        Assert.Equal(pack, Module1.getPath(adapter));
        Assert.Equal("resources", Module1.getResourceName(adapter));
        Assert.True(Module1.addElement(adapter, file("a.txt", "alpha")));
        // The third argument becomes the entry's name inside the pack.
        Assert.True(Module1.addElement(adapter, file("b.txt", "beta"), "data/b.bin"));
        Assert.True(Module1.addElement(adapter, file("c.txt", "gamma")));
        Assert.False(Module1.addElement(adapter, Path.Combine(folder, "missing.txt")));
        // A second removal of the same name finds nothing.
        Assert.True(Module1.removeElement(adapter, "c.txt"));
        Assert.False(Module1.removeElement(adapter, "c.txt"));
        Assert.True(Module1.writeIndex(adapter));

        using (ZipArchive zip = new ZipArchive(File.OpenRead(pack)))
        {
            // Entries keep insertion order, and c.txt, removed before writing, is absent.
            Assert.Equal(new[] { "a.txt", "data/b.bin" }, zip.Entries.Select(entry => entry.FullName));
            using (StreamReader reader = new StreamReader(zip.GetEntry("data/b.bin").Open()))
            {
                Assert.Equal("beta", reader.ReadToEnd());
            }
        }
        // finalizeCommander empties the index, so a.txt can no longer be removed.
        Module1.finalizeCommander(adapter);
        Assert.False(Module1.removeElement(adapter, "a.txt"));
    }

    [Fact]
    public void the_managed_adapter_takes_the_class_path_number_and_flag()
    {
        // Slots 12, 16 and 20 of the class end up in slots 4, 8 and 12 of the adapter.
        slClassFxCCBoxerAdapterManaged* boxerClass = Native.zeroed<slClassFxCCBoxerAdapterManaged>(24);
        Native.stringSlot(boxerClass, 12, "/packs/managed.pak");
        *(int*)((nint)boxerClass + 16) = 7;
        *(byte*)((nint)boxerClass + 20) = 1;

        FxCCBoxerAdapterManaged* adapter = (FxCCBoxerAdapterManaged*)Module1.createManagedBoxerAdapter(boxerClass);

        Assert.Equal("/packs/managed.pak", Module1.getString((NHandle*)((nint)adapter + 4)));
        Assert.Equal(7, Module1.getInt((CppInt*)((nint)adapter + 8)));
        Assert.True(Module1.getBool((CppBool*)((nint)adapter + 12)));
    }
}
