// What the board scene holds: the board's managers and camera.
public static class BoardSceneContent
{
    public static void Build()
    {
        GamePlayer.Objects("BoardSceneLoader", "BoardManager", "ControlManager", "VFXManager", "BoardCamera");
    }
}
