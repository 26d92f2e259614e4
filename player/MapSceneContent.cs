// What the map scene holds: its controllers, camera, geometry and characters.
public static class MapSceneContent
{
    public static void Build()
    {
        GamePlayer.Objects("MapController", "MapGeometryManager", "CharacterManager", "MapCamera", "MapCinematicCamera", "Map2DInputController");
    }
}
