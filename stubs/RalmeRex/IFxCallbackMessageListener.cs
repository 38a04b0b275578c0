// Stand-in for RalmeRex.interfaces (not served by any registry): the listener that the
// connector's caller implements and hands in.
namespace RalmeRex.interfaces
{
    public interface IFxCallbackMessageListener
    {
        void onProgress(long current, long total);
    }
}
