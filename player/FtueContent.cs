// What the tutorials' and the dialogue's assets hold, as they are saved: the first tutorial's prefab,
// which the FTUE content list (src/Resources/Content/FTUEElements.json) names by its path (its PlayMaker
// graph opens the tutorial's message and ends when the message is closed); the tutorial message popup's
// full-screen button, which closes it; the end-of-day popup's three reward slots; and the dialogue
// panel that UIManager shows with the map: the panel with its text, two speakers with their name
// badges and the continue arrow, and the letterbox, on a canvas group that fades them.
using System.Linq;
using EvtaTix.Playmaker.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class FtueContent
{
    public const string FirstTutorial = "FTUE_Map_Level1";

    public static void Register(UIManager ui)
    {
        if (Resources.Load<GameObject>("FTUE/" + FirstTutorial) == null)
            Resources.Register("FTUE/" + FirstTutorial, Engine.BuildAsset(BuildFirstTutorial));
        Set(ui, "_characterDialogPrefab", DialogPanelPrefab());
        var popups = (System.Collections.Generic.List<PopupController>)Get(ui, "_popupControllers");
        FTUEDialoguePopup message = popups.OfType<FTUEDialoguePopup>().First();
        ((Button)Get(message, "_fullScreenCloseBtn")).onClick.AddPersistentListener(message, "OnCancel");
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
