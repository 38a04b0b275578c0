namespace RalmeRex.Connector.Core.Boxer
{
    // The managed object that a native boxer adapter's receiver slot holds.
    public class FxCCBoxerAdapterNativeReceiver
    {
    }
}
