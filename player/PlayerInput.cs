// Feeds the stand-in Input as a finger, the back key and the device's turning would.
using System.Linq;
using UnityEngine;

public static class PlayerInput
{
    private static Vector2 ToScreen(Vector2 world)
    {
        Camera cam = Camera.main;
        return cam == null ? world : (Vector2)cam.WorldToScreenPoint(new Vector3(world.x, world.y, 0f));
    }

    /// <summary>A finger taps (or rests for the given seconds on) a world point.</summary>
    public static void Touch(Vector2 world, float seconds)
    {
        Vector2 p = ToScreen(world);
        Input.TouchDown(0, p);
        Engine.Step();
        if (seconds > 0f) Engine.Run(seconds);
        Input.TouchUp(0);
        Engine.Run(0.1f);
    }

    /// <summary>A finger drags between two world points over half a second.</summary>
    public static void Drag(Vector2 fromWorld, Vector2 toWorld) { Move(new[] { fromWorld }, new[] { toWorld }); }

    /// <summary>Two fingers on either side of a world point move from one distance apart to another (world units).</summary>
    public static void Pinch(Vector2 world, float fromApart, float toApart)
    {
        var half = new Vector2(0.5f, 0f);
        Move(new[] { world - half * fromApart, world + half * fromApart }, new[] { world - half * toApart, world + half * toApart });
    }

    /// <summary>Fingers go down on world points together, move to others over half a second and lift.</summary>
    private static void Move(Vector2[] fromWorld, Vector2[] toWorld)
    {
        Vector2[] from = fromWorld.Select(ToScreen).ToArray(), to = toWorld.Select(ToScreen).ToArray();
        for (int f = 0; f < from.Length; f++) Input.TouchDown(f, from[f]);
        Engine.Step();
        const int steps = 30;
        for (int i = 1; i <= steps; i++)
        {
            for (int f = 0; f < from.Length; f++) Input.TouchMove(f, Vector2.Lerp(from[f], to[f], (float)i / steps));
            Engine.Step();
        }
        for (int f = 0; f < from.Length; f++) Input.TouchUp(f);
        Engine.Run(0.5f);
    }

    public static void Back()
    {
        Input.SetKey(KeyCode.Escape, true);
        Input.SetKey(KeyCode.Escape, false);
        Engine.Run(0.1f);
    }

    public static void Rotate()
    {
        bool portrait = Input.deviceOrientation == DeviceOrientation.Portrait;
        Input.SetDeviceOrientation(portrait ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait);
    }
}
