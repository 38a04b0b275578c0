// Stand-in for RalmeRex.io, the RalmeRex file library (not served by any registry).
using System.Collections.Generic;
using System.IO;

namespace RalmeRex.io
{
    public static class FxFileHelper
    {
        public static void deleteFile(ICollection<string> files)
        {
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
