using UnityEngine.UI;

/// <summary>
/// A UI rectangle that draws nothing but takes the touches that land on it.
/// </summary>
public class InvisibleRect : Graphic
{
}
