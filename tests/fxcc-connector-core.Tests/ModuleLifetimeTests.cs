/*
 * Checks the module's startup and shutdown: one test reads the static state and on-exit table left
 * by first use, and the other runs a child process and reads the order of its exit output.
 */
using Xunit;

public unsafe class ModuleLifetimeTests
{
    [Fact]
    public void first_use_initializes_the_module()
    {
        Assert.Equal(1, Module1.initialized);
        Assert.True(Module1.NeedsUninitialization());
        Assert.Equal(NativeStartupState.Initialized, Module1.__scrt_current_native_startup_state);
        Assert.Equal(ProgressState.Finished, Module1.initializedPerProcess);
        Assert.Equal(ProgressState.Finished, Module1.initializedPerAppDomain);
        Assert.True(Module1.IsLockAllocated());

        // Both bounds are stored encoded, and once decoded they should hold one entry,
        // destroyRegistrars.
        void** begin = (void**)Module1.DecodePointer(Module1.__onexitbegin_m);
        void** end = (void**)Module1.DecodePointer(Module1.__onexitend_m);
        delegate*<void> exitHandler = &Module1.destroyRegistrars;
        Assert.Equal(1, (int)(end - begin));
        Assert.True(*begin == exitHandler);
    }

    [Fact]
    public void exit_handlers_run_newest_first_when_the_module_shuts_down()
    {
        string output = Native.runChild("exit").StandardOutput.ReadToEnd();

        Assert.Equal("lock allocated: True\nsecond handler\nfirst handler\nlock allocated: False\n", output);
    }
}
