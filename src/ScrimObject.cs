using System;
using UnityEngine;

/// <summary>
/// The scrim state of one GameObject: what lifts the object above the scrim and puts it back.
/// </summary>
public class ScrimObject
{
    public ScrimObject(GameObject gameObj, int uiLayer, int scrimLayer, Shader unlitShader, Shader particleShaderAdditive, Shader particleShaderAlpha)
    {
        throw new NotImplementedException();
    }

    public void Scrim()
    {
        throw new NotImplementedException();
    }

    public void UnScrim()
    {
        throw new NotImplementedException();
    }
}
