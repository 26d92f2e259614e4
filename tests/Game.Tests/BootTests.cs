/*
 * Boots the game from its first scene with seed 1 and runs half a second of engine time. It then
 * checks that the game manager exists with its auth, command, content and purchase services, that
 * the Startup scene has loaded with its screen controller, and that the UI manager exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void TheGameBootsFromTheFirstSceneWithItsServicesAndLoadsTheStartupScene()
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        GamePlayer.Boot();
        Engine.Run(0.5f);

        Assert.True(SingletonGameObject<GameManager>.Exists);
        GameManager game = SingletonGameObject<GameManager>.Instance;
        Assert.NotNull(game.AuthManager);
        Assert.NotNull(game.Commands);
        Assert.NotNull(game.ContentManager);
        Assert.NotNull(game.InAppPurchaseManager);
        Assert.True(SceneManager.GetSceneByName("Startup").isLoaded);
        Assert.NotNull(Object.FindObjectOfType<StartupScreenController>());
        Assert.True(SingletonGameObject<UIManager>.Exists);
    }
}
