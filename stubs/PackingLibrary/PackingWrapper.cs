// Stand-in for PackingLibrary, the packer that the boxer adapter drives (not served by any
// registry): an ordered index of elements (name -> source file), written as a zip archive.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace PackingLibrary
{
    public class PackingWrapper
    {
        private readonly string packPath;

        private readonly List<KeyValuePair<string, string>> index = new List<KeyValuePair<string, string>>();

        public PackingWrapper(string packPath)
        {
            this.packPath = packPath;
        }

        public unsafe bool AddElement(void* path, bool replace)
        {
            string file = Marshal.PtrToStringAnsi((System.IntPtr)path);
            return addElement(file, Path.GetFileName(file), replace);
        }

        public unsafe bool AddElement(void* path, void* name, bool replace)
        {
            return addElement(Marshal.PtrToStringAnsi((System.IntPtr)path), Marshal.PtrToStringAnsi((System.IntPtr)name), replace);
        }

        public unsafe bool RemoveFile(void* name)
        {
            int at = find(Marshal.PtrToStringAnsi((System.IntPtr)name));
            if (at < 0)
            {
                return false;
            }
            index.RemoveAt(at);
            return true;
        }

        public bool WriteIndex()
        {
            try
            {
                using (ZipArchive pack = new ZipArchive(File.Create(packPath), ZipArchiveMode.Create))
                {
                    foreach (KeyValuePair<string, string> element in index)
                    {
                        using (Stream entry = pack.CreateEntry(element.Key).Open())
                        using (Stream source = File.OpenRead(element.Value))
                        {
                            source.CopyTo(entry);
                        }
                    }
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void FinalizeCommander()
        {
            index.Clear();
        }

        private bool addElement(string file, string name, bool replace)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            int at = find(name);
            if (at < 0)
            {
                index.Add(new KeyValuePair<string, string>(name, file));
            }
            else if (replace)
            {
                index[at] = new KeyValuePair<string, string>(name, file);
            }
            else
            {
                return false;
            }
            return true;
        }

        private int find(string name)
        {
            return index.FindIndex(element => element.Key == name);
        }
    }
}
