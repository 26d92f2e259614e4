// What the tutorials' and the dialogue's assets hold, as they are saved: the first tutorial's prefab,
// which the FTUE content list (src/Resources/Content/FTUEElements.json) names by its path (its PlayMaker
// graph opens the tutorial's message and ends when the message is closed); level 1's board tutorial, named
// there too (board input goes only to the cells it shows, its message says so, and the player's first red
// gem cleared gives the board back); each shipped quest's sequence, which the shared content names by its
// entry (it shows Joy again, whom the quest panel hid, and does what the quest's result needs); the
// end-of-day popup's three reward slots; and the dialogue panel that UIManager shows with the map: the
// panel with its text, two speakers with their name badges and the continue arrow, and the letterbox, on
// a canvas group that fades them.
using System.Linq;
using EvtaTix.Playmaker.Actions;
using HutongGames.PlayMaker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class FtueContent
{
    public const string FirstTutorial = "FTUE_Map_Level1";
    public const string BoardTutorial = "FTUE_Board_Level1";

    public static void Register(UIManager ui)
    {
        if (Resources.Load<GameObject>("FTUE/" + FirstTutorial) == null)
        {
            Resources.Register("FTUE/" + FirstTutorial, Engine.BuildAsset(BuildFirstTutorial));
            Resources.Register("FTUE/" + BoardTutorial, Engine.BuildAsset(() => Steps(BoardTutorial,
                ("Restrict", new RestrictBoardInput { Coordinates = new FsmVector2[] { new Vector2(0f, 3f), new Vector2(0f, 4f), new Vector2(0f, 5f) }, Restrict = true }),
                ("Message", new OpenFTUEMessagePopup { locString = BoardTutorial + "_Message" }),
                ("Wait For Collect", new WaitForCollectEvent { CollectedPieceName = "RedGem" }),
                ("Unrestrict", new RestrictBoardInput { Coordinates = new FsmVector2[0], Restrict = false }))));
            QuestSequence("Quest_Q1_Fountain", ("Select Fountain", new SelectQuestItem { questItem = "Fountain", selectedItemConfig = new FsmInt() }));
            QuestSequence("Quest_Q1_Garden", ("Clear Weeds", new ObstacleGroupUpdate { questId = "Q1_Garden" }));
            QuestSequence("Quest_Q1_Bench");
        }
        Set(ui, "_characterDialogPrefab", DialogPanelPrefab());
        var popups = (System.Collections.Generic.List<PopupController>)Get(ui, "_popupControllers");
        EndOfDayPopupController endOfDay = popups.OfType<EndOfDayPopupController>().First();
        Engine.BuildAsset(() =>
        {
            Set(endOfDay, "_rewardImages", Enumerable.Range(1, 3).Select(i => Child(endOfDay.transform, "Reward" + i).AddComponent<Image>()).ToList());
            Set(endOfDay, "_rewardTexts", Enumerable.Range(1, 3).Select(i => Child(endOfDay.transform.Find("Reward" + i), "Count").AddComponent<TextMeshProUGUI>()).ToList());
            return endOfDay;
        });
    }

    private static GameObject BuildFirstTutorial()
    {
        var tutorial = new GameObject(FirstTutorial);
        PlayMakerFSM fsm = Graph(tutorial, FirstTutorial);
        fsm.AddState("Message", new OpenFTUEMessagePopup { locString = FirstTutorial + "_Message" });
        fsm.AddState("Wait For Close", new WaitForPopupEvent
        {
            popup = PrefabBuilder.BuildPrefab(typeof(FTUEDialoguePopup)).GetComponent<FTUEDialoguePopup>(),
            eventType = PopupEvent.EventType.ClosePopup
        });
        fsm.AddTransition("Message", "FINISHED", "Wait For Close");
        return tutorial;
    }

    /// <summary>A quest's sequence: Joy shows again, then the steps of the quest's result.</summary>
    private static void QuestSequence(string name, params (string, FsmStateAction)[] result)
    {
        Resources.Register("Quests/" + name, Engine.BuildAsset(() => Steps(name, result.Prepend(("Show Joy", new ShowCharacter { characterName = Characters.Joy })).ToArray())));
    }

    public static GameObject DialogPanelPrefab()
    {
        return Engine.BuildAsset(() =>
        {
            var root = new GameObject("CharacterDialog", typeof(RectTransform));
            root.AddComponent<CanvasGroup>();
            GameObject panel = Child(root.transform, "Panel");
            var characters = new DialogCharacterComponent[2];
            var badges = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                characters[i] = Child(panel.transform, "Character_" + i).AddComponent<DialogCharacterComponent>();
                PrefabBuilder.Fill(characters[i], 1);
                badges[i] = Child(panel.transform, "NameBadge_" + i);
            }
            var controller = root.AddComponent<DialogPanelController>();
            Set(controller, "_panel", panel);
            Set(controller, "_dialogText", Child(panel.transform, "DialogText").AddComponent<TextMeshProUGUI>());
            Set(controller, "_continueArrow", Child(panel.transform, "ContinueArrow").AddComponent<Image>().gameObject);
            Set(controller, "_animator", root.AddComponent<Animator>());
            GameObject letterbox = Child(root.transform, "Letterbox");
            letterbox.AddComponent<Letterbox>().animator = letterbox.AddComponent<Animator>();
            Set(controller, "_letterboxAnimator", letterbox.GetComponent<Animator>());
            Set(controller, "_characters", characters);
            Set(controller, "_nameBadges", badges);
            PrefabBuilder.Fill(controller, 0);
            return root;
        });
    }

    private static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }
}
