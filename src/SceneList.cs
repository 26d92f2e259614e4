/// <summary>
/// Every scene of the build, in build order; each value's name is its scene's name.
/// </summary>
public enum SceneList
{
	FirstScene,
	GameManagerScene,
	Startup,
	MapScene,
	BoardScene
}
