/*
 * Drives the map screen as a player would: each test boots the game to the map through
 * GameRun.StartMap, which hands back the PlayerCommands that Do feeds text commands such as
 * "click", "touch", "hold", "drag", "back" and "wait". Assertions then read the outcome from the
 * singletons (UIManager popups, PlayerPersistenceManager balances, MapController,
 * MapGeometryManager, CharacterManager) and from ScreenPrinter's account of what is drawn. The
 * only per-test state is _cmd, so the map must be started before Do is used. Popup<T>, Sprite,
 * Texts and Pinch look up or drive the live scene and keep nothing between calls.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using EvtaTix.LocalDataCache;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The map from the start: Play on the title screen, then the map's scene, HUD, input, camera,
// characters, quests and props, driven as the player drives them.
public class MapTests
{
    /// <summary>
    /// Set by StartMap or by a test's own GameRun.StartMap call with a beforeBoot step; Do
    /// dereferences it, so it is null until one of those has run.
    /// </summary>
    private PlayerCommands _cmd;

    /// <summary>
    /// Boots with no beforeBoot hook; the balances the tests expect, such as 5 lives and 5 energy
    /// on the HUD, come from the state this plain start produces.
    /// </summary>
    private void StartMap()
    {
        _cmd = GameRun.StartMap();
    }

    /// <summary>
    /// Commands run in the order given, and "wait" entries are commands too, so timing is
    /// interleaved with the input and each step sees the results of the ones before it.
    /// </summary>
    private void Do(params string[] commands)
    {
        foreach (string c in commands) _cmd.Run(c);
    }

    /// <summary>
    /// Answers null when no popup of that type is active, which the tests use to assert that a
    /// popup closed or never opened.
    /// </summary>
    private static T Popup<T>() where T : PopupController { return UIManager.Instance.GetActivePopup<T>(); }

    /// <summary>
    /// Matches the exact object name among all sprite renderers; First throws when none matches, so
    /// a missing prop fails the test at this lookup.
    /// </summary>
    private static Transform Sprite(string name)
    {
        return Object.FindObjectsOfType<SpriteRenderer>().First(r => r.name == name).transform;
    }

    private static CharacterMover Joy { get { return CharacterManager.Instance.MainCharacter; } }

    private static PlayerPersistenceManager Player { get { return PlayerPersistenceManager.Instance; } }

    /// <summary>
    /// Only active and enabled labels are kept, in hierarchy order, so callers that use Take(5) or
    /// index [0] depend on the prefab's child order and on hidden labels dropping out.
    /// </summary>
    private static string[] Texts(Component root)
    {
        return root.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text).ToArray();
    }

    [Fact]
    public void TheMapOpensWithItsPropsAndCharacterAndBackAsksToQuit()
    {
        StartMap();

        Assert.True(MapController.Instance.MapIsReady);
        // Describe lists drawn sprites as "name at x,y" plus a camera line; the checks are
        // substring matches, so extra objects on screen do not fail them.
        string screen = ScreenPrinter.Describe();
        foreach (string sprite in new[] { "Bench at -4,1", "Tree at 4,2", "Fountain_0 at 0,2.5", "Weeds at 6,-2", "Joy(Clone) at 0,-1" })
            Assert.Contains(sprite, screen);
        Assert.Contains("camera: at 0,-1", screen);

        // With no popup open, back on the map opens the quit prompt as a MessagePopupController.
        Do("back", "wait 0.5");
        MessagePopupController quit = Popup<MessagePopupController>();
        Assert.NotNull(quit);
        // With a popup open, back is the popup's and no second prompt opens.
        Do("back", "wait 0.5");
        Assert.Equal(1, UIManager.Instance.PopupCount);
    }

    [Fact]
    public void TheHudShowsTheBalancesAndItsButtonsOpenTheirPopups()
    {
        StartMap();
        MapHUD hud = UIManager.Instance.MapHUD;
        // The energy label is the third of these five; it reads "5" here, which is why adding 2
        // below gives "7".
        Assert.Equal(new[] { "5", "Full", "5", "50", "1" }, Texts(hud).Take(5));
        Assert.True(hud.transform.Find("PlayBtnArrow").gameObject.activeSelf);

        Player.ModifyItemBalance("ENERGY", 2);
        Events.Instance.Raise(new PlayerInventoryUpdatedEvent());
        // The label is checked right after the event is raised, with no engine step, so the HUD
        // must refresh while the event is being handled.
        Assert.Equal("7", hud.EnergyAmount.text);

        Do("click StarsButton", "wait 0.5");
        Assert.NotNull(Popup<CoreLoopPopupController>());
        // Popups are closed directly rather than through their buttons; the one-second runs keep
        // each close apart from the next click.
        UIManager.Instance.ClosePopupsOfType<CoreLoopPopupController>();
        Do("wait 1", "click SettingsButton", "wait 0.5");
        Assert.NotNull(Popup<SettingsPopupController>());
        UIManager.Instance.ClosePopupsOfType<SettingsPopupController>();
        Engine.Run(1f);
        // With full lives there is nothing to refill.
        Do("click LivesButton", "wait 0.5");
        Assert.Null(Popup<LifeRefillPopupController>());
        // Lives are set on PlayerData with no event; the next click reads the value itself, and 4
        // lives below the full 5 is enough for the refill popup to open.
        Player.PlayerData.CurrentLives = 4;
        Do("click LivesButton", "wait 0.5");
        Assert.NotNull(Popup<LifeRefillPopupController>());
        UIManager.Instance.ClosePopupsOfType<LifeRefillPopupController>();
        Engine.Run(1f);
        Do("click PlayButton", "wait 0.5");
        Assert.NotNull(Popup<PreLevelPopupController>());
    }

    [Fact]
    public void AHiddenHudIsNotDrawnAndTakesNoClick()
    {
        StartMap();
        MapHUD hud = UIManager.Instance.MapHUD;
        var play = hud.PlayButton.GetComponent<Button>();
        hud.ShowMapHUDUI(false);
        // One step lets the hidden state take effect before ScreenPrinter and Press look; Press
        // answers whether the button took the click, false while hidden.
        Engine.Step();
        Assert.DoesNotContain(play, ScreenPrinter.VisibleButtons());
        Assert.False(play.Press());
        hud.ShowMapHUDUI(true);
        Engine.Step();
        Assert.True(play.Press());
    }

    [Fact]
    public void TheLivesPanelAndTheMailNoticeFollowThePlayer()
    {
        StartMap();
        MapLivesPanel lives = UIManager.Instance.MapHUD.GetComponentInChildren<MapLivesPanel>();
        Assert.Equal(new[] { "5", "Full" }, Texts(lives));
        Player.PlayerData.CurrentLives = 3;
        Events.Instance.Raise(new PlayerLivesUpdatedEvent());
        Engine.Run(0.2f);
        // After lives drop to 3 and 0.2 s of play, the count reads 3 and the status label no
        // longer reads Full.
        Assert.Equal("3", Texts(lives)[0]);
        Assert.NotEqual("Full", Texts(lives)[1]);

        // The new player's welcome gift waits in the mail: the map's mail fetch shows the notice.
        NewMailNotice mail = UIManager.Instance.MapHUD.GetComponentInChildren<NewMailNotice>(true);
        Assert.Single(GameManager.Instance.MailManager.Mail);
        Assert.Equal("Welcome gift", ((GameSparksInboxMessage)GameManager.Instance.MailManager.Mail[0].Messages[0]).Title);
        // The notice was found with includeInactive true, so the lookup works whether or not it
        // shows; activeInHierarchy then checks that it does show.
        Assert.True(mail.gameObject.activeInHierarchy);
        Assert.Equal(Notice.NoticeState.In, mail.MyState);
        // Disabling through NewMailHUDEvent hides the whole notice object within half a second; it
        // is enabled again before its button is pressed to open the inbox.
        Events.Instance.Raise(new NewMailHUDEvent { Enable = false });
        Engine.Run(0.5f);
        Assert.False(mail.gameObject.activeInHierarchy);
        Events.Instance.Raise(new NewMailHUDEvent { Enable = true });
        Engine.Run(0.5f);
        mail.GetComponentInChildren<Button>().Press();
        Engine.Run(0.5f);
        Assert.NotNull(Popup<InboxPopupController>());
    }

    [Fact]
    public void TouchBouncesOrSelectsAPropAndATapOnTheCharacterMakesItTalk()
    {
        StartMap();

        // Joy stands at 0,-1 on the opening screen, so this touch lands on the character and opens
        // its chat bubble; the 2.5 s run gives the bubble time before the next touch.
        Do("touch 0 -1", "wait 0.2");
        ChatBubblePopupController bubble = Popup<ChatBubblePopupController>();
        Assert.NotNull(bubble);
        Assert.Contains("What a lovely day!", Texts(bubble));
        Engine.Run(2.5f);

        Transform tree = Sprite("Tree");
        // Run without a wait so the squash is read in the same frame: the tree's y scale dips
        // below 1 at once, and 1.5 s later it is back to 1 within two decimals.
        _cmd.Run("touch 4 2");
        Assert.True(tree.localScale.y < 1f);
        Engine.Run(1.5f);
        Assert.Equal(1f, tree.localScale.y, 2);

        InteractiveProp bench = Sprite("Bench").GetComponent<InteractiveProp>();
        // The touch sends Joy to the free bench; six seconds cover the walk, after which Joy
        // stands at -4,0.5, half a unit below the sprite, holds the bench as its active prop, and
        // the bench is no longer offered as available.
        Do("touch -4 1", "wait 6");
        Assert.Equal(new Vector3(-4f, 0.5f, 0f), Joy.transform.position);
        Assert.Equal(bench, Joy.ActiveProp);
        Assert.DoesNotContain(bench, MapGeometryManager.Instance.GetAvailableProps());
        Assert.Equal("At Prop", Joy.idleBehaviorFSM.ActiveStateName);
    }

    [Fact]
    public void HoldOnACustomPropOpensThePickerAndConfirmEquipsAnOwnedItem()
    {
        StartMap();

        // A hold on a prop that is not customisable opens nothing.
        Do("hold 4 2 2");
        Assert.Null(Popup<ItemSelectPopupController>());

        // The fountain at 0,2.5 is customisable, so the same hold opens the picker with two items.
        Do("hold 0 2.5 2");
        ItemSelectPopupController picker = Popup<ItemSelectPopupController>();
        Assert.NotNull(picker);
        Assert.Equal(2, picker.GridObject.GetComponentsInChildren<ItemSelectComponent>().Length);
        Assert.Contains("Stone Fountain", Texts(picker));

        // Confirming without pressing an item equips configuration 1, drawn as Fountain_1 in place
        // of the starting Fountain_0.
        Do("click ConfirmButton", "wait 1");
        Assert.Null(Popup<ItemSelectPopupController>());
        Assert.Equal(1, PropUtils.GetEquippedConfig("Fountain"));
        Assert.Contains("Fountain_1 at 0,2.5", ScreenPrinter.Describe());

        // A quest asking for its reward to be picked opens the picker, which then cannot be closed
        // before a pick; the pick is shown on the map.
        Events.Instance.Raise(new ItemSelectEvent { itemName = "Fountain" });
        Engine.Run(0.5f);
        picker = Popup<ItemSelectPopupController>();
        // In the forced pick the close button is hidden and confirm stays off until an item is
        // pressed; pressing the second entry, index 1, then confirming equips Fountain_2.
        Assert.False(picker.transform.Find("CloseButton").gameObject.activeSelf);
        Assert.False(picker.ConfirmButton.interactable);
        picker.GridObject.GetComponentsInChildren<ItemSelectComponent>()[1].Button.Press();
        Do("click ConfirmButton", "wait 1.5");
        Assert.Null(Popup<ItemSelectPopupController>());
        Assert.Contains("Fountain_2 at 0,2.5", ScreenPrinter.Describe());
    }

    [Fact]
    public void DragPansTheCameraWithinTheMapBounds()
    {
        StartMap();
        Camera camera = Camera.main;

        // The finger moves right from 0,0 to 2,0 and the camera moves the opposite way, ending
        // left of x -1.
        Do("drag 0 0 2 0", "wait 1");
        float x = camera.transform.position.x;
        Assert.True(x < -1f);

        // Dragging on and on stops at the bounds: the view stays inside the map.
        for (int i = 0; i < 6; i++) Do("drag 0 0 6 0", "wait 1");
        // At the left bound the camera x is bounds.min.x plus half the view width,
        // orthographicSize times aspect; for example size 4 at 16:9 gives a half width of about
        // 7.11. The check is to one decimal, and the camera target must also lie inside the
        // bounds.
        Bounds bounds = MapGeometryManager.Instance.MapCamera.cameraBoundsCollider.bounds;
        float halfWidth = camera.orthographicSize * camera.aspect;
        Assert.Equal(bounds.min.x + halfWidth, camera.transform.position.x, 1);
        Assert.InRange(MapGeometryManager.Instance.CameraTarget.transform.position.x, bounds.min.x, bounds.max.x);
    }

    [Fact]
    public void PinchZoomStaysWithinItsLimits()
    {
        StartMap();
        MapCamera mapCamera = MapGeometryManager.Instance.MapCamera;
        CinemachineVirtualCamera vcam = mapCamera.virtualCamera;

        // Fingers closing zoom out, up to the largest size; let go, it eases back inside the soft limit.
        float largest = 0f;
        // Item2 is the largest lens size seen while the fingers close from 300 to 30 pixels; over
        // four pinches it must reach zoomMax, and half a second after release the lens sits at
        // ZoomUpperLimit.
        for (int i = 0; i < 4; i++) largest = Mathf.Max(largest, Pinch(300f, 30f, vcam).Item2);
        Assert.Equal(mapCamera.zoomMax, largest, 2);
        Engine.Run(0.5f);
        Assert.Equal(mapCamera.ZoomUpperLimit, vcam.m_Lens.OrthographicSize, 2);

        float smallest = float.MaxValue;
        // Spreading the fingers zooms in; Item1 is the smallest size seen, expected at zoomMin,
        // then ZoomLowerLimit half a second after release.
        for (int i = 0; i < 4; i++) smallest = Mathf.Min(smallest, Pinch(30f, 300f, vcam).Item1);
        Assert.Equal(mapCamera.zoomMin, smallest, 2);
        Engine.Run(0.5f);
        Assert.Equal(mapCamera.ZoomLowerLimit, vcam.m_Lens.OrthographicSize, 2);
    }

    /// <summary>Two fingers about the screen's centre go from one spread to another over a second, then
    /// lift; answers the smallest and largest sizes the lens had meanwhile.</summary>
    private static (float, float) Pinch(float fromSpread, float toSpread, CinemachineVirtualCamera vcam)
    {
        // Starting min at float.MaxValue and max at 0 lets the first sampled size set both.
        float min = float.MaxValue, max = 0f;
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.TouchDown(0, centre - new Vector2(fromSpread, 0));
        Input.TouchDown(1, centre + new Vector2(fromSpread, 0));
        Engine.Step();
        for (int i = 1; i <= 60; i++)
        {
            // Sixty even steps from one spread to the other; going from 300 to 30, step 30 puts
            // each finger 165 pixels from the centre. The lens is sampled after each frame.
            float spread = Mathf.Lerp(fromSpread, toSpread, i / 60f);
            Input.TouchMove(0, centre - new Vector2(spread, 0));
            Input.TouchMove(1, centre + new Vector2(spread, 0));
            Engine.Step();
            min = Mathf.Min(min, vcam.m_Lens.OrthographicSize);
            max = Mathf.Max(max, vcam.m_Lens.OrthographicSize);
        }
        Input.TouchUp(0);
        Input.TouchUp(1);
        // Two frames follow the release, so the next pinch starts from a frame with no fingers
        // down.
        Engine.Step();
        Engine.Step();
        return (min, max);
    }

    [Fact]
    public void ACharacterWalksTurnsAndCarriesProps()
    {
        StartMap();
        bool arrived = false;
        // Only an arrival of Joy's own object sets the flag; the listener stays registered for the
        // rest of the test.
        Events.Instance.AddListener<CharacterArrivedEvent>(e => arrived = e.arrived && e.characterObject == Joy.gameObject);

        Joy.MoveCharacter(new Vector3(2f, 1f, 0f));
        Engine.Run(5f);
        Assert.True(arrived);
        Assert.Equal(new Vector3(2f, 1f, 0f), Joy.transform.position);

        // Turning acts on the pivot, not the root, so the angle is read from the pivot's local y,
        // to one decimal.
        Joy.OrientCharacter(90f);
        Engine.Run(1f);
        Assert.Equal(90f, Joy.pivot.localEulerAngles.y, 1);

        Joy.AttachProp("WateringCan");
        Assert.Equal("WateringCan(Clone)", Joy.propTransform.GetChild(0).name);
        Joy.RemoveProps();
        // One step lets the removal take effect before the prop holder's child count is read.
        Engine.Step();
        Assert.Equal(0, Joy.propTransform.childCount);
    }

    [Fact]
    public void TheQuestPanelListsTheRegionsQuestsAndStartingOneSpendsItsStars()
    {
        StartMap();

        Do("click QuestButton", "wait 1");
        QuestPanelPopupController panel = Popup<QuestPanelPopupController>();
        Assert.NotNull(panel);
        string[] texts = Texts(panel);
        Assert.Contains("Fix the Fountain", texts);
        Assert.Contains("Plant the Garden", texts);
        Assert.Contains("Build a Bench", texts);

        // Starting completes Q1_Fountain at once and spends one energy, 5 down to 4, which the HUD
        // label shows too.
        Do("click StartButton", "wait 2");
        Assert.Null(Popup<QuestPanelPopupController>());
        Assert.Contains("Q1_Fountain", Player.PlayerData.CompletedQuests);
        Assert.Equal(4, Player.EnergyBalance);
        Assert.Equal("4", UIManager.Instance.MapHUD.EnergyAmount.text);
        // The quest's sequence asks for the new fountain to be picked.
        Popup<ItemSelectPopupController>().GridObject.GetComponentsInChildren<ItemSelectComponent>()[0].Button.Press();
        Do("click ConfirmButton", "wait 1.5");

        // Reopened, the panel shows the completed quest leave the list and takes input again.
        Do("click QuestButton", "wait 2");
        panel = Popup<QuestPanelPopupController>();
        Assert.DoesNotContain("Fix the Fountain", Texts(panel));
        // With Q1_Fountain done, two quest items remain, and the panel's CanvasGroup takes input
        // again.
        Assert.Equal(2, panel.GetQuestListObject().GetComponentsInChildren<QuestPanelItemComponent>().Length);
        Assert.True(panel.transform.Find("CanvasGroup").GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void AQuestNeedsItsStars()
    {
        StartMap();
        // Energy 5 minus 5 leaves 0, short of the one the fountain quest spent above, so
        // StartButton opens the not-enough popup and no quest completes.
        Player.ModifyItemBalance("ENERGY", -5);

        Do("click QuestButton", "wait 1", "click StartButton", "wait 0.5");
        Assert.NotNull(Popup<NotEnoughStarsPopupController>());
        Assert.Empty(Player.PlayerData.CompletedQuests);

        // Its button leads to the next level instead.
        Do("click Confirm", "wait 1");
        Assert.Null(Popup<QuestPanelPopupController>());
        Assert.NotNull(Popup<PreLevelPopupController>());
    }

    [Fact]
    public void TheMapStateFollowsCompletedQuestsAndRegionsAndQuestsFollowTheirParts()
    {
        StartMap();
        Transform weeds = Sprite("Weeds");
        GameObject nextRegion = GameObject.Find("Region_2_Cover");
        Assert.True(nextRegion.activeInHierarchy);

        // An ObstacleEvent for Q1_Bench leaves the weeds alone; they go only once Q1_Garden is
        // among the completed quests and RefreshMapState runs.
        Events.Instance.Raise(new ObstacleEvent { QuestId = "Q1_Bench" });
        Assert.True(weeds.gameObject.activeInHierarchy);
        Player.PlayerData.CompletedQuests.Add("Q1_Garden");
        MapController.Instance.RefreshMapState();
        Assert.False(weeds.gameObject.activeInHierarchy);

        // Reaching the next region fades its cover away.
        MapController.Instance.RefreshMapState(2, 1f);
        Assert.True(nextRegion.activeInHierarchy);
        Engine.Run(1.2f);
        Assert.False(nextRegion.activeInHierarchy);

        var region = new RegionData();
        var parts = new System.Collections.Generic.List<string> { "P1", "P2" };
        region.Quests["P1"] = new QuestData { MultiParts = parts };
        region.Quests["P2"] = new QuestData { MultiParts = parts };
        region.Quests["Q1_Garden"] = new QuestData();
        region.Quests["Single"] = new QuestData();
        // Q1_Garden is already completed above, so it is dropped; P1 and P2 share one MultiParts
        // list and only the first unfinished part is listed, P1 and then P2 once P1 is completed.
        Assert.Equal(new[] { "P1", "Single" }, QuestManager.Instance.GetInProgressQuests(region));
        Player.PlayerData.CompletedQuests.Add("P1");
        Assert.Equal(new[] { "P2", "Single" }, QuestManager.Instance.GetInProgressQuests(region));
    }

    [Fact]
    public void AFullProgressionChestIsClaimedAndItsRewardsShown()
    {
        StartMap();
        // Ten completed levels fill the ten-level chest, shown as 10/10, and UpdateHUD brings up
        // its badge before any claim.
        Player.PlayerData.MaxLevelId = 10;
        UIManager.Instance.MapHUD.UpdateHUD();
        Transform chestBadge = UIManager.Instance.MapHUD.transform.Find("NewBonusTweener/NewBonusBadge");
        Assert.True(chestBadge.gameObject.activeSelf);
        bool closed = false;
        Events.Instance.AddListener<ProgressionBonusPopupClosedEvent>(e => closed = true);

        Do("click QuestButton", "wait 1.5");
        Assert.Contains("10/10", Texts(Popup<QuestPanelPopupController>()));
        Do("click ClaimButton", "wait 1");
        ProgressionBonusPopup bonus = Popup<ProgressionBonusPopup>();
        Assert.NotNull(bonus);
        // The claim shows two rewards, x10 and x1, leaves the currency balance at 60 and clears
        // the badge; once the bonus popup is cancelled the bar is back at 0/10.
        Assert.Equal(new[] { "x10", "x1" }, Texts(bonus));
        Assert.Equal(60, Player.HardCurrencyBalance);
        Assert.False(chestBadge.gameObject.activeSelf);

        Do("click Cancel", "wait 3");
        Assert.True(closed);
        Assert.Null(Popup<ProgressionBonusPopup>());
        Assert.Contains("0/10", Texts(Popup<QuestPanelPopupController>()));
    }

    [Fact]
    public void TheNewQuestBannerOpensTheQuestPanelUntilAQuestStarts()
    {
        StartMap();

        NewQuestPopupController banner = UIManager.Instance.OpenPopup<NewQuestPopupController>(null, true, true);
        banner.Init("Q1_Garden", false);
        Engine.Run(0.5f);
        Assert.Contains("Plant the Garden", Texts(banner));
        // The banner's Button closes it and opens the quest panel.
        Do("click Button", "wait 1");
        Assert.NotNull(Popup<QuestPanelPopupController>());
        Assert.Null(Popup<NewQuestPopupController>());

        banner = UIManager.Instance.OpenPopup<NewQuestPopupController>(null, true, true);
        banner.Init("Q1_Bench", true);
        Events.Instance.Raise(new QuestStartedEvent());
        // Checked right after QuestStartedEvent with no engine step, so the banner's Button stops
        // taking clicks while the event is handled.
        Assert.False(banner.GetComponentsInChildren<Button>().First(b => b.name == "Button").interactable);
    }

    [Fact]
    public void ThePickerShowsTheEquippedItemWhenAnItemBeforeItIsHidden()
    {
        _cmd = GameRun.StartMap(beforeBoot: () =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GameSparksServer.ConfigPath));
            // Written before boot, this new-player setup holds none of Fountain_1 and one
            // Fountain_2, with Fountain configuration 2 equipped.
            File.WriteAllText(GameSparksServer.ConfigPath, "{\"newPlayer\":{\"virtualGoods\":{\"Fountain_1\":0,\"Fountain_2\":1},\"profile\":{\"EquippedItems\":{\"Fountain\":2}}}}");
        });
        // Disabling configuration 1, the one before the equipped item, leaves a single entry; the
        // picker still shows the configuration label and the Marble Fountain text.
        Object.FindObjectsOfType<CustomPropGroup>().First(g => g.name == "Fountain").propConfigurations[1].State = PropConfigState.Disabled;

        Do("hold 0 2.5 2", "wait 0.5");
        ItemSelectPopupController picker = Popup<ItemSelectPopupController>();
        Assert.Single(picker.GridObject.GetComponentsInChildren<ItemSelectComponent>());
        Assert.True(picker.ConfigurationLabel.activeSelf);
        Assert.Contains("Marble Fountain", Texts(picker));
    }

    [Fact]
    public void AfterARestartBackOnTheBoardDoesNotAskToQuit()
    {
        _cmd = GameRun.StartMap(beforeBoot: GameRun.BoardTutorialDone);

        // Resuming after the inactivity limit restarts the app, which makes the map again.
        Engine.SetPaused(true);
        // LastPlayedTime holds a DateTime.ToBinary value as a string; it is moved back by the
        // inactivity limit while the engine is paused, so resuming must drop out of start-up
        // within 2 s and rebuild the map.
        string stamp = System.DateTime.FromBinary(long.Parse(PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.LastPlayedTime)))
            .AddHours(-EvtaTix.Constants.Constants.ForceSoftResetAfterInactiveHours).ToBinary().ToString();
        PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.LastPlayedTime, stamp);
        Engine.SetPaused(false);
        Assert.True(Engine.RunUntil(() => !GameManager.Instance.IsStartUpCompleted, 2));
        Assert.True(Engine.RunUntil(() => GameManager.Instance.IsStartUpCompleted && MapController.Instance.MapIsReady, 30));

        // After Play reaches the board, back there opens no quit prompt and the scene stays
        // BoardScene.
        Do("wait 2", "click PlayButton", "wait 1", "click Play", "wait 2", "back", "wait 0.5");
        Assert.Equal(SceneType.BoardScene, GameSceneManager.Instance.CurrentSceneType);
        Assert.Null(Popup<MessagePopupController>());
    }
}
