/*
 * HTTP string bodies with the media type text/json: the generic class serializes an object with
 * Json.NET, while the other sends a ready JSON string. A null encoding lets StringContent pick its
 * default.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace ZaldeVel
{
    public class JsonContent<T> : StringContent
    {
        public JsonContent(T content) : this(content, null)
        {
        }

        public JsonContent(T content, Encoding encoding) : base(JsonConvert.SerializeObject(content), encoding, "text/json")
        {
        }
    }

    public class JsonContent : StringContent
    {
        public JsonContent(string content) : this(content, null)
        {
        }

        public JsonContent(string content, Encoding encoding) : base(content, encoding, "text/json")
        {
        }
    }
}
