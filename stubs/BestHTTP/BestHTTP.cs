// Replacement of the BestHTTP Asset Store package: HTTPRequest sends for real with System.Net.Http and then
// calls its callback with the response, or with null where no answer comes. Bodies are handed on raw.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Uri uri;
        private readonly HTTPMethods method;
        private readonly OnRequestFinishedDelegate callback;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public byte[] RawData;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Sends and waits for the answer, then calls the callback on the calling thread before
        /// Send returns. Real BestHTTP instead sends in the background and calls back later from
        /// its update loop, so in this stub the code after Send runs after the callback.
        /// </summary>
        public void Send()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            HTTPResponse response = null;
            try
            {
                using (HttpResponseMessage answer = client.Send(message))
                {
                    MemoryStream body = new MemoryStream();
                    answer.Content.ReadAsStream().CopyTo(body);
                    response = new HTTPResponse((int)answer.StatusCode, body.ToArray(), answer.Headers.Concat(answer.Content.Headers));
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
            }
            callback(this, response);
        }
    }

    public class HTTPResponse
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        internal HTTPResponse(int statusCode, byte[] data, IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            StatusCode = statusCode;
            Data = data;
            foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
            {
                this.headers[header.Key] = header.Value.First();
            }
        }

        public string GetFirstHeaderValue(string name)
        {
            return headers.TryGetValue(name, out string value) ? value : null;
        }
    }
}

namespace BestHTTP.Decompression.Zlib
{
    public class GZipStream
    {
        public static string UncompressString(byte[] compressed)
        {
            using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

namespace BestHTTP.SignalR.JsonEncoders
{
    public class LitJsonEncoder
    {
        public string Encode(object obj)
        {
            return LitJson.JsonMapper.ToJson(obj);
        }
    }
}

namespace BestHTTP.JSON { }

namespace BestHTTP.Compression { }

namespace BestHTTP.SignalR.Transports { }
