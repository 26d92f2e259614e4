// Stand-in for the SECTR streaming plug-in (SECTR_Chunk, SECTR_Loader, SECTR_RegionLoader). The
// sectors' content is part of the scene here, so every chunk counts as loaded (Active), and a loader
// reports Loaded once every chunk in the loaded scenes is loaded. The namespaces Sector19 and
// SectrLoader are named only by `using` lines of the game's code; a namespace with no type is not in
// the assembly, so an internal marker keeps each there.
using UnityEngine;

public class SECTR_Chunk : MonoBehaviour
{
    public enum LoadState { Unloaded, Loading, Loaded, Unloading, Active }

    public LoadState State { get; private set; } = LoadState.Active;

    public bool IsLoaded() { return State == LoadState.Active || State == LoadState.Loaded; }
}

public class SECTR_Loader : MonoBehaviour
{
    public virtual bool Loaded
    {
        get
        {
            foreach (SECTR_Chunk chunk in FindObjectsOfType<SECTR_Chunk>())
                if (!chunk.IsLoaded()) return false;
            return true;
        }
    }
}

public class SECTR_RegionLoader : SECTR_Loader
{
    /// <summary>The size of the box around the loader whose sectors are kept loaded.</summary>
    public Vector3 LoadSize = new Vector3(10f, 10f, 10f);
}

namespace Sector19 { internal static class NamespaceMarker { } }
namespace SectrLoader { internal static class NamespaceMarker { } }
