// The end-of-level popups as their prefabs hold them: the win popup's animator (its stages Enter, Banner,
// Reward, StarEnter, StarTween, each telling the popup of itself, and Exit), the coin it sends flying with
// the tween states it plays (to Joy, from the board to Joy, to the HUD), its star and trophy tweens, the
// coin caps and paths; the out-of-moves popup, which has no close button;
// the pause popup, closed through the board's pause button, has none either.
using System.Collections.Generic;
using System.Linq;
using Tween;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class LevelEndContent
{
    /// <summary>Completes the popup prefabs that UIManager holds; done once.</summary>
    public static void Register(UIManager ui)
    {
        var popups = (List<PopupController>)Get(ui, "_popupControllers");
        PostLevelWinPopupController win = popups.OfType<PostLevelWinPopupController>().First();
        var animator = (Animator)Get(win, "_animator");
        if (animator.runtimeAnimatorController.name == "PostLevelWin") return;

        // Enter passes on to the banner, which flies the reward to Joy; the reward stage waits for the board's
        // bonuses (InitWinEnd) or a skip; the stars fly, then the popup waits for a tap to leave.
        var states = new RuntimeAnimatorController("PostLevelWin");
        states.AddState("Init");
        states.AddState("Enter", 0.5f, "Banner");
        states.AddState("Banner", 1.5f, "Reward");
        states.AddState("Skip", 0f, "Reward");
        states.AddState("Reward", 1f, null, true);
        states.AddState("StarEnter", 1f, "StarTween");
        states.AddState("StarTween", 2f, "Idle");
        states.AddState("Idle", 1f, null, true);
        states.AddState("Exit", 0.25f, "Init");
        PrefabBuilder.TellOwner(states);
        animator.runtimeAnimatorController = states;

        Set(win, "_maxCoinsToJoy", 10);
        Set(win, "_coinsToJoySpawnDuration", 1f);
        Set(win, "_maxCoinsToHUD", 10);
        Set(win, "_coinsToHUDSpawnDuration", 1f);
        Set(win, "_joyCelebrationDelay", 0.5f);
        Path((LeanTweenPath)Get(win, "_coinToJoyPath"), new Vector3(0f, 300f, 0f), new Vector3(-300f, 0f, 0f));
        Path((LeanTweenPath)Get(win, "_coinToHUDPath"), new Vector3(-300f, 0f, 0f), new Vector3(400f, 500f, 0f));

        // The coin: the bonus coins pop (BonusEnter) then fly to Joy (BonusMove); the reward's coins fly to Joy
        // (RewardEnter); at the stars they spin (Enter) then fly to the HUD (EnterHUD). Each credits its amount
        // where it lands and goes.
        var coin = (GameObject)Get(win, "_coinPrefab");
        coin.AddComponent<Image>();
        Set(coin.AddComponent<TweenController>(), "_tweenStates", new[]
        {
            State("Enter", true, false, Tween(TweenStateData.TweenTypeEnum.Rotate, 0.2f, false)),
            State("EnterHUD", false, true, Tween(TweenStateData.TweenTypeEnum.Move, 0.6f, true)),
            State("RewardEnter", false, true, Tween(TweenStateData.TweenTypeEnum.Move, 0.6f, true), Tween(TweenStateData.TweenTypeEnum.Rotate, 0.6f, false)),
            State("BonusEnter", true, false, Tween(TweenStateData.TweenTypeEnum.Rotate, 0.2f, false)),
            State("BonusMove", false, true, Tween(TweenStateData.TweenTypeEnum.Move, 0.5f, true), Tween(TweenStateData.TweenTypeEnum.Rotate, 0.5f, false))
        });

        // The star (a regular level) and the trophy points (a league level) show, then the star flies to the HUD. They
        // are the popup's own, so a skip, which kills the flying coins, leaves them.
        TweenStateData starMove = Tween(TweenStateData.TweenTypeEnum.Move, 0.5f, true);
        starMove.TargetVector3 = new Vector3(400f, 500f, 0f);
        var star = (TweenController)Get(win, "_starTweenController");
        Set(star, "_tweenStates", new[]
        {
            State("Enter", false, false, Tween(TweenStateData.TweenTypeEnum.Scale, 0.3f, false, Vector3.one)),
            State("Move", false, false, starMove)
        });
        Set(star, "_doNotKill", true);
        var trophy = (TweenController)Get(win, "_trophyTweener");
        Set(trophy, "_tweenStates", new[] { State("Enter", false, false, Tween(TweenStateData.TweenTypeEnum.Scale, 0.3f, false, Vector3.one)) });
        Set(trophy, "_doNotKill", true);

        // The out-of-moves popup has no close button: the player buys the moves or gives up.
        Object.DestroyImmediate(popups.OfType<OutOfMovesPopupController>().First().transform.Find("Cancel").gameObject);

        // The pause popup closes as it opens, through the board's pause button (or a tap on its background).
        Object.DestroyImmediate(popups.OfType<PausePopupController>().First().transform.Find("Cancel").gameObject);
    }

    public static TweenState State(string name, bool playNext, bool destroy, params TweenStateData[] tweens)
    {
        return new TweenState
        {
            Name = name, ToggleObjects = new GameObject[0], StateFX = new ParticleSystem[0], ToggleImages = new Image[0],
            TweenData = tweens, PlayNextState = playNext, DestroyOnComplete = destroy, DontWaitForParticles = true
        };
    }

    public static TweenStateData Tween(TweenStateData.TweenTypeEnum type, float seconds, bool callback, Vector3 target = default)
    {
        return new TweenStateData { TweenType = type, Time = new Vector2(0f, seconds), PostTweenCallback = callback, TargetVector3 = target };
    }

    /// <summary>A curve from the start point to the end point, bent by the two control points between.</summary>
    public static void Path(LeanTweenPath path, Vector3 from, Vector3 to)
    {
        path.vec3 = new[] { from, to + Vector3.up * 100f, from + Vector3.up * 100f, to };
    }
}
