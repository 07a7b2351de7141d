// Stand-in for the Facebook SDK for Unity (Facebook.Unity): login against a host-set user, an in-memory graph.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// This stub has only GET and DELETE; the SDK's HttpMethod also has POST.
    /// </summary>
    public enum HttpMethod { GET, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { IList<object> ResultList { get; } Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
        public DateTime? LastRefresh { get; internal set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; } = "";
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IList<object> ResultList { get; set; }
        public Texture2D Texture { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        // Raw JSON and a dictionary parsed back from it, so values have the SDK's shapes (long, List<object>...).
        public static Result Of(Dictionary<string, object> body)
        {
            var r = new Result { RawResult = Json.Serialize(body) };
            r.ResultDictionary = (Dictionary<string, object>)Json.Deserialize(r.RawResult);
            r.ResultList = r.ResultDictionary.TryGetValue("data", out object d) ? d as List<object> : null;
            return r;
        }

        public static Result Fail(string message, long code)
        {
            var r = Of(new Dictionary<string, object> { ["error"] = new Dictionary<string, object> {
                ["message"] = message, ["type"] = "OAuthException", ["code"] = code } });
            r.Error = message;
            return r;
        }
    }

    public static class FB
    {
        // A Facebook account of the in-memory graph. Friends are users too; requests sent to a friend land in
        // that friend's AppRequests.
        public class User
        {
            public string Id, Name, FirstName, LastName, Email;
            public List<User> Friends = new List<User>();
            public List<Request> AppRequests = new List<Request>();
        }

        // An app request waiting for its receiver (Id is made up when left empty).
        public class Request
        {
            public string Id;
            public User From;
            public string Message, Data = "", ObjectId, ObjectTitle;
        }

        // A request sent through FB.AppRequest.
        public class SentRequest
        {
            public string RequestId, Message, Data, Title;
            public List<string> To;
        }

        // Host/test-facing: the account that logs in (null: every login is cancelled), the requests sent.
        public static User TestUser;
        public static readonly List<SentRequest> SentRequests = new List<SentRequest>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return loggedIn != null; } }
        public static int ActivateAppCalls { get; private set; }

        static User loggedIn;
        static long nextId = 100000000001;
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        static FB() { Engine.OnBoot += Reset; WWW.Services.Add(Picture); }

        static void Reset()
        {
            IsInitialized = false;
            ActivateAppCalls = 0;
            // A restarted app finds the accounts and its stored login, as the SDK keeps its token.
            if (Engine.Restarting) return;
            TestUser = null;
            SentRequests.Clear();
            loggedIn = null;
            nextId = 100000000001;
            tokens.Clear();
            AccessToken.CurrentAccessToken = null;
        }

        // Host-facing: the Facebook user id a token given out by a login belongs to (null when unknown).
        public static string UserIdForToken(string token)
        {
            string id;
            return token != null && tokens.TryGetValue(token, out id) ? id : null;
        }

        /// <summary>
        /// The stub never uses onHideUnity or authResponse.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// Here this only counts calls; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { ActivateAppCalls++; }

        /// <summary>
        /// The stub shows no login dialog. It signs TestUser in at once and grants every permission
        /// asked, or cancels when TestUser is null. The SDK asks the person instead.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> perms = permissions == null ? new List<string>() : permissions.ToList();
            Engine.Post(() =>
            {
                Result r;
                User u = TestUser;
                if (u == null)
                {
                    r = Result.Of(new Dictionary<string, object> { ["cancelled"] = true });
                    r.Cancelled = true;
                }
                else
                {
                    loggedIn = u;
                    var t = new AccessToken
                    {
                        TokenString = "EAAB" + Guid.NewGuid().ToString("N"), UserId = u.Id, Permissions = perms,
                        ExpirationTime = DateTime.UtcNow.AddDays(60), LastRefresh = DateTime.UtcNow
                    };
                    tokens[t.TokenString] = u.Id;
                    AccessToken.CurrentAccessToken = t;
                    r = Result.Of(new Dictionary<string, object> {
                        ["access_token"] = t.TokenString, ["user_id"] = u.Id, ["permissions"] = string.Join(",", perms),
                        ["expiration_timestamp"] = new DateTimeOffset(t.ExpirationTime).ToUnixTimeSeconds().ToString() });
                    r.AccessToken = t;
                }
                if (callback != null) callback(r);
            });
        }

        public static void LogOut()
        {
            if (AccessToken.CurrentAccessToken != null) tokens.Remove(AccessToken.CurrentAccessToken.TokenString);
            AccessToken.CurrentAccessToken = null;
            loggedIn = null;
        }

        /// <summary>
        /// The stub ignores formData and answers only the paths Graph handles, all from memory; the
        /// SDK sends the request to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result r = Graph(query ?? "", method);
            if (callback != null) Engine.Post(() => callback(r));
        }

        /// <summary>
        /// The stub shows no dialog and ignores filters, excludeIds and maxRecipients. The given
        /// ids are the recipients, while the SDK lets the person pick them.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result r;
            if (loggedIn == null) r = Result.Fail("An active access token must be used.", 2500);
            else
            {
                string id = (nextId++).ToString(CultureInfo.InvariantCulture);
                List<string> toList = to == null ? new List<string>() : to.ToList();
                SentRequests.Add(new SentRequest { RequestId = id, Message = message, Data = data, Title = title, To = toList });
                foreach (string fid in toList)
                {
                    User f = loggedIn.Friends.Find(x => x.Id == fid);
                    if (f != null)
                        f.AppRequests.Add(new Request { Id = id + "_" + f.Id, From = loggedIn, Message = message, Data = data ?? "" });
                }
                r = Result.Of(new Dictionary<string, object> { ["request"] = id, ["to"] = toList });
                r.RequestID = id;
                r.To = toList;
            }
            if (callback != null) Engine.Post(() => callback(r));
        }

        static Result Graph(string query, HttpMethod method)
        {
            User me = loggedIn;
            if (me == null) return Result.Fail("An active access token must be used to query information about the current user.", 2500);
            int q = query.IndexOf('?');
            string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
            var args = new Dictionary<string, string>();
            if (q >= 0)
                foreach (string kv in query.Substring(q + 1).Split('&'))
                {
                    int e = kv.IndexOf('=');
                    if (e > 0) args[kv.Substring(0, e)] = kv.Substring(e + 1);
                }
            string[] parts = path.Split('/');
            if (method == HttpMethod.DELETE)
            {
                Request req = parts.Length == 1 ? me.AppRequests.Find(x => RequestId(x, me) == path) : null;
                if (req == null) return Result.Fail("Unsupported delete request.", 100);
                me.AppRequests.Remove(req);
                return Result.Of(new Dictionary<string, object> { ["success"] = true });
            }
            if (method != HttpMethod.GET) return Result.Fail("Unsupported post request.", 100);
            User who = parts[0] == "me" || parts[0] == me.Id ? me : me.Friends.Find(x => x.Id == parts[0]);
            if (who != null && parts.Length == 1) return Result.Of(Profile(who));
            if (who != null && parts.Length == 2 && parts[1] == "picture")
            {
                int w, h;
                if (!args.ContainsKey("width") || !int.TryParse(args["width"], out w)) w = 50;
                if (!args.ContainsKey("height") || !int.TryParse(args["height"], out h)) h = w;
                // The picture is a blank texture of the asked size (50 wide by default), not the
                // account's image as the Graph API gives.
                return new Result { Texture = new Texture2D(w, h) };
            }
            if (who == me && parts.Length == 2 && parts[1] == "friends")
                return Result.Of(new Dictionary<string, object> {
                    ["data"] = me.Friends.Select(f => (object)new Dictionary<string, object> { ["id"] = f.Id, ["name"] = f.Name, ["first_name"] = First(f) }).ToList(),
                    ["summary"] = new Dictionary<string, object> { ["total_count"] = me.Friends.Count } });
            if (who == me && parts.Length == 2 && parts[1] == "apprequests")
                return Result.Of(new Dictionary<string, object> {
                    ["data"] = me.AppRequests.Select(x => (object)RequestJson(x, me)).ToList() });
            return Result.Fail("Unsupported get request. Object with ID '" + path + "' does not exist.", 100);
        }

        // The public picture address of the user or a friend: a blank PNG of the size asked.
        static byte[] Picture(string url)
        {
            const string address = "https://graph.facebook.com/";
            if (loggedIn == null || !url.StartsWith(address, StringComparison.Ordinal)) return null;
            Result r = Graph(url.Substring(address.Length), HttpMethod.GET);
            return r.Texture == null ? null : r.Texture.EncodeToPNG();
        }

        static string First(User u) { return u.FirstName ?? (u.Name ?? "").Split(' ')[0]; }
        static string Last(User u)
        {
            if (u.LastName != null) return u.LastName;
            int s = (u.Name ?? "").IndexOf(' ');
            return s < 0 ? "" : u.Name.Substring(s + 1);
        }

        static Dictionary<string, object> Profile(User u)
        {
            var d = new Dictionary<string, object> { ["id"] = u.Id, ["name"] = u.Name ?? "", ["first_name"] = First(u), ["last_name"] = Last(u) };
            if (u.Email != null) d["email"] = u.Email;
            return d;
        }

        static string RequestId(Request x, User me)
        {
            if (string.IsNullOrEmpty(x.Id)) x.Id = (nextId++).ToString(CultureInfo.InvariantCulture) + "_" + me.Id;
            return x.Id;
        }

        static Dictionary<string, object> RequestJson(Request x, User me)
        {
            var d = new Dictionary<string, object> {
                ["id"] = RequestId(x, me),
                ["to"] = new Dictionary<string, object> { ["id"] = me.Id, ["name"] = me.Name ?? "" },
                ["message"] = x.Message ?? "" };
            if (x.From != null) d["from"] = new Dictionary<string, object> { ["id"] = x.From.Id, ["name"] = x.From.Name ?? "" };
            if (!string.IsNullOrEmpty(x.Data)) d["data"] = x.Data;
            if (x.ObjectTitle != null || x.ObjectId != null)
                d["object"] = new Dictionary<string, object> { ["id"] = x.ObjectId ?? "", ["title"] = x.ObjectTitle ?? "" };
            return d;
        }
    }
}
