// What the boosters' prefabs hold, as they are saved: the interface prefabs that UIManager holds (the
// in-level booster button and the pre-level booster slot, each a button as a whole) and, for the pool,
// the pieces the breaker boosters set on the board, the boosters' animated effects, whose clips end with
// the animation event that calls their script back, and the shadow of a pre-level booster's flying piece.
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Match.Core;
using EvtaTix.Match.Core.Pieces;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using GameConstants = EvtaTix.Constants.Constants;
using static ContentParts;

public static class BoosterContent
{
    private const string EffectState = "Play";

    public static void Build(List<GameObject> poolPrefabs)
    {
        if (SingletonGameObject<UIManager>.Exists) BuildUI(UIManager.Instance);
        poolPrefabs.AddRange(PooledPrefabs());
    }

    private static void BuildUI(UIManager ui)
    {
        Engine.BuildAsset(() =>
        {
            var components = (List<ComponentController>)Get(ui, "_componentControllers");
            var booster = (BoosterButtonComponent)components.First(c => c is BoosterButtonComponent);
            if (booster.GetComponent<Button>() == null)
            {
                Object.DestroyImmediate(booster.transform.Find("BoosterButtonPressed").gameObject);
                booster.gameObject.AddComponent<Button>().onClick.AddPersistentListener(booster, "OnBoosterButtonPressed");
                Set(booster, "_backingStates", new[] { Art("BoosterBacking"), Art("BoosterBackingSelected") });
                ((GameObject)Get(booster, "_boosterActiveEffects")).SetActive(false);
            }

            var slot = (PrelevelBoosterComponent)components.First(c => c is PrelevelBoosterComponent);
            if (slot.GetComponent<Button>() == null)
            {
                Object.DestroyImmediate(((Button)Get(slot, "_button")).gameObject);
                Button button = slot.gameObject.AddComponent<Button>();
                button.onClick.AddPersistentListener(slot, "ToggleSelected");
                Set(slot, "_button", button);
                ((Component)Get(slot, "_countText")).transform.SetParent(((GameObject)Get(slot, "_count")).transform, false);
            }
            return ui;
        });
    }

    private static IEnumerable<GameObject> PooledPrefabs()
    {
        foreach (BoosterType type in new[] { BoosterType.ROW_BREAKER, BoosterType.COLUMN_BREAKER, BoosterType.X_BREAKER })
        {
            yield return Piece(type, typeof(LineBreakerBoosterPiece));
        }
        yield return Piece(BoosterType.COLOR_BREAKER, typeof(ColorBreakerBoosterPiece));

        // The single breaker flies in from its button and strikes as its flight ends (its clip's event there calls
        // OnAnimationEvent); the line breakers burst where they stand.
        yield return Effect(GameConstants.SingleBreakerBoosterEffectName, typeof(BoosterEffect), GameConstants.MoveDuration + 0.3f, GameConstants.MoveDuration);
        yield return Effect(GameConstants.RowBreakerBoosterEffectName, typeof(BoosterEffect), 0.6f);
        yield return Effect(GameConstants.ColumnBreakerBoosterEffectName, typeof(BoosterEffect), 0.6f);
        yield return Effect(GameConstants.XBreakerBoosterEffectName, typeof(BoosterEffect), 0.6f);
        yield return Effect(GameConstants.ColorBreakerEffectName, typeof(ColorBreakerBoosterEffect), 0f);

        // The shadow under a pre-level booster's piece as it flies onto the board.
        yield return Engine.BuildAsset(() =>
        {
            var shadow = new GameObject(GameConstants.PieceShadowPrefabName);
            shadow.AddComponent<SpriteRenderer>();
            return shadow;
        });
    }

    /// <summary>A booster's piece: its sprite, its animations and its script, showing the booster it is.</summary>
    private static GameObject Piece(BoosterType type, Type script)
    {
        return Engine.BuildAsset(() =>
        {
            var piece = new GameObject(type.ToString());
            piece.AddComponent<SpriteRenderer>();
            piece.AddComponent<Animation>();
            piece.AddComponent<Animator>();
            Component c = piece.AddComponent(script);
            PrefabBuilder.Fill(c, 0);
            Set(c, "_contentID", type.ToString());
            if (c is LineBreakerBoosterPiece) Set(c, "_boosterType", type);
            return piece;
        });
    }

    /// <summary>An effect: an animator whose trigger plays a clip of that length (an event at its end calls
    /// OnAnimationEnd; a clip of no length has none; an event at strike, if given, calls OnAnimationEvent) and the script. The colour breaker's effect
    /// also holds an effect for each colour, a sprite for each colour, a shadow and its end explosion.</summary>
    private static GameObject Effect(string name, Type script, float length, float strike = 0f)
    {
        return Engine.BuildAsset(() =>
        {
            var effect = new GameObject(name);
            var controller = new RuntimeAnimatorController(name);
            controller.AddState("Idle", 1f, null, true);
            AnimatorState play = controller.AddState(EffectState, Math.Max(length, 0.5f));
            if (length > 0f) play.events.Add(new AnimationEvent { functionName = "OnAnimationEnd", time = length });
            if (strike > 0f) play.events.Add(new AnimationEvent { functionName = "OnAnimationEvent", time = strike });
            effect.AddComponent<Animator>().runtimeAnimatorController = controller;
            Component c = effect.AddComponent(script);
            PrefabBuilder.Fill(c, 0);
            Set(c, "_animationTriggerName", EffectState);
            if (c is ColorBreakerBoosterEffect)
            {
                var colours = new List<GameObject>();
                var sprites = new List<Sprite>();
                for (BoardPieceColor colour = BoardPieceColor.Blue; colour <= BoardPieceColor.Purple; colour++)
                {
                    var child = new GameObject(colour.ToString());
                    child.transform.SetParent(effect.transform, false);
                    child.SetActive(false);
                    colours.Add(child);
                    sprites.Add(Art(name + "_" + colour));
                }
                Set(c, "_colorSpecificEffect", colours);
                Set(c, "_sprites", sprites);
                Set(c, "_endExplosionDuration", 0.5f);
                ((GameObject)Get(c, "_endExplosion")).SetActive(false);
            }
            return effect;
        });
    }
}
