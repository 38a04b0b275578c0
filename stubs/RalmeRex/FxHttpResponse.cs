// Stand-in for RalmeRex.net.http, the RalmeRex HTTP library (not served by any registry):
// a response made from its body bytes, read as base64, JSON (Newtonsoft.Json) or HTML (HtmlAgilityPack).
using System;
using System.Text;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalmeRex.net.http
{
    public class FxHttpRequest
    {
    }

    public class FxHttpResponse
    {
        public FxHttpResponse(byte[] responseData)
        {
            ResponseData = responseData;
        }

        public byte[] ResponseData { get; }

        public bool hasResponseData()
        {
            return ResponseData != null && ResponseData.Length != 0;
        }

        public byte[] responseDataFromBase64()
        {
            return Convert.FromBase64String(responseText());
        }

        public JToken responseJson()
        {
            try
            {
                return FxJson.parse(responseText());
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        public HtmlDocument responseHtml()
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(responseText());
            return document;
        }

        private string responseText()
        {
            return Encoding.UTF8.GetString(ResponseData);
        }
    }
}
