using UnityEngine;

/// <summary>
/// Controls the loading of the map's sectors.
/// </summary>
public class IsoMapController : MonoBehaviour
{
}
