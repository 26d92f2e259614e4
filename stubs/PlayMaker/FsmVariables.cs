// Stand-in for PlayMaker's FSM variables (HutongGames.PlayMaker): the typed variables with their Value,
// and an FSM's variables looked up by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>A variable; one with a name in an action's field stands for the FSM's variable of that name.</summary>
    [Serializable]
    public abstract class NamedVariable
    {
        internal string name = "";
        protected NamedVariable() { }
        protected NamedVariable(string name) { this.name = name ?? ""; }
        public string Name { get { return name; } set { name = value ?? ""; } }
        /// <summary>
        /// UseVariable here just means the name is not empty, so giving a variable a name also
        /// binds it to the FSM's variable of that name; PlayMaker keeps UseVariable as a flag of
        /// its own.
        /// </summary>
        public bool UseVariable { get { return name.Length > 0; } }
        public abstract object RawValue { get; set; }
        public override string ToString() { return RawValue == null ? "None" : RawValue.ToString(); }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        private bool value;
        public FsmBool() { }
        public FsmBool(string name) : base(name) { }
        public bool Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (bool)value; } }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        private int value;
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
        public int Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (int)value; } }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        private float value;
        public FsmFloat() { }
        public float Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (float)value; } }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        private string value = "";
        public FsmString() { }
        public FsmString(string name) : base(name) { }
        public string Value { get { return value; } set { this.value = value ?? ""; } }
        public override object RawValue { get { return value; } set { Value = (string)value; } }
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        private GameObject value;
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
        public GameObject Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (GameObject)value; } }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        private UnityEngine.Object value;
        public FsmObject() { }
        public FsmObject(string name) : base(name) { }
        public UnityEngine.Object Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (UnityEngine.Object)value; } }
    }

    [Serializable]
    public class FsmVector2 : NamedVariable
    {
        private Vector2 value;
        public FsmVector2() { }
        public Vector2 Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (Vector2)value; } }
        public static implicit operator FsmVector2(Vector2 value) { return new FsmVector2 { Value = value }; }
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        private Vector3 value;
        public FsmVector3() { }
        public Vector3 Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (Vector3)value; } }
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    /// <summary>A GameObject field that is the FSM's owner unless a GameObject is specified.</summary>
    [Serializable]
    public class FsmOwnerDefault
    {
        private OwnerDefaultOption ownerOption;
        private FsmGameObject gameObject = new FsmGameObject();
        public OwnerDefaultOption OwnerOption { get { return ownerOption; } set { ownerOption = value; } }
        public FsmGameObject GameObject { get { return gameObject; } set { gameObject = value; } }
    }

    /// <summary>An FSM's variables by name. Asking for one it lacks adds it with the default value.</summary>
    [Serializable]
    public class FsmVariables
    {
        private List<NamedVariable> variables = new List<NamedVariable>();

        public T AddVariable<T>(T variable) where T : NamedVariable
        {
            variables.RemoveAll(v => v.Name == variable.Name && v.GetType() == variable.GetType());
            variables.Add(variable);
            return variable;
        }

        internal NamedVariable Find(string name, Type type) { return variables.Find(v => v.Name == name && v.GetType() == type); }

        private T Get<T>(string name) where T : NamedVariable, new()
        {
            T found = (T)Find(name, typeof(T));
            return found ?? AddVariable(new T { Name = name });
        }

        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
    }
}
