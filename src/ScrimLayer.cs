using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One layer of the scrim stack: the objects lifted above the scrim while the layer is enabled.
/// </summary>
public class ScrimLayer
{
    private Dictionary<GameObject, ScrimObject> _scrimObjects = new Dictionary<GameObject, ScrimObject>();
    private bool _scrimEnabled;

    public ScrimLayer(int id)
    {
        LayerID = id;
    }

    public int LayerID { get; private set; }
    public bool UsesInvisibleScrim { get; set; }

    public void EnableScrim()
    {
        _scrimEnabled = true;
        foreach (ScrimObject scrimObject in _scrimObjects.Values)
        {
            scrimObject.Scrim();
        }
    }

    public void DisableScrim()
    {
        _scrimEnabled = false;
        foreach (ScrimObject scrimObject in _scrimObjects.Values)
        {
            scrimObject.UnScrim();
        }
    }

    public int Count()
    {
        return _scrimObjects.Count;
    }

    public bool IsEmpty()
    {
        return _scrimObjects.Count == 0;
    }

    public bool LayerContainsGameObject(GameObject gameObj)
    {
        return _scrimObjects.ContainsKey(gameObj);
    }

    public void AddGameObject(GameObject gameObj, int uiLayer, int scrimLayer, Shader unlitShader, Shader particleShaderAdditive, Shader particleShaderAlpha)
    {
        AddScrimObject(gameObj, new ScrimObject(gameObj, uiLayer, scrimLayer, unlitShader, particleShaderAdditive, particleShaderAlpha));
    }

    /// <summary>
    /// An object added to an enabled layer is lifted at once.
    /// </summary>
    public void AddScrimObject(GameObject gameObj, ScrimObject scrimObject)
    {
        _scrimObjects[gameObj] = scrimObject;
        if (_scrimEnabled)
        {
            scrimObject.Scrim();
        }
    }

    public ScrimObject GetScrimObject(GameObject gameObj)
    {
        ScrimObject scrimObject;
        _scrimObjects.TryGetValue(gameObj, out scrimObject);
        return scrimObject;
    }

    /// <summary>
    /// With bypassUnScrimming the object keeps its scrimmed state, as when it moves to another
    /// layer or is about to be destroyed.
    /// </summary>
    public void RemoveGameObject(GameObject gameObj, bool bypassUnScrimming)
    {
        ScrimObject scrimObject;
        if (!_scrimObjects.TryGetValue(gameObj, out scrimObject))
        {
            return;
        }

        _scrimObjects.Remove(gameObj);
        if (!bypassUnScrimming && _scrimEnabled)
        {
            scrimObject.UnScrim();
        }
    }
}
