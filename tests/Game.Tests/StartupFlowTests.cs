using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupFlowTests
{
    [Fact]
    public void Scratch()
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        GamePlayer.Boot();
        Engine.Run(0.5f);
        bool closed = false;
        SingletonGameObject<GameManager>.Instance.OpenNetworkErrorPopup(r => closed = true);
        Engine.Run(1f);
        var o = new StringWriter();
        o.Write(ScreenPrinter.Describe());
        new PlayerCommands(o).Click("CloseButton");
        Engine.Run(1f);
        o.Write(ScreenPrinter.Describe());
        System.Console.WriteLine(o.ToString());
        Assert.True(closed, o.ToString());
    }
}
