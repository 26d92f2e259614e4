// Instantiate's deep copy: a GameObject with its children and components, with references inside the
// copy pointing into the copy. Game scripts copy their serialized fields as Unity does; the stand-ins'
// own components copy all their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)Engine.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>();
            bool wasLoading = Engine.Loading;
            Engine.Loading = true;
            GameObject clone;
            try
            {
                clone = CloneTree(srcRoot, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
                clone.name = srcRoot.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldStays);
                if (place != null) place(clone.transform);
            }
            finally { Engine.Loading = wasLoading; }
            if (!Engine.Loading) Engine.WakeTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType());
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            CopyFields(st, t, map, 0);
            foreach (Component c in src.components.Skip(1))
            {
                if (!c) continue;
                var copy = (Component)Engine.CreateInstance(c.GetType());
                copy.AttachTo(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToList())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return go;
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
            if (f.DeclaringType.Assembly == StubAssembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth, f.DeclaringType.Assembly == StubAssembly));
            }
        }

        // A script class deriving from a serializable stand-in class (a PlayMaker action) is saved as its base is.
        private static bool HasSerializableStubBase(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.Assembly == StubAssembly && b.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth, bool stub)
        {
            // A null value stays null in the copy, whereas Unity gives a game script's null field
            // of a serializable class a new default instance, and a null array or list field an
            // empty one, in the clone.
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || depth > 10) return v;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, stub), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map, depth + 1, stub));
                return list;
            }
            if (!t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false) && HasSerializableStubBase(t))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                if (t.IsValueType && t.Namespace == "UnityEngine") return v;
                object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
                if (t.IsValueType) copy = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(copy);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), true) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1, stub));
                return copy;
            }
            return stub ? v : null;
        }
    }
}
