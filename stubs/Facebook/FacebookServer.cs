// Stand-in for Facebook's services: the Graph API and the login and logout pages, answered from a graph
// held in memory, read at start from the file that FACEBOOK_GRAPH names, else from graph.json beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Facebook
{
    public static class FacebookServer
    {
        static readonly Dictionary<string, object> graph = Load();

        static Dictionary<string, object> Section(string name)
        {
            if (!graph.ContainsKey(name)) graph[name] = new Dictionary<string, object>();
            return (Dictionary<string, object>)graph[name];
        }

        static Dictionary<string, object> Load()
        {
            var path = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH") ?? Path.Combine(AppContext.BaseDirectory, "graph.json");
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                return (Dictionary<string, object>)FromJson(document.RootElement);
            }
        }

        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetInt64();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static object Field(Dictionary<string, object> o, string key)
        {
            return o.ContainsKey(key) ? o[key] : null;
        }

        static List<object> List(Dictionary<string, object> o, string key)
        {
            if (!o.ContainsKey(key)) o[key] = new List<object>();
            return (List<object>)o[key];
        }

        static Dictionary<string, object> Ref(Dictionary<string, object> section, string id)
        {
            var o = section.ContainsKey(id) ? (Dictionary<string, object>)section[id] : new Dictionary<string, object>();
            return new Dictionary<string, object> { { "id", id }, { "name", Field(o, "name") } };
        }

        static Dictionary<string, object> Data(IEnumerable<object> items)
        {
            return new Dictionary<string, object> { { "data", items.ToList() } };
        }

        static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'");
        }

        static Dictionary<string, object> Comment(Dictionary<string, object> c)
        {
            var users = Section("users");
            return new Dictionary<string, object>
            {
                { "id", c["id"] }, { "from", Ref(users, (string)Field(c, "from") ?? "") },
                { "message", Field(c, "message") ?? "" }, { "created_time", Field(c, "created_time") }
            };
        }

        static IEnumerable<Dictionary<string, object>> Comments(Dictionary<string, object> post)
        {
            return List(post, "comments").Cast<Dictionary<string, object>>().OrderBy(c => (string)Field(c, "created_time") ?? "").Select(Comment);
        }

        static Dictionary<string, object> Post(string id)
        {
            var post = (Dictionary<string, object>)Section("posts")[id];
            var users = Section("users");
            var answer = new Dictionary<string, object>
            {
                { "id", id }, { "from", Ref(users, (string)Field(post, "from") ?? "") },
                { "to", Data(new[] { Ref(Section("groups"), (string)Field(post, "to") ?? "") }) }
            };
            foreach (var key in new[] { "type", "message", "link", "name", "caption", "description", "picture", "created_time" })
            {
                if (post.ContainsKey(key)) answer[key] = post[key];
            }
            var comments = Data(Comments(post));
            comments["count"] = (long)List(post, "comments").Count;
            answer["comments"] = comments;
            var likes = Data(List(post, "likes").Select(u => Ref(users, (string)u)));
            likes["count"] = (long)List(post, "likes").Count;
            answer["likes"] = likes;
            return answer;
        }

        static string NewId(Dictionary<string, object> section, string prefix)
        {
            int n = section.Count + 1;
            while (section.ContainsKey(prefix + "_" + n)) n++;
            return prefix + "_" + n;
        }

        // A Graph API request by the user who holds the access token.
        public static object Request(string accessToken, string method, string path, IDictionary<string, object> parameters)
        {
            lock (graph)
            {
                var users = Section("users");
                var groups = Section("groups");
                var posts = Section("posts");
                var me = users.Where(u => (string)Field((Dictionary<string, object>)u.Value, "access_token") == accessToken).Select(u => u.Key).FirstOrDefault();
                // Any token stored with a user passes, however long ago it was given. expires_in
                // is only reported by the login page and never checked, while Facebook rejects an
                // expired token with an OAuthException.
                if (string.IsNullOrEmpty(accessToken) || me == null)
                {
                    throw new FacebookOAuthException("(OAuthException) Error validating access token: the session is invalid.");
                }
                var parts = path.Split('/');
                var id = parts[0] == "me" ? me : parts[0];
                var edge = parts.Length > 1 ? parts[1] : "";
                var message = parameters.ContainsKey("message") ? (string)parameters["message"] : null;

                if (method == "GET" && id == me && edge == "groups")
                {
                    return Data(groups.Where(g => List((Dictionary<string, object>)g.Value, "members").Contains(me)).Select(g =>
                    {
                        var group = (Dictionary<string, object>)g.Value;
                        var answer = new Dictionary<string, object>
                        {
                            { "id", g.Key }, { "name", Field(group, "name") }, { "version", Field(group, "version") ?? 0L },
                            { "unread", Field(group, "unread") ?? 0L }, { "administrator", (string)Field(group, "owner") == me }
                        };
                        if (group.ContainsKey("bookmark_order")) answer["bookmark_order"] = group["bookmark_order"];
                        return answer;
                    }));
                }
                if (groups.ContainsKey(id))
                {
                    var group = (Dictionary<string, object>)groups[id];
                    var feed = posts.Where(p => (string)Field((Dictionary<string, object>)p.Value, "to") == id).Select(p => p.Key).ToList();
                    if (method == "GET" && edge == "")
                    {
                        var answer = new Dictionary<string, object> { { "id", id }, { "version", Field(group, "version") ?? 0L } };
                        foreach (var key in new[] { "name", "description", "privacy" })
                        {
                            if (group.ContainsKey(key)) answer[key] = group[key];
                        }
                        if (group.ContainsKey("owner")) answer["owner"] = Ref(users, (string)group["owner"]);
                        return answer;
                    }
                    if (method == "GET" && edge == "members") return Data(List(group, "members").Select(u => Ref(users, (string)u)));
                    if (method == "GET" && edge == "feed")
                    {
                        // The whole feed comes in one response with no paging data, where the
                        // Graph API returns a feed a page at a time with paging links.
                        return Data(feed.Select((p, i) => new { p, i }).OrderByDescending(x => (string)Field((Dictionary<string, object>)posts[x.p], "created_time") ?? "")
                            .ThenByDescending(x => x.i).Select(x => Post(x.p)));
                    }
                    if (method == "POST" && edge == "feed")
                    {
                        var newId = NewId(posts, id);
                        var post = new Dictionary<string, object> { { "to", id }, { "from", me }, { "type", "status" }, { "created_time", Now() } };
                        if (message != null) post["message"] = message;
                        // The media object's bytes are not kept. Its presence alone makes the post
                        // a photo, and nothing here serves the picture address, unlike Facebook,
                        // which stores the uploaded photo.
                        if (parameters.Values.OfType<FacebookMediaObject>().Any())
                        {
                            post["type"] = "photo";
                            post["picture"] = "https://graph.facebook.com/" + newId + "/picture";
                        }
                        posts[newId] = post;
                        return new Dictionary<string, object> { { "id", newId } };
                    }
                }
                if (posts.ContainsKey(id))
                {
                    var post = (Dictionary<string, object>)posts[id];
                    if (method == "GET" && edge == "") return Post(id);
                    if (method == "GET" && edge == "comments")
                    {
                        var comments = Comments(post).ToList();
                        var answer = Data(comments);
                        // All comments come as the first page: paging has no previous link, and no comments give no paging.
                        if (comments.Count > 0)
                        {
                            answer["paging"] = new Dictionary<string, object>
                            {
                                { "cursors", new Dictionary<string, object> { { "before", comments[0]["id"] }, { "after", comments.Last()["id"] } } }
                            };
                        }
                        return answer;
                    }
                    if (method == "POST" && edge == "comments")
                    {
                        var comments = List(post, "comments");
                        var newId = id + "_" + (comments.Count + 1);
                        comments.Add(new Dictionary<string, object> { { "id", newId }, { "from", me }, { "message", message ?? "" }, { "created_time", Now() } });
                        return new Dictionary<string, object> { { "id", newId } };
                    }
                    if (method == "POST" && edge == "likes")
                    {
                        if (!List(post, "likes").Contains(me)) List(post, "likes").Add(me);
                        return true;
                    }
                }
                // Only the requests above are answered: the token holder's groups, a group, its
                // members and feed, posting to a feed, a post, its comments, and posting comments
                // and likes. The Graph API answers many others that this throws on.
                throw new FacebookApiException("(GraphMethodException) Unsupported " + method + " request: " + path);
            }
        }

        // Facebook's pages for the phone's browser: the login dialog waits for the user to allow or deny.
        public static string Page(Uri address, out Func<bool, Uri> answer)
        {
            answer = null;
            if (address.Host != "www.facebook.com") return null;
            if (address.AbsolutePath == "/logout.php") return "<html><body>You have logged out of Facebook.</body></html>";
            if (address.AbsolutePath != "/dialog/oauth") return null;
            var query = address.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            var redirect = query["redirect_uri"];
            answer = ok =>
            {
                if (!ok) return new Uri(redirect + "#error=access_denied&error_reason=user_denied");
                lock (graph)
                {
                    // The dialog signs in the user that the graph's me entry names, asking for no
                    // credentials and checking no client_id, unlike Facebook's dialog, which asks
                    // the user to log in.
                    var me = (Dictionary<string, object>)Section("users")[(string)graph["me"]];
                    return new Uri(redirect + "#access_token=" + Field(me, "access_token") + (me.ContainsKey("expires_in") ? "&expires_in=" + me["expires_in"] : ""));
                }
            };
            return "<html><body>Facebook login</body></html>";
        }
    }
}
