// Stand-in for RalmeRex.process, the RalmeRex process library (not served by any registry):
// reads this machine's /proc, and starts the programs that FX_HOST_PROCESS, FX_MEMREDUCT
// and FX_EAT name (unset: nothing starts).
using System;
using System.Diagnostics;
using System.IO;

namespace RalmeRex.process
{
    public static class FxProcessChildController
    {
        private static readonly int parentId = parentOf(getCurrentProcessId());

        public static bool alive()
        {
            return Directory.Exists("/proc/" + parentId);
        }

        public static int getCurrentProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        public static int numOfChildProcesses()
        {
            int self = getCurrentProcessId();
            int count = 0;
            foreach (string directory in Directory.GetDirectories("/proc"))
            {
                if (int.TryParse(Path.GetFileName(directory), out int id) && parentOf(id) == self)
                {
                    count++;
                }
            }
            return count;
        }

        private static int parentOf(int id)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + id + "/stat");
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            catch (IOException)
            {
                return 0; // the process ended while the list was read
            }
        }
    }

    public static class FxProcessDeduplicator
    {
        public static void currentObjectKill()
        {
            Process.GetCurrentProcess().Kill();
        }
    }

    public static class FxProcess
    {
        public static void executeHostProcess()
        {
            execute("FX_HOST_PROCESS");
        }

        public static void executeMemreduct()
        {
            execute("FX_MEMREDUCT");
        }

        public static void executeEat()
        {
            execute("FX_EAT");
        }

        public static void createCurrentProcessShortcut(bool onDesktop)
        {
            string program = Environment.GetCommandLineArgs()[0];
            string folder = onDesktop ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : Path.GetDirectoryName(program);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Path.GetFileNameWithoutExtension(program) + ".desktop"),
                "[Desktop Entry]\nType=Application\nName=" + Path.GetFileNameWithoutExtension(program) + "\nExec=\"" + program + "\"\n");
        }

        private static void execute(string variable)
        {
            string program = Environment.GetEnvironmentVariable(variable);
            if (!string.IsNullOrEmpty(program))
            {
                Process.Start(new ProcessStartInfo(program) { UseShellExecute = false }).Dispose();
            }
        }
    }
}
