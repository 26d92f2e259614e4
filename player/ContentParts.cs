// What the scenes' and prefabs' contents share: the serialized fields that Unity fills from a saved scene
// or prefab, blank sprites, PlayMaker graphs, and plain child objects.
using System;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

public static class ContentParts
{
    /// <summary>The instance field of that name, declared by the object's type or one of its bases.</summary>
    public static FieldInfo Field(object owner, string name)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    public static object Get(object owner, string field) { return Field(owner, field).GetValue(owner); }

    public static void Set(object owner, string field, object value) { Field(owner, field).SetValue(owner, value); }

    /// <summary>A blank sprite of the given size in world units (100 pixels each).</summary>
    public static Sprite Art(string name, int width = 1, int height = 1)
    {
        Sprite sprite = Sprite.Create(new Texture2D(width * 100, height * 100), new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>A PlayMaker graph of that name on the object, with the analytics that record its states, as a graph's asset
    /// carries them.</summary>
    public static PlayMakerFSM Graph(GameObject owner, string name)
    {
        var fsm = owner.AddComponent<PlayMakerFSM>();
        fsm.FsmName = name;
        Set(owner.AddComponent<PlayMakerAnalytics>(), "_fsmComponent", fsm);
        return fsm;
    }

    /// <summary>A graph whose states run one after the other, each on to the next when it finishes.</summary>
    public static GameObject Steps(string name, params (string, FsmStateAction)[] steps)
    {
        var owner = new GameObject(name);
        PlayMakerFSM fsm = Graph(owner, name);
        for (int i = 0; i < steps.Length; i++)
        {
            fsm.AddState(steps[i].Item1, steps[i].Item2);
            if (i > 0) fsm.AddTransition(steps[i - 1].Item1, "FINISHED", steps[i].Item1);
        }
        return owner;
    }

    public static GameObject Child(Transform parent, string name, Vector2 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
