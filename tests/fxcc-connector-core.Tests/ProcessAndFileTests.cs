using System;
using System.Diagnostics;
using System.IO;
using RalmeRex.process;
using Xunit;

public unsafe class ProcessAndFileTests : TempFolder
{
    private static void waitFor(string path)
    {
        Stopwatch waited = Stopwatch.StartNew();
        // Started programs run on their own, so poll for up to 20 s; a timeout returns quietly and
        // the assertion fails afterwards.
        while (!File.Exists(path) && waited.ElapsedMilliseconds < 20000)
        {
            System.Threading.Thread.Sleep(50);
        }
    }

    [Fact]
    public void delete_files_deletes_what_the_native_vector_names()
    {
        string first = file("first.tmp", "1");
        string second = file("second.tmp", "2");
        CStringVector* files = Native.zeroed<CStringVector>(12);
        Module1.pushBackCString(files, Native.cstring(first));
        // A missing file in the middle must not stop the third file from being deleted.
        Module1.pushBackCString(files, Native.cstring(Path.Combine(folder, "never-made.tmp")));
        Module1.pushBackCString(files, Native.cstring(second));

        Module1.deleteFiles(null, files);

        Assert.False(File.Exists(first));
        Assert.False(File.Exists(second));
    }

    [Fact]
    public void the_controller_reports_this_process_and_its_children()
    {
        // Count relative to the starting value, because the runner may already have children.
        int before = Module1.numOfChildProcesses(null);
        Process[] children = { Process.Start("sleep", "30"), Process.Start("sleep", "30") };
        try
        {
            Assert.Equal(before + 2, Module1.numOfChildProcesses(null));
        }
        finally
        {
            foreach (Process child in children)
            {
                // The sleeps are killed in finally so they never outlive a failed assertion.
                child.Kill();
            }
        }
        Assert.Equal(Process.GetCurrentProcess().Id, Module1.getCurrentProcessId(null));
        Assert.True(Module1.isAlive(null));
    }

    [Fact]
    public void each_execute_call_starts_the_program_its_variable_names()
    {
        foreach (string variable in new[] { "FX_HOST_PROCESS", "FX_MEMREDUCT", "FX_EAT" })
        {
            // "$0.ran" is the script's own path plus .ran, which gives each variable its own
            // marker.
            string program = file(variable + ".sh", "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            Environment.SetEnvironmentVariable(variable, program);
        }
        try
        {
            Module1.executeHostProcess(null);
            Module1.executeMemreduct(null);
            Module1.executeEat(null);
        }
        finally
        {
            foreach (string variable in new[] { "FX_HOST_PROCESS", "FX_MEMREDUCT", "FX_EAT" })
            {
                // Wait before clearing the variable, because the call may return before the script
                // runs.
                waitFor(Path.Combine(folder, variable + ".sh.ran"));
                Environment.SetEnvironmentVariable(variable, null);
            }
        }
        Assert.True(File.Exists(Path.Combine(folder, "FX_HOST_PROCESS.sh.ran")));
        Assert.True(File.Exists(Path.Combine(folder, "FX_MEMREDUCT.sh.ran")));
        Assert.True(File.Exists(Path.Combine(folder, "FX_EAT.sh.ran")));
    }

    [Fact]
    public void kill_current_object_ends_the_process()
    {
        // This runs in a child, since killing the current object ends the whole process; expect a
        // non-zero exit and no output.
        Process child = Native.runChild("kill");

        Assert.True(child.HasExited);
        Assert.NotEqual(0, child.ExitCode);
        Assert.Equal("", child.StandardOutput.ReadToEnd());
    }

    [Fact]
    public void create_shortcut_writes_a_shortcut_to_this_program_on_the_desktop()
    {
        // Pointing the desktop at the temp folder makes the shortcut land there and get deleted
        // with it.
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", folder);
        try
        {
            Module1.createShortcut(null);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
        }
        string program = Environment.GetCommandLineArgs()[0];
        string shortcut = Path.Combine(folder, Path.GetFileNameWithoutExtension(program) + ".desktop");
        Assert.Contains("Exec=\"" + program + "\"", File.ReadAllText(shortcut));
    }
}
