using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prop prefabs a character can hold, looked up by name.
/// </summary>
public class CharacterInventory : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _props = new List<GameObject>();

    public GameObject GetPropByName(string propName)
    {
        return _props.Find(prop => prop.name == propName);
    }
}
