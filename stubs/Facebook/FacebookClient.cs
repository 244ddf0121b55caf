// Stand-in for the Facebook C# SDK and Facebook's Graph API (neither can be had here):
// Get answers a Graph path from graph.json beside this file, parsed as the SDK parses JSON
// (objects as IDictionary<string, object>, arrays as lists of object).
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;

namespace Facebook
{
    public class FacebookClient
    {
        // the stand-in answers every token alike
        public FacebookClient(string accessToken)
        {
        }

        public object Get(string path)
        {
            string file = Path.Combine(HttpRuntime.AppDomainAppPath, "..", "stubs", "Facebook", "graph.json");
            var graph = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(file));
            // Drops the query string, whereas the Graph API applies it.
            return graph[path.Split('?')[0]];
        }
    }
}
