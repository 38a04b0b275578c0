// Stand-in for RalmeRex's JSON helper (not served by any registry): parses with Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace RalmeRex
{
    public static class FxJson
    {
        public static JToken parse(string json)
        {
            return JToken.Parse(json);
        }
    }
}
