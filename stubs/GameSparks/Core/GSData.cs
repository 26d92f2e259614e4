// Stand-in for the GameSparks SDK's data types (GameSparks.Core GSData, GSRequestData, GSEnumerable):
// a JSON object held as plain values (nested objects as Dictionary<string, object>, lists as
// List<object>, numbers as long or double), read with the SDK's typed getters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        protected readonly IDictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>()) { }
        public GSData(IDictionary<string, object> data) { this.data = data ?? new Dictionary<string, object>(); }

        public IDictionary<string, object> BaseData { get { return data; } }
        public string JSON { get { return JsonConvert.SerializeObject(data); } }

        public bool ContainsKey(string name) { return data.ContainsKey(name); }

        private object Get(string name)
        {
            object value;
            return data.TryGetValue(name, out value) ? value : null;
        }

        public string GetString(string name)
        {
            object value = Get(name);
            return value == null ? null : value as string ?? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        public int? GetInt(string name) { object v = Get(name); return IsNumber(v) ? Convert.ToInt32(v) : (int?)null; }
        public long? GetLong(string name) { object v = Get(name); return IsNumber(v) ? Convert.ToInt64(v) : (long?)null; }
        public bool? GetBoolean(string name) { object v = Get(name); return v is bool b ? b : (bool?)null; }

        public GSData GetGSData(string name)
        {
            var value = Get(name) as IDictionary<string, object>;
            return value == null ? null : new GSData(value);
        }

        public List<GSData> GetGSDataList(string name)
        {
            var list = Get(name) as IList<object>;
            return list == null ? null : list.OfType<IDictionary<string, object>>().Select(d => new GSData(d)).ToList();
        }

        public List<string> GetStringList(string name)
        {
            var list = Get(name) as IList<object>;
            return list == null ? null : list.Select(x => x == null ? null : Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        private static bool IsNumber(object v) { return v is long || v is int || v is double || v is float || v is decimal; }

        public override string ToString() { return JSON; }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData() { }
        public GSRequestData(IDictionary<string, object> data) : base(data) { }

        public GSRequestData AddString(string name, string value) { data[name] = value; return this; }
        public GSRequestData AddNumber(string name, long value) { data[name] = value; return this; }
        public GSRequestData AddBoolean(string name, bool value) { data[name] = value; return this; }
        public GSRequestData AddStringList(string name, List<string> value) { data[name] = value == null ? null : value.Cast<object>().ToList(); return this; }
    }

    /// <summary>A list in a response, each entry read through the SDK's wrapper type.</summary>
    public class GSEnumerable<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        public GSEnumerable(IEnumerable<object> items, Func<GSData, T> wrap)
        {
            _items = (items ?? Enumerable.Empty<object>()).OfType<IDictionary<string, object>>().Select(d => wrap(new GSData(d))).ToList();
        }

        public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>JSON tokens and records as the plain values that GSData holds.</summary>
    internal static class GSJson
    {
        public static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Date:
                    return token.Value<DateTime>().ToString("o");
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        /// <summary>Any object (a record of the stand-in server, say) as plain values.</summary>
        public static Dictionary<string, object> FromObject(object value)
        {
            return (Dictionary<string, object>)ToPlain(JObject.FromObject(value));
        }
    }
}
