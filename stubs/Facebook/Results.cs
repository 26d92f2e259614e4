// Stand-in for the Facebook SDK's results (Facebook.Unity IResult, ILoginResult, IGraphResult,
// IAppRequestResult): the raw JSON answer, its dictionary (nested objects as Dictionary<string, object>,
// lists as List<object>, as the SDK's JSON reader gives them), an error or a cancel.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    /// <summary>
    /// Lacks the SDK's RequestID property, so the new request's id is found only under "request" in
    /// ResultDictionary and RawResult.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    internal class ResultBase : IResult
    {
        public ResultBase(object result, string error, bool cancelled)
        {
            RawResult = result == null ? null : JsonConvert.SerializeObject(result);
            ResultDictionary = RawResult == null ? null : Plain(Parse(RawResult)) as IDictionary<string, object>;
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }

        private static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array: return token.Select(Plain).ToList();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return token.Value<string>();
            }
        }
    }

    internal class LoginResult : ResultBase, ILoginResult
    {
        /// <summary>
        /// RawResult holds only the token, user id and permissions, while the SDK's login answer
        /// also carries the token's expiry.
        /// </summary>
        public LoginResult(AccessToken token, bool cancelled)
            : base(token == null ? (object)new Dictionary<string, object> { { "cancelled", cancelled } }
                : new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId }, { "granted_permissions", string.Join(",", token.Permissions) } },
                null, cancelled)
        {
            AccessToken = token;
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal class GraphResult : ResultBase, IGraphResult
    {
        public GraphResult(object result, string error) : base(result, error, false) { }
    }

    internal class AppRequestResult : ResultBase, IAppRequestResult
    {
        public AppRequestResult(string requestId, List<string> to, string error, bool cancelled)
            : base(requestId == null ? null : new Dictionary<string, object> { { "request", requestId }, { "to", to } }, error, cancelled)
        {
            To = to;
        }

        public IEnumerable<string> To { get; private set; }
    }
}
