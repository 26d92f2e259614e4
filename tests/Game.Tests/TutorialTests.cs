/*
 * Runs the game's tutorials and PlayMaker state-machine actions in a live engine and checks what
 * each one leaves behind. The helpers build state machines in code. NewFsm makes the object, Chain
 * links its states with FINISHED transitions, and Specified points an action at a named
 * game-object variable. RunToFinish and RunUntilIn step the engine until a condition holds, and on
 * a timeout they fail with the machine's current state. Each test starts the map through GameRun,
 * then drives it with clicks through the shared Input, board touches through PlayerInput, and
 * events raised on Events.Instance, and reads the results from the singleton managers.
 */
using System;
using System.IO;
using System.Linq;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Playmaker.Actions;
using HutongGames.PlayMaker;
using TMPro;
using UnityEngine;
using Xunit;
using MoveCharacterToPosition = EvtaTix.PlayMaker.Actions.MoveCharacterToPosition;

public class TutorialTests
{
    /// <summary>
    /// The tutorial id that the first map visit must add to CompletedFTUEs; the interface chain
    /// also appends "_Message" to it to form a localization key.
    /// </summary>
    private const string FirstTutorial = "FTUE_Map_Level1";
    /// <summary>
    /// One command runner shared by every test, with its output discarded. Its Click returns false
    /// when the target cannot be clicked, so tests wrap it in Engine.RunUntil to retry until the
    /// button exists.
    /// </summary>
    private static readonly PlayerCommands Input = new PlayerCommands(TextWriter.Null);

    /// <summary>
    /// The object and the machine share one name, so failure messages from RunToFinish and
    /// RunUntilIn show which machine stalled. Each given variable is added so that actions can
    /// refer to it by name.
    /// </summary>
    private static PlayMakerFSM NewFsm(string name, params NamedVariable[] variables)
    {
        var fsm = new GameObject(name).AddComponent<PlayMakerFSM>();
        fsm.FsmName = name;
        foreach (NamedVariable v in variables) fsm.AddVariable(v);
        return fsm;
    }

    /// <summary>Adds the states, each moving on to the next when it finishes.</summary>
    private static void Chain(PlayMakerFSM fsm, params (string name, FsmStateAction action)[] states)
    {
        // States are added in the given order, and each one after the first gets a FINISHED
        // transition from the state before it. For example, A, B and C give A→B and B→C. With no
        // states, nothing is added. Other transitions, such as SKIP or custom finish events, are
        // added by callers after Chain.
        for (int i = 0; i < states.Length; i++)
        {
            fsm.AddState(states[i].name, states[i].action);
            // The first state has no predecessor. Transitions name states by string, so the names
            // within one chain must differ.
            if (i > 0) fsm.AddTransition(states[i - 1].name, "FINISHED", states[i].name);
        }
    }

