// Unity's rule for what is serialized (public fields and [SerializeField] private ones), handed on to
// Newtonsoft.Json for the JSON assets that Resources reads into ScriptableObjects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal class UnityContractResolver : DefaultContractResolver
    {
        public static readonly UnityContractResolver Instance = new UnityContractResolver();

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true)));
            return members.Cast<MemberInfo>().ToList();
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract c = base.CreateContract(objectType);
            if (typeof(Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType)) c.Converter = new AssetReferenceConverter();
            return c;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            return p;
        }
    }

    /// <summary>
    /// A reference to another asset in a JSON asset: its Resources path, or a registered object's; art
    /// that no file holds is a blank placeholder of the field's type, named as written.
    /// </summary>
    internal class AssetReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
        public override bool CanWrite { get { return false; } }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string path = reader.Value as string;
            if (string.IsNullOrEmpty(path)) return null;
            Object found = Resources.Load(path, objectType);
            if (found != null || typeof(Component).IsAssignableFrom(objectType) || objectType == typeof(GameObject) || objectType.IsAbstract
                || objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return found;
            var placeholder = (Object)Activator.CreateInstance(objectType, true);
            placeholder.name = path;
            return placeholder;
        }
    }
}
