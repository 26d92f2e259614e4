using UnityEngine;

/// <summary>
/// Base class of the small UI widgets that UIManager instantiates under a container by type name.
/// </summary>
public abstract class WidgetController : MonoBehaviour
{
}
