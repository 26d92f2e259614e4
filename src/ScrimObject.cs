using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrim state of one GameObject: the scrim items of the object and of what it holds. A UI
/// object is lifted through its canvases and renderers; any other object through the layer and
/// materials of each object in its hierarchy.
/// </summary>
public class ScrimObject
{
    private List<ScrimItem> _items = new List<ScrimItem>();

    public ScrimObject(GameObject gameObj, int uiLayer, int scrimLayer, Shader unlitShader, Shader particleShaderAdditive, Shader particleShaderAlpha)
    {
        if (gameObj.layer == uiLayer)
        {
            _items.Add(new UICanvasScrimItem(gameObj));
            foreach (Canvas canvas in gameObj.GetComponentsInChildren<Canvas>(true))
            {
                if (canvas.gameObject != gameObj)
                {
                    _items.Add(new UICanvasScrimItem(canvas));
                }
            }

            foreach (Renderer renderer in gameObj.GetComponentsInChildren<Renderer>(true))
            {
                _items.Add(new UIRendererScrimItem(renderer));
            }
        }
        else
        {
            foreach (Transform child in gameObj.GetComponentsInChildren<Transform>(true))
            {
                _items.Add(new GameObjectScrimItem(child.gameObject, scrimLayer, unlitShader, particleShaderAdditive, particleShaderAlpha));
            }
        }
    }

    public void Scrim()
    {
        foreach (ScrimItem item in _items)
        {
            item.Scrim();
        }
    }

    public void UnScrim()
    {
        foreach (ScrimItem item in _items)
        {
            item.UnScrim();
        }
    }
}
