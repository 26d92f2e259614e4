using UnityEngine;

/// <summary>
/// Controls the loading of the map's sectors: the chunks below it.
/// </summary>
public class IsoMapController : MonoBehaviour
{
    public SECTR_Chunk GetChunkByName(string chunkName)
    {
        foreach (SECTR_Chunk chunk in GetComponentsInChildren<SECTR_Chunk>(true))
        {
            if (chunk.name == chunkName)
            {
                return chunk;
            }
        }
        return null;
    }
}
