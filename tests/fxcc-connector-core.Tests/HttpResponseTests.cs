/*
 * Wraps an FxHttpResponse built from a UTF-8 body into the handle slot at offset 4 of a zeroed
 * native response adapter. Each test calls Module1's response functions on it and reads their
 * native results back as byte buffers, JTokens or HTML nodes. JSON, HTML, base64 and empty bodies
 * are covered.
 */
using System.Text;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using RalmeRex.Connector.Core;
using RalmeRex.net.http;
using Xunit;

public unsafe class HttpResponseTests
{
    private static FxCCHttpResponseAdapter* adapterFor(string body)
    {
        FxCCHttpResponseAdapter* adapter = Native.zeroed<FxCCHttpResponseAdapter>(8);
        Module1.setHttpResponse(Module1.allocHttpResponse((native_http_response*)((nint)adapter + 4)), new FxHttpResponse(Encoding.UTF8.GetBytes(body)));
        return adapter;
    }

    /// <summary>
    /// Copies getByteBufferLength bytes from the buffer's data and decodes them as UTF-8.
    /// </summary>
    private static string text(ByteBuffer* buffer)
    {
        return Encoding.UTF8.GetString(FxCCHelper.toCLR(Module1.getByteBufferData(buffer), (int)Module1.getByteBufferLength(buffer)));
    }

    private static JToken token(JTokenBase* wrapper)
    {
        return Module1.getJToken((FxCCJTokenListener*)((nint)wrapper + 4));
    }

    [Fact]
    public void a_json_response_reaches_native_code_as_bytes_and_token()
    {
        string body = "{\"name\":\"fxcc\",\"size\":3}";
        FxCCHttpResponseAdapter* adapter = adapterFor(body);

        // The body is ASCII, so its byte length equals its character count.
        Assert.Equal(body.Length, Module1.responseDataLength(adapter));
        Assert.Equal(body, text(Module1.responseData(adapter)));
        Assert.Equal(3, (int)token(Module1.responseJson(adapter))["size"]);
    }

    [Fact]
    public void an_html_nodes_base64_payload_is_decoded()
    {
        // The base64 text sits between SE-TEXT comment markers, with its padding written as &#61;
        // entities; the expected decoded text is the one asserted below.
        FxCCHttpResponseAdapter* adapter = adapterFor("<div>\n <!-- SE-TEXT { -->aGVsbG8sIG5hdGl2ZQ&#61;&#61;<!-- } SE-TEXT -->\n</div>");
        nativeHtmlNode* node = (nativeHtmlNode*)Module1.responseHtml(adapter);

        Assert.Equal(HtmlNodeType.Document, Module1.getHtmlNode((CMethodCallResult*)((nint)node + 4)).NodeType);
        Assert.Equal("hello, native", text(Module1.innerTextToNative(node)));
        // Spaces around the body do not change the decoded result.
        Assert.Equal("hello, native", text(Module1.innerHtmlToNative((nativeHtmlNode*)Module1.responseHtml(adapterFor(" aGVsbG8sIG5hdGl2ZQ== ")))));
    }

    [Fact]
    public void a_base64_response_comes_back_decoded()
    {
        Assert.Equal("packed bytes", text(Module1.responseDataFromBase64(adapterFor("cGFja2VkIGJ5dGVz"))));
    }

    [Fact]
    public void no_token_for_a_body_that_is_not_json_and_nothing_for_an_empty_one()
    {
        Assert.True(Module1.responseJson(adapterFor("<html>not json</html>")) == null);

        // An empty body gives length 0 and null from every accessor.
        FxCCHttpResponseAdapter* empty = adapterFor("");
        Assert.Equal(0, Module1.responseDataLength(empty));
        Assert.True(Module1.responseData(empty) == null);
        Assert.True(Module1.responseDataFromBase64(empty) == null);
        Assert.True(Module1.responseJson(empty) == null);
        Assert.True(Module1.responseHtml(empty) == null);
    }

    [Fact]
    public void parse_json_reads_utf8_bytes()
    {
        // The ü takes two bytes in UTF-8, so the 31-character text is 32 bytes, and parseJson gets
        // that byte count.
        byte[] json = Encoding.UTF8.GetBytes("{\"city\":\"Z\u00fcrich\",\"files\":[1,2]}");
        fixed (byte* bytes = json)
        {
            JToken parsed = token(Module1.parseJson(null, bytes, json.Length));

            Assert.Equal("Z\u00fcrich", (string)parsed["city"]);
            Assert.Equal(2, ((JArray)parsed["files"]).Count);
        }
    }
}
