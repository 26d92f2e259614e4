/// <summary>
/// The scenes the game loads by name: each value's name is its scene's name.
/// </summary>
public enum SceneType
{
	Startup,
	MapScene,
	BoardScene
}
