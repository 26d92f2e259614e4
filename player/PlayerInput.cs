// Feeds the stand-in Input as a finger, the back key and the device's turning would.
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
    public static void Drag(Vector2 fromWorld, Vector2 toWorld)
    {
        Vector2 from = ToScreen(fromWorld), to = ToScreen(toWorld);
        Input.TouchDown(0, from);
        Engine.Step();
        const int steps = 30;
        for (int i = 1; i <= steps; i++)
        {
            Input.TouchMove(0, Vector2.Lerp(from, to, (float)i / steps));
            Engine.Step();
        }
        Input.TouchUp(0);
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
