using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// The tests share the started site's database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calleria.Tests
{
    /// <summary>
    /// Calls a web service or page method of the started site as its callers do, and returns "d".
    /// </summary>
    public static class Site
    {
        public static readonly string Url = ConfigurationManager.AppSettings["SiteUrl"];

        public static JToken Call(string path, object args = null)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers["Content-Type"] = "application/json; charset=utf-8";
                return JObject.Parse(client.UploadString(Url + path, JsonConvert.SerializeObject(args ?? new object())))["d"];
            }
        }

        /// <summary>
        /// The headerdata string the tablets send: the object in a one-element JSON array.
        /// </summary>
        public static string Header(object data)
        {
            return "[" + JsonConvert.SerializeObject(data) + "]";
        }
    }
}
