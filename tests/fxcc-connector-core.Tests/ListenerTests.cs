/*
 * Puts a recording listener and an FxCCBoxerProgressModel into the handle slots of zeroed native
 * objects. The tests check that Module1 forwards progress, resets the model when the callback
 * adapter initializes, and clears a string-list handle on dispose.
 */
using System.Collections.Generic;
using RalmeRex.Connector.Core.Boxer;
using RalmeRex.interfaces;
using Xunit;

public unsafe class ListenerTests
{
    /// <summary>
    /// Keeps each (current, total) pair in call order.
    /// </summary>
    private class RecordingListener : IFxCallbackMessageListener
    {
        internal readonly List<long[]> progress = new List<long[]>();

        public void onProgress(long current, long total)
        {
            progress.Add(new[] { current, total });
        }
    }

    /// <summary>
    /// A 20-byte class with the listener at offset 12 and the model at 16, the slots that
    /// hasListenerAndProgressModel checks.
    /// </summary>
    private static slClassFxCCBoxerListenerCallbackAdapter* adapterClass(IFxCallbackMessageListener listener, FxCCBoxerProgressModel model)
    {
        slClassFxCCBoxerListenerCallbackAdapter* m = Native.zeroed<slClassFxCCBoxerListenerCallbackAdapter>(20);
        Module1.setCallbackListener(Module1.allocCallbackListener((CListenerCallback*)((nint)m + 12)), listener);
        Module1.setProgressModel(Module1.allocProgressModel((ProgressModelHandle*)((nint)m + 16)), model);
        return m;
    }

    [Fact]
    public void progress_reaches_the_listener()
    {
        RecordingListener listener = new RecordingListener();
        FxCCCallbackMessageListener* m = Native.zeroed<FxCCCallbackMessageListener>(8);
        Module1.setCallbackListener(Module1.allocCallbackListener((CListenerCallback*)((nint)m + 4)), listener);

        Module1.onProgress(m, 3, 10);

        Assert.Equal(new[] { new long[] { 3, 10 } }, listener.progress);
    }

    [Fact]
    public void initializing_the_callback_adapter_zeroes_its_progress_and_answers_whether_it_is_complete()
    {
        // Non-zero starting values make the reset visible.
        FxCCBoxerProgressModel model = new FxCCBoxerProgressModel { current = 5, total = 9 };

        Assert.True(Module1.initializeListenerCallbackAdapter(adapterClass(new RecordingListener(), model)));
        Assert.Equal(0, model.current);
        Assert.Equal(0, model.total);
        // With a null listener, initialization answers false.
        Assert.False(Module1.initializeListenerCallbackAdapter(adapterClass(null, new FxCCBoxerProgressModel())));
    }

    [Fact]
    public void disposing_a_string_list_listener_frees_its_handle()
    {
        FxCCStringListListener* m = Native.zeroed<FxCCStringListListener>(8);
        NListListener* slot = (NListListener*)((nint)m + 4);
        Module1.setStringList(Module1.allocStringList(slot), new List<string> { "kept" });
        Assert.Equal("kept", Module1.getStringList(slot)[0]);

        Module1.disposeStringListListener(m);

        // The handle slot reads zero once the listener is disposed.
        Assert.Equal(0, *(int*)slot);
    }
}