    private static FsmOwnerDefault Specified(string variable)
    {
        // The action then works on the object held in the named FSM variable, such as the
        // "Character" that GetMainCharacter fills, not on the machine's own object.
        return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject(variable) };
    }

    private static void RunToFinish(PlayMakerFSM fsm, float seconds = 10f)
    {
        // Steps the engine until the machine reports Finished, for 10 seconds by default. On a
        // timeout, the message names the machine and the state it stopped in.
        Assert.True(Engine.RunUntil(() => fsm.Fsm.Finished, seconds), fsm.FsmName + " stopped in " + fsm.ActiveStateName);
    }

    private static void RunUntilIn(PlayMakerFSM fsm, string state)
    {
        // Always allows 5 seconds. The message gives both the state reached and the state
        // expected.
        Assert.True(Engine.RunUntil(() => fsm.ActiveStateName == state, 5), fsm.FsmName + " is in " + fsm.ActiveStateName + ", not " + state);
    }

    [Fact]
    public void ANewProfilesFirstMapVisitShowsTheFirstTutorialUntilAClickAndNotAfterANewStart()
    {
        // A new directory for each run (the "N" format gives 32 hex digits), so the profile starts
        // with no saved progress.
        string data = Path.Combine(Path.GetTempPath(), "tutorial-" + Guid.NewGuid().ToString("N"));
        GameRun.StartToMap(data);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Welcome to town!"), 5));
        Assert.True(Input.Click("FullScreenCloseBtn"));
        // Waits for the popup to close and the command queue to go idle, so the completed-tutorial
        // record is in place before it is read.
        Assert.True(Engine.RunUntil(() => !UIManager.Instance.IsPopupActive<FTUEDialoguePopup>() && !GameManager.Instance.Commands.IsExecuting, 2));
        Assert.Contains(FirstTutorial, PlayerPersistenceManager.Instance.PlayerData.CompletedFTUEs);
        string server = Path.Combine(data, "GameSparks", "server.json");
        // The id must also reach the server's stored file, where it appears as a quoted JSON
        // string.
        Assert.True(Engine.RunUntil(() => File.ReadAllText(server).Contains("\"" + FirstTutorial + "\""), 2));

        // The same data directory again: after 2 seconds, neither the tutorial popup nor any
        // command should be running.
        GameRun.StartToMap(data);
        Engine.Run(2f);
        Assert.False(UIManager.Instance.IsPopupActive<FTUEDialoguePopup>());
        Assert.False(GameManager.Instance.Commands.IsExecuting);
    }

    /// <summary>Level 1's board tutorial: its message, then board taps reach only the red gems it shows until they are
    /// collected; then every cell takes taps again, and the tutorial is done.</summary>
    [Fact]
    public void Level1sBoardTutorialTakesTapsOnlyOnTheCellsItShowsUntilTheirCollect()
    {
        GameRun.StartMap();
        Assert.True(Input.Click("PlayButton"));
        // Retries the click until the pre-level popup's Play button can be clicked.
        Assert.True(Engine.RunUntil(() => Input.Click("Play"), 2));
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Clear the three red gems at the bottom!"), 10));
        Assert.True(Engine.RunUntil(() => Input.Click("FullScreenCloseBtn"), 2));
        BoardManager board = BoardManager.Instance;
        // Taps are only tested once the board accepts moves and no popup covers it.
        Assert.True(Engine.RunUntil(() => board.IsBoardInState<Matchable>() && UIManager.Instance.PopupCount == 0, 2));
        // Returns the first piece that has a match and is not in row 0 at column 3 or beyond. For
        // example, (0,2) and (1,5) qualify, but (0,4) does not. It is evaluated again at each call
        // because the board changes after a move.
        Func<BoardBaseObject> outside = () => board.CurrentBoard.GetAllPieces()
            .First(p => (p.Info.Row > 0 || p.Info.Column < 3) && MatchSolver.GetMatches(board.CurrentBoard, p) != null);

        PlayerInput.Touch(outside().CachedTransform.position, 0f);
        Engine.Run(1f);
        // After a tap outside the shown cells, a full second passes and the move count is still
        // 20: the tap was refused.
        Assert.Equal(20, board.CurrentSession.Moves);
        PlayerInput.Touch(board.CurrentBoard.GetPiece(0, 4).CachedTransform.position, 0f);
        // Cell (0,4) is one of the shown cells, so this tap is accepted and uses one move.
        Assert.True(Engine.RunUntil(() => board.IsBoardInState<Matchable>() && board.CurrentSession.Moves == 19, 5));
        Assert.Contains(FtueContent.BoardTutorial, PlayerPersistenceManager.Instance.PlayerData.CompletedFTUEs);
        // Once the tutorial is complete, a tap outside the shown cells counts as a move again.
        PlayerInput.Touch(outside().CachedTransform.position, 0f);
        Assert.True(Engine.RunUntil(() => board.CurrentSession.Moves == 18, 5));
    }

    private static Character2D Speaker(string nameKey)
    {
        return Engine.BuildAsset(() =>
        {
            var speaker = new GameObject(nameKey).AddComponent<Character2D>();
            speaker.nameKey = nameKey;
            speaker.defaultSprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            speaker.emotes = new[] { new Character2D.Emote { emote = CharacterEmote.Happy, sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero) } };
            return speaker;
        });
    }

    [Fact]
    public void ADialogueSequenceTypesItsLinesTakesATapAndASkipAndCompletesItsCommand()
    {
        GameRun.StartMap();
        Character2D joy = Speaker("Joy"), max = Speaker("Max");
        GameObject cinematicText = Engine.BuildAsset(() => new GameObject("CinematicText"));
        GameObject sequencePrefab = Engine.BuildAsset(() =>
        {
            var fsm = new GameObject("QuestSequence").AddComponent<PlayMakerFSM>();
            fsm.FsmName = "QuestSequence";
            fsm.AddVariable(new FsmGameObject("Character"));
            fsm.AddVariable(new FsmObject("NewQuestPopup"));
            Chain(fsm,
                ("Character", new GetMainCharacter { mainCharacter = new FsmGameObject("Character") }),
                ("Setup", new SetupQuestSequence { characters = new[] { joy } }),
                ("Letterbox", new ShowLetterbox { enable = true }),
                ("Line 1", new UpdateDialogPanel { localizationTerm = "Msg_Stars_For_Rewards", characterEmote = CharacterEmote.Happy, mapCharacter = new FsmGameObject("Character") }),
                ("Speakers", new UpdateDialogCharacters { characters = new[] { joy, max } }),
                ("Line 2", new UpdateDialogPanel { localizationTerm = "Continue", activeCharacter = 1 }),
                ("Line 3", new UpdateDialogPanel { localizationTerm = "Ended", activeCharacter = 1 }),
                ("Cinematic", new PlayCinematicText { prefab = cinematicText }),
                ("Hide", new HideDialogPanel()),
                ("Bubble", new OpenCharacterChatBubblePopup { locString = "Continue", autoDestroyDelay = 0.5f, character = Specified("Character") }),
                ("New Quest", new NewQuestIntro { NextQuestId = "Q1_Fountain", NewQuestPopup = new FsmObject("NewQuestPopup"), AutoDestroy = true }));
            fsm.AddTransition("Line 2", "SKIP", "Cinematic");
            return fsm.gameObject;
        });
        // Taken before the sequence runs, so the test can check that the character's idle
        // behaviour is switched off during the dialogue and back on after it.
        CharacterMover joyOnMap = CharacterManager.Instance.MainCharacter;

        GameManager.Instance.Commands.AddCommand(new EventSequenceCommand(sequencePrefab), true);
        // The machine is looked up under PlayerEventManager, where it is found once the command
        // has been added.
        PlayMakerFSM sequence = PlayerEventManager.Instance.GetComponentInChildren<PlayMakerFSM>();
        var entered = new System.Collections.Generic.List<string>();
        // Records every state entered, which the skip check needs.
        sequence.Fsm.StateChanged += state => entered.Add(state.Name);
        DialogPanelController panel = DialogPanelController.Instance;
        // Reads the panel's private text field by reflection. If that field is renamed, this fails
        // only when the test runs.
        var text = (TextMeshProUGUI)typeof(DialogPanelController).GetField("_dialogText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
        Animator letterbox = panel.GetComponentInChildren<Letterbox>().animator;
        RunUntilIn(sequence, "Line 1");
        Assert.True(letterbox.GetBool("enable"));
        Assert.True(UIManager.Instance.MapInputBlocked);
        Assert.False(joyOnMap.idleBehaviorFSM.enabled);

        // The line is typed a letter a frame once the speaker has faded in; a tap shows the rest, the next ends the line.
        string line1 = LanguageManager.Instance.GetLocalizedText("Msg_Stars_For_Rewards");
        // Waits until the whole line is set and more than 3 letters show.
        Assert.True(Engine.RunUntil(() => text.text == line1 && text.maxVisibleCharacters > 3, 2));
        // Fewer letters than the full line still show, so typing is under way. For example, a
        // 30-letter line would show between 4 and 29.
        Assert.InRange(text.maxVisibleCharacters, 4, line1.Length - 1);
        Assert.True(PlayerCommands.Shows("Joy"));
        Assert.True(Input.Click("TapEvent"));
        Assert.Equal(line1.Length, text.maxVisibleCharacters);
        Assert.Equal("Line 1", sequence.ActiveStateName);
        Assert.True(Input.Click("TapEvent"));

        // Max speaks the next line; a skip leaves it for the cinematic.
        RunUntilIn(sequence, "Line 2");
        Assert.True(Engine.RunUntil(() => text.text == "Continue" && text.maxVisibleCharacters == "Continue".Length, 2));
        Assert.True(PlayerCommands.Shows("Max"));
        Assert.True(Input.Click("Skip"));
        RunToFinish(sequence);
        Assert.DoesNotContain("Line 3", entered);
        // The cinematic's instance sits under the panel with Unity's "(Clone)" suffix.
        Assert.NotNull(panel.transform.Find("CinematicText(Clone)"));
        Assert.IsType<NewQuestPopupController>(sequence.Fsm.GetFsmObject("NewQuestPopup").Value);
        // The machine has finished, but its command still runs until the panel is closed.
        Assert.True(GameManager.Instance.Commands.IsExecuting);

        // The sequence ends by closing the dialogue panel.
        panel.ClosePanel();
        Assert.False(letterbox.GetBool("enable"));
        Assert.False(GameManager.Instance.Commands.IsExecuting);
        Assert.True(joyOnMap.idleBehaviorFSM.enabled);
    }

    /// <summary>A sequence of one line, then the panel hidden (also on a skip) and closed.</summary>
    private static GameObject OneLineSequence(Character2D speaker, string line)
    {
        // Unlike the longer sequence, this one has no "Character" variable. Its last state calls
        // DialogPanelController.ClosePanel, which ends the command.
        return Engine.BuildAsset(() =>
        {
            var fsm = new GameObject("QuestSequence").AddComponent<PlayMakerFSM>();
            fsm.FsmName = "QuestSequence";
            Chain(fsm,
                ("Setup", new SetupQuestSequence { characters = new[] { speaker } }),
                ("Line", new UpdateDialogPanel { localizationTerm = line }),
                ("Hide", new HideDialogPanel()),
                ("Close", new HutongGames.PlayMaker.Actions.CallMethod { behaviour = "DialogPanelController", methodName = "ClosePanel" }));
            // A skip during the line still goes through Hide and Close, so a skipped sequence also
            // releases its command.
            fsm.AddTransition("Line", "SKIP", "Hide");
            return fsm.gameObject;
        });
    }

    /// <summary>The next sequence, queued behind a closed one, opens the panel again while it still fades out: the
    /// panel stays with the new line until that line is tapped through.</summary>
    [Fact]
    public void ASequenceRightAfterAClosedOneKeepsThePanelForItsLine()
    {
        GameRun.StartMap();
        Character2D joy = Speaker("Joy");
        GameManager.Instance.Commands.AddCommand(new EventSequenceCommand(OneLineSequence(joy, "Continue")), true);
        // Both commands are queued; the second runs only after the first closes its panel.
        GameManager.Instance.Commands.AddCommand(new EventSequenceCommand(OneLineSequence(joy, "Ended")), true);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("Continue"), 5));
        // Keeps tapping until the second sequence's line shows.
        Assert.True(Engine.RunUntil(() => Input.Click("TapEvent") && PlayerCommands.Shows("Ended"), 5));
        // Time for the first panel's close to play out. The tap that follows must still find the
        // panel open.
        Engine.Run(1.5f);
        Assert.True(Engine.RunUntil(() => Input.Click("TapEvent") && !GameManager.Instance.Commands.IsExecuting, 5));
    }

    /// <summary>A skip as the speaker fades in hides the panel and ends the sequence.</summary>
    [Fact]
    public void ASkipAsTheSpeakerFadesInEndsTheSequence()
    {
        GameRun.StartMap();
        GameManager.Instance.Commands.AddCommand(new EventSequenceCommand(OneLineSequence(Speaker("Joy"), "Continue")), true);
        // The skip is clicked as soon as it can be, while the speaker is still fading in.
        Assert.True(Engine.RunUntil(() => Input.Click("Skip"), 2));
        Assert.True(Engine.RunUntil(() => !GameManager.Instance.Commands.IsExecuting, 5));
    }

    [Fact]
    public void TheCharacterMapQuestAudioInterfaceAndBoardActionsRunTheirGraphsToTheEnd()
    {
        GameRun.StartMap();
        CharacterMover joy = CharacterManager.Instance.MainCharacter;

        var locator = new GameObject("StartLocator");
        // The locator's z of 5 lets the test see that only its x and y carry over to the
        // character.
        locator.transform.position = new Vector3(3f, -1f, 5f);
        PlayMakerFSM characters = NewFsm("Characters", new FsmGameObject("Character"));
        Chain(characters,
            ("Get", new GetMainCharacter { mainCharacter = new FsmGameObject("Character"), startPositionLocator = locator }),
            ("Show", new ShowCharacter { characterName = Characters.Joy, duration = 0.1f }),
            ("Move", new MoveCharacterToPosition { agent = Specified("Character"), targetPosition = new Vector3(0f, -1f, 0f) }),
            ("Turn", new SetCharacterOrientation { character = Specified("Character"), degree = 90f, time = 0.1f }),
            ("Face Camera", new OrientCharacterToCamera()),
            ("Bench", new InteractWithProp { character = new FsmGameObject("Character"), interactiveProp = "Bench" }),
            ("Drop Props", new RemoveCharacterProp { character = new FsmGameObject("Character") }),
            ("Remove", new RemoveCharacter { characterName = Characters.Joy }));
        var entered = new System.Collections.Generic.Dictionary<string, Vector3>();
        // Stores the character's position on entering each state. Once the character has been
        // destroyed, Unity's boolean check is false and zero is stored instead.
        characters.Fsm.StateChanged += state => entered[state.Name] = joy ? joy.transform.position : Vector3.zero;
        RunToFinish(characters);
        // GetMainCharacter placed the character at the locator's x and y, with z at 0.
        Assert.Equal(new Vector3(3f, -1f, 0f), entered["Move"]);
        Assert.True(Vector3.Distance(new Vector3(0f, -1f, 0f), entered["Turn"]) < 0.2f);
        Assert.True(Vector3.Distance(GameObject.Find("Bench").transform.position, entered["Drop Props"]) < 1f);
        // RemoveCharacter destroyed the character, so Unity's boolean check is now false.
        Assert.False(joy);

        PlayMakerFSM map = NewFsm("Map and quest");
        Chain(map,
            ("Region", new RefreshMapState { regionId = 1, time = 0f }),
            ("Fountain", new RefreshProgressionQuestItem { questItem = "Fountain", selectedItemConfig = 2 }),
            ("Obstacles", new ObstacleGroupUpdate { questId = "Quest_Clear_Rocks" }),
            ("Prop Animation", new SendPropAnimationEvent { propName = "Bench", animationTrigger = "bounce" }),
            ("Camera", new UpdateMapCamera()));
        RunToFinish(map);
        // Selecting config 2 for "Fountain" makes the Fountain_2 object active.
        Assert.True(GameObject.Find("Fountain_2").activeInHierarchy);

        PlayMakerFSM audio = NewFsm("Audio");
        Chain(audio,
            ("Sound", new PlayAudio { audioString = AudioIdentifier.PROP_INTERACT }),
            ("Jingle", new PlayProgressionJingle()));
        RunToFinish(audio);

        PlayMakerFSM ui = NewFsm("Interface and tutorials", new FsmInt("Config"));
        Chain(ui,
            ("Core Loop", new OpenUIPopup { controllerType = OpenUIPopup.PopupControllerType.CoreLoop, closeOnExit = true }),
            ("Message", new OpenFTUEMessagePopup { locString = FirstTutorial + "_Message", clickToClose = false }),
            ("Arrow", new TogglePlayButtonArrow { Enable = true }),
            ("Reward", new OpenRewardPopup { RewardBundleId = "LEVEL_PROGRESSION_BUNDLE_10" }),
            ("End Of Day", new OpenEndofDayPopup { RewardBundleId = "LEVEL_REWARD_BUNDLE" }),
            ("Select", new SelectQuestItem { questItem = "Fountain", selectedItemConfig = new FsmInt("Config") }));
        // Collects the type name of each popup as it opens, to check the order in which the chain
        // opened them.
        var opened = new System.Collections.Generic.List<string>();
        Events.Instance.AddListener<PopupEvent>(e => { if (e.Type == PopupEvent.EventType.OpenPopup) opened.Add(e.PopupController.GetType().Name); });
        Assert.True(Engine.RunUntil(() => UIManager.Instance.IsPopupActive<ItemSelectPopupController>(), 3));
        ItemSelectPopupController itemSelect = UIManager.Instance.GetActivePopup<ItemSelectPopupController>();
        // Picks the item whose ConfigId is 2 and confirms it, which lets the Select state finish.
        itemSelect.GetComponentsInChildren<ItemSelectComponent>().First(c => c.ConfigId == 2).OnSelect();
        itemSelect.OnConfirm();
        RunToFinish(ui);
        // SelectQuestItem wrote the chosen config into the machine's "Config" variable.
        Assert.Equal(2, ui.Fsm.GetFsmInt("Config").Value);
        Assert.Equal(new[] { "CoreLoopPopupController", "FTUEDialoguePopup", "ProgressionBonusPopup", "EndOfDayPopupController", "ItemSelectPopupController" }, opened);
        // The core-loop popup was opened with closeOnExit, so it is gone once its state has been
        // left.
        Assert.False(UIManager.Instance.IsPopupActive<CoreLoopPopupController>());
        Assert.True(Engine.RunUntil(() => !UIManager.Instance.IsPopupActive<FTUEDialoguePopup>(), 1));

        int lives = PlayerPersistenceManager.Instance.PlayerData.CurrentLives;
        PlayMakerFSM board = NewFsm("Board");
        Chain(board,
            ("Pause", new PauseGameBoardState { Pause = true }),
            ("Restrict", new RestrictBoardInput { Coordinates = new FsmVector2[] { new Vector2(1f, 2f) }, Restrict = true }),
            ("Play", new LoadBoardScene()));
        RunToFinish(board);
        // Loading the board scene takes exactly one life.
        Assert.Equal(lives - 1, PlayerPersistenceManager.Instance.PlayerData.CurrentLives);
        Assert.True(Engine.RunUntil(() => GameSceneManager.Instance.CurrentSceneType == SceneType.BoardScene, 2));
    }

    [Fact]
    public void TheWaitActionsFinishOnTheirOwnEventOnly()
    {
        PlayMakerFSM startup = null;
        // The hook runs before startup completes. For half a second of engine time, the wait stays
        // in its only state.
        GameRun.StartMap(beforePlay: () =>
        {
            startup = NewFsm("Startup");
            startup.AddState("Startup", new WaitForStartupCompleteEvent());
            Engine.Run(0.5f);
            Assert.Equal("Startup", startup.ActiveStateName);
        });
        // By the time StartMap returns, startup has completed and the wait has finished.
        Assert.True(startup.Fsm.Finished);
        CharacterMover joy = CharacterManager.Instance.MainCharacter;

        PlayMakerFSM waits = NewFsm("Waits");
        Chain(waits,
            ("Map", new WaitForMapIsReady { onReadyEvent = new FsmEvent("MAP READY") }),
            ("Sector", new WaitForSECTRLoadEvent { loaded = true, SectorName = "Sector_1" }),
            ("Dialogue", new WaitForDialogSequenceEvent { eventType = DialogSequenceEvent.EventType.SequenceStepComplete }),
            ("Animation Trigger", new WaitForAnimationTriggerEvent()),
            ("Character Animation", new WaitForCharacterAnimationEvent { animationName = "wave" }),
            ("Arrival", new WaitForCharacterArrivedEvent { _character = joy.gameObject }),
            ("Item", new WaitForItemSelectedEvent()),
            ("Popup", new WaitForPopupEvent { popup = PrefabBuilder.BuildPrefab(typeof(CoreLoopPopupController)).GetComponent<CoreLoopPopupController>(), eventType = PopupEvent.EventType.OpenPopup }),
            ("Booster", new WaitForBoosterEvent { eventType = BoosterEvent.EventType.BOOSTER_EXECUTED, boosterType = BoosterType.ROW_BREAKER }),
            ("Collect", new WaitForCollectEvent { CollectedPieceName = "RedGem" }),
            ("Board", new WaitForGameBoardState { BoardEventType = BoardStateEvent.StateEvent.STATE_CHANGED, BoardStateToWait = BoardState.Matchable, finishEvent = new FsmEvent("BOARD READY") }),
            ("Tutorial", new WaitForFTUEComplete()));
        // Map and Board finish with their own named events, so only these edges lead on from them.
        waits.AddTransition("Map", "MAP READY", "Sector");
        waits.AddTransition("Board", "BOARD READY", "Tutorial");

        // The map is already ready and Sector_1 already loaded, so the first two waits pass on
        // their own.
        RunUntilIn(waits, "Dialogue");
        Events.Instance.Raise(new DialogSequenceEvent { Type = DialogSequenceEvent.EventType.SequenceStepSkip });
        Engine.Run(0.1f);
        // A skip event does not end a wait for a completed step.
        Assert.Equal("Dialogue", waits.ActiveStateName);
        Events.Instance.Raise(new DialogSequenceEvent { Type = DialogSequenceEvent.EventType.SequenceStepComplete });
        RunUntilIn(waits, "Animation Trigger");
        new GameObject("Animated").AddComponent<RaiseAnimationTriggerEvent>().Raise();
        RunUntilIn(waits, "Character Animation");
        joy.RaiseAnimationEvent("sit");
        Engine.Run(0.1f);
        // An animation event with another name is ignored.
        Assert.Equal("Character Animation", waits.ActiveStateName);
        joy.RaiseAnimationEvent("wave");
        RunUntilIn(waits, "Arrival");
        // Moving the character raises the arrival that this wait listens for.
        joy.MoveCharacter(new Vector3(2f, -1f, 0f));
        RunUntilIn(waits, "Item");
        Events.Instance.Raise(new ItemSelectedEvent { id = 1, propName = "Fountain" });
        RunUntilIn(waits, "Popup");
        UIManager.Instance.OpenPopup<CoreLoopPopupController>().Init();
        RunUntilIn(waits, "Booster");
        Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EXECUTED, BoosterType = BoosterType.COLUMN_BREAKER });
        Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EFFECT_COMPLETED, BoosterType = BoosterType.ROW_BREAKER });
        Engine.Run(0.1f);
        // Both the wrong booster type and the wrong event type are ignored.
        Assert.Equal("Booster", waits.ActiveStateName);
        Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EXECUTED, BoosterType = BoosterType.ROW_BREAKER });
        RunUntilIn(waits, "Collect");
        Events.Instance.Raise(new CollectEvent("BlueGem", Vector3.zero));
        Engine.Run(0.1f);
        // Only a collect of the named piece ends this wait.
        Assert.Equal("Collect", waits.ActiveStateName);
        Events.Instance.Raise(new CollectEvent("RedGem", Vector3.zero));
        RunUntilIn(waits, "Board");
        Events.Instance.Raise(new BoardStateEvent { Event = BoardStateEvent.StateEvent.STATE_CHANGED, CurrentStateType = typeof(Matching) });
        Events.Instance.Raise(new BoardStateEvent { Event = BoardStateEvent.StateEvent.LEAVING_MATCHABLE, CurrentStateType = typeof(Matchable) });
        Engine.Run(0.1f);
        // A change to Matching and a LEAVING_MATCHABLE event both leave the wait in place.
        Assert.Equal("Board", waits.ActiveStateName);
        Events.Instance.Raise(new BoardStateEvent { Event = BoardStateEvent.StateEvent.STATE_CHANGED, CurrentStateType = typeof(Matchable) });
        RunUntilIn(waits, "Tutorial");
        Events.Instance.Raise(new FTUECompleteEvent());
        RunToFinish(waits);

        // Waiting for the sector to unload finishes when it unloads, not when it turns active.
        SECTR_Chunk sector = MapGeometryManager.Instance.IsoSectrController.GetChunkByName("Sector_1");
        PlayMakerFSM unload = NewFsm("Unload");
        unload.AddState("Unload", new WaitForSECTRLoadEvent { loaded = false, SectorName = "Sector_1" });
        RunUntilIn(unload, "Unload");
        // The chunk turning active does not count; only the Unloaded state finishes a wait with
        // loaded set to false.
        Events.Instance.Raise(new SECTREvent { chunk = sector, state = SECTR_Chunk.LoadState.Active });
        Engine.Run(0.1f);
        Assert.Equal("Unload", unload.ActiveStateName);
        Events.Instance.Raise(new SECTREvent { chunk = sector, state = SECTR_Chunk.LoadState.Unloaded });
        RunToFinish(unload);
    }
}
