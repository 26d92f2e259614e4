// What the league's and the daily spin's assets hold beyond their serialized fields, as they are saved:
// the league's intro and ending sequences (PlayMaker graphs that PlayerEventManager spawns: a line of the
// dialogue panel, then the leaderboard popup; the ending claims the rewards when it closes; both end by
// closing the panel, which completes their command), the leaderboard row's medal, backing and cash
// sprites, the leaderboard's scroll view, and the prize wheel: six prize slots around the wheel, its
// speeds and its animator states (Start, Loop, Stop) that tell the popup when they are entered, the
// prize slot's counters, hidden until shown, and the rate-our-game popup's Confirm and Dismiss buttons.
// A prefab already complete is left as it is.
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Playmaker.Actions;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class LeagueContent
{
    public static void Register(UIManager ui)
    {
        var events = ui.transform.parent.GetComponentInChildren<PlayerEventManager>();
        if (((GameObject)Get(events, "_leagueIntroSequencePrefab")).GetComponent<PlayMakerFSM>() != null) return;
        var popups = (List<PopupController>)Get(ui, "_popupControllers");
        var components = (List<ComponentController>)Get(ui, "_componentControllers");
        Engine.BuildAsset(() =>
        {
            Character2D joy = new GameObject("Joy").AddComponent<Character2D>();
            joy.nameKey = "Joy";
            joy.defaultSprite = Art("Joy_Portrait");
            joy.emotes = new[]
            {
                new Character2D.Emote { emote = CharacterEmote.Neutral, sprite = Art("Joy_Neutral") },
                new Character2D.Emote { emote = CharacterEmote.Happy, sprite = Art("Joy_Happy") }
            };
            var leaderboard = popups.OfType<EndOfContentLeaguePopupController>().First();
            Set(events, "_leagueIntroSequencePrefab", Sequence("LeagueIntroSequence", joy, "League_Intro", leaderboard, false));
            Set(events, "_leagueEndingSequencePrefab", Sequence("LeagueEndingSequence", joy, "League_Ending", leaderboard, true));

            var scroll = (ScrollRect)Get(leaderboard, "_leaderboardScrollRect");
            var content = (RectTransform)Get(leaderboard, "_leaderboardContent");
            content.SetParent(scroll.transform, false);
            scroll.content = content;

            PlayerRankComponentController row = components.OfType<PlayerRankComponentController>().First();
            Set(row, "_rankSprites", new[] { Art("Rank_Gold"), Art("Rank_Silver"), Art("Rank_Bronze") });
            Set(row, "_backingSprites", new[] { Art("Row_Backing"), Art("Row_Backing_Player") });
            Set(row, "_cashPrizeSprites", new[] { Art("Cash_Prize_1"), Art("Cash_Prize_2"), Art("Cash_Prize_3") });

            DailySpinPopupController wheel = popups.OfType<DailySpinPopupController>().First();
            var wheelTransform = (RectTransform)Get(wheel, "_wheelTrans");
            Set(wheel, "_prizeTransforms", Enumerable.Range(0, 6).Select(i =>
            {
                var slot = new GameObject("Prize" + (i + 1), typeof(RectTransform)).transform;
                slot.SetParent(wheelTransform, false);
                slot.localEulerAngles = new Vector3(0f, 0f, i * 60f);
                return slot;
            }).ToArray());
            Set(wheel, "_maxRotationSpeed", 12f);
            Set(wheel, "_minRotationSpeed", 1f);
            Set(wheel, "_startDuration", 0.5f);
            Set(wheel, "_stopDuration", 2f);
            Set(wheel, "_minStopRotations", 2);
            RuntimeAnimatorController states = ((Animator)Get(wheel, "_animator")).runtimeAnimatorController;
            foreach (string state in new[] { "Start", "Loop", "Stop" }) states.AddState(state, 1f, null, true);
            foreach (AnimatorState state in states.states.Where(s => !s.behaviours.OfType<UIStateBehaviour>().Any()))
            {
                var behaviour = ScriptableObject.CreateInstance<UIStateBehaviour>();
                behaviour.stringValue = state.name;
                state.behaviours.Add(behaviour);
            }

            DailyPrizeComponent prize = components.OfType<DailyPrizeComponent>().First();
            var counterRoot = (GameObject)Get(prize, "_prizeCounterRoot");
            ((Component)Get(prize, "_prizeCounterText")).transform.SetParent(counterRoot.transform, false);
            counterRoot.SetActive(false);
            ((Component)Get(prize, "_coinCounterText")).gameObject.SetActive(false);

            RateOurGamePopupController rate = popups.OfType<RateOurGamePopupController>().First();
            Object.DestroyImmediate(rate.transform.Find("Cancel").gameObject);
            foreach (string handler in new[] { "Confirm", "Dismiss" })
            {
                var button = new GameObject(handler, typeof(RectTransform)).AddComponent<Button>();
                button.gameObject.layer = rate.gameObject.layer;
                button.transform.SetParent(rate.transform, false);
                button.onClick.AddPersistentListener(rate, handler);
            }
            return events;
        });
    }

    /// <summary>The speaker says a line (which Skip ends too), the leaderboard opens, and once it closes (and the ending has
    /// claimed the rewards) the map's input and HUD come back and the dialogue panel closes.</summary>
    private static GameObject Sequence(string name, Character2D speaker, string line, EndOfContentLeaguePopupController leaderboard, bool claim)
    {
        var steps = new List<(string, FsmStateAction)>
        {
            ("Setup", new SetupQuestSequence { characters = new[] { speaker } }),
            ("Line", new UpdateDialogPanel { localizationTerm = line, characterEmote = CharacterEmote.Happy }),
            ("Hide", new HideDialogPanel()),
            ("Leaderboard", new OpenUIPopup { controllerType = OpenUIPopup.PopupControllerType.EndOfContentLeague }),
            ("Wait For Close", new WaitForPopupEvent { popup = leaderboard, eventType = PopupEvent.EventType.ClosePopup })
        };
        if (claim) steps.Add(("Claim", new CallMethod { behaviour = "PlayerEventManager", methodName = "ClaimLeagueRewards", parameters = new object[] { null } }));
        steps.Add(("Map Input", new CallMethod { behaviour = "UIManager", methodName = "UnBlockMapControlInput" }));
        steps.Add(("HUD", new CallMethod { behaviour = "MapHUD", methodName = "ShowMapHUDUI", parameters = new object[] { true } }));
        steps.Add(("Close", new CallMethod { behaviour = "DialogPanelController", methodName = "ClosePanel" }));
        GameObject sequence = Steps(name, steps.ToArray());
        sequence.GetComponent<PlayMakerFSM>().AddTransition("Line", "SKIP", "Hide");
        return sequence;
    }
}
