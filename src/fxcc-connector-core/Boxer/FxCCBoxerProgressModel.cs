namespace RalmeRex.Connector.Core.Boxer
{
    // The progress of a boxing run, as the listener callback adapter reports it.
    public class FxCCBoxerProgressModel
    {
        public long current;

        public long total;

        public void initialize()
        {
            current = 0;
            total = 0;
        }
    }
}
