// What the board scene holds, as the scene is saved: the scene loader and, waiting switched off under
// it until a level loads, the board: the effects manager, the board camera (the main camera while the
// board shows), the input with the board's mask, and the board manager with its board object and frame
// controller. It also gives the pool the prefabs the board asks PoolingManager for by name: the slots,
// the pieces (a sprite with a 2D collider on the board's raycast layer), the effects and the frame
// pieces, each in its plainest working form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EZCameraShake;
using EvtaTix.Match.Core;
using EvtaTix.Match.Core.Pieces;
using UnityEngine;
using GameConstants = EvtaTix.Constants.Constants;
using static ContentParts;

public static class BoardSceneContent
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Build()
    {
        var loader = new GameObject("BoardSceneLoader").AddComponent<BoardSceneLoader>();
        GameObject board = Child(loader.transform, "Board", Vector2.zero);
        board.SetActive(false);
        Set(loader, "_boardOjectParent", board);
        Set(loader, "_uiScrimParent", Child(loader.transform, "UIScrimParent", Vector2.zero));

        var vfx = Child(board.transform, "VFXManager", Vector2.zero).AddComponent<VFXManager>();
        PrefabBuilder.Fill(vfx, 0);
        Set(vfx, "_animationsClips", new List<AnimationClip>
        {
            Clip(GameConstants.BonusIntroAnimName, 0.5f),
            Clip(GameConstants.PieceTapReleaseAnimationName, 0.2f),
            Clip(GameConstants.PieceActivatedAnimationName, 0.3f),
            Clip(GameConstants.PieceSoftLandingAnimationName.Replace("$SIDE$", Gravity.Down.ToString()), 0.2f)
        });

        GameObject cameraObject = Child(board.transform, "BoardCamera", Vector2.zero);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 8.26f;
        cameraObject.AddComponent<CameraShaker>();
        var boardCamera = cameraObject.AddComponent<BoardCamera>();
        PrefabBuilder.Fill(boardCamera, 0);
        Set(boardCamera, "_mainCamera", camera);
        // The game canvas is a camera canvas; the board camera lines its camera up with itself.
        Canvas canvas = GameCanvas.Instance.GetComponent<Canvas>();
        if (canvas.worldCamera == null)
        {
            GameObject canvasCamera = Child(canvas.transform, "CanvasCamera", Vector2.zero);
            canvasCamera.transform.position = new Vector3(0f, 0f, -10f);
            canvas.worldCamera = canvasCamera.AddComponent<Camera>();
        }

        var control = Child(board.transform, "ControlManager", Vector2.zero).AddComponent<ControlManager>();
        control.ControlCamera = camera;
        var mask = Child(control.transform, "BoardMask", Vector2.zero).AddComponent<SpriteRenderer>();
        mask.sprite = Art("BoardMask", GameConstants.VisibleBoardColCount, GameConstants.VisibleBoardRowCount);
        control.BoardMaskRenderer = mask;

        var manager = Child(board.transform, "BoardManager", Vector2.zero).AddComponent<BoardManager>();
        Set(manager, "_boardObject", Child(manager.transform, "BoardObject", Vector2.zero).transform);
        Set(manager, "_BoardFrameController", Child(manager.transform, "BoardFrameController", Vector2.zero).AddComponent<BoardFrameController>());

        var pool = SingletonGameObject<PoolingManager>.Instance;
        var prefabs = (List<GameObject>)typeof(PoolingManager).GetField("_prefabs", Fields).GetValue(pool);
        prefabs.AddRange(PooledPrefabs());
        BoosterContent.Build(prefabs);
        BoardEffectsContent.Build(board.transform, vfx, prefabs);
        pool.Init();
        // The goal counter's bump as its count changes.
        var goal = (Animation)Get(((List<ComponentController>)Get(UIManager.Instance, "_componentControllers")).OfType<ObjectiveItemComponent>().First(), "_gemAnimation");
        if (goal.GetClip(GameConstants.GoalBumpAnimationName) == null) goal.AddClip(Clip(GameConstants.GoalBumpAnimationName, 0.3f), GameConstants.GoalBumpAnimationName);
        LevelEndContent.Register(SingletonGameObject<UIManager>.Instance);
    }

    private static IEnumerable<GameObject> PooledPrefabs()
    {
        yield return Slot("EmptySlotB", true);
        yield return Slot("EmptySlotW", true);
        yield return Slot("InvisibleSlot", false);

        for (BoardPieceColor color = BoardPieceColor.Blue; color <= BoardPieceColor.Purple; color++)
        {
            string name = new BoardPieceInfo(0, 0, 1, BoardPieceType.Gem, color).Name;
            yield return Piece(name, typeof(RegularPiece), name);
        }
        yield return Piece(BoardPieceType.HMatchFour.ToString(), typeof(RocketPiece), "NOCOLOR_H_MATCH_FOUR_PIECE");
        yield return Piece(BoardPieceType.VMatchFour.ToString(), typeof(RocketPiece), "NOCOLOR_V_MATCH_FOUR_PIECE");
        yield return Piece(BoardPieceType.MatchL.ToString(), typeof(BombPiece), "NOCOLOR_MATCH_L_PIECE");
        yield return Piece(BoardPieceType.MatchFive.ToString(), typeof(SprinklePiece), "");
        yield return Piece(BoardPieceType.MatchSix.ToString(), typeof(GumballPiece), "");
        yield return Piece(BoardPieceType.Collectible.ToString(), typeof(Collectible), "COLLECTIBLE_PIECE");
        yield return Piece(BoardPieceType.Spreader.ToString(), typeof(Spreader), "SPREADER_PIECE");
        yield return Piece(BoardPieceType.LighthouseBlocker.ToString(), typeof(LighthouseBlocker), "LIGHTHOUSE_PIECE");
        // The clear-behind blocker lies under its cell's piece: a sprite, off the raycast layer, showing the goal it is.
        yield return Engine.BuildAsset(() =>
        {
            var blocker = new GameObject(BoardPieceType.MLayeredBehindBoardBlocker.ToString());
            blocker.AddComponent<SpriteRenderer>().sprite = Art(blocker.name, 1, 1);
            Set(blocker.AddComponent<MLayeredBehindBoardBlocker>(), "_contentID", "JELLY_BLOCKER");
            return blocker;
        });
        // The piece that stands for two bonus pieces played together draws on a child renderer.
        yield return Engine.BuildAsset(() =>
        {
            var combo = new GameObject("BonusComboPiece");
            combo.AddComponent<Animation>();
            PrefabBuilder.Fill(combo.AddComponent<BonusComboPiece>(), 0);
            return combo;
        });

        foreach (string name in EffectNames())
        {
            yield return Effect(name);
        }

        object frames = Activator.CreateInstance(typeof(BoardFrameController), true);
        foreach (FieldInfo f in typeof(BoardFrameController).GetFields(Fields).Where(f => f.FieldType == typeof(string)))
        {
            string name = (string)f.GetValue(frames);
            yield return Engine.BuildAsset(() =>
            {
                var frame = new GameObject(name);
                frame.AddComponent<SpriteRenderer>().sprite = Art(name, 1, 1);
                return frame;
            });
        }
    }

    /// <summary>The effects the board and its HUD play: the constants that name a particle effect (one for each
    /// colour where the name has a colour in it) and the named animated effects.</summary>
    private static IEnumerable<string> EffectNames()
    {
        var names = new List<string>
        {
            GameConstants.LineBreakerEffectName, GameConstants.BonusComboCenterEffect, GameConstants.BonusComboBombBombEffect,
            GameConstants.Match6PieceActivation, GameConstants.Match5x2Intro, GameConstants.Match5x6Intro, GameConstants.Match6x2Intro,
            GameConstants.GingerbreadCollectEffectName, GameConstants.CollectSwoosh
        };
        foreach (FieldInfo f in typeof(GameConstants).GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => f.FieldType == typeof(string)))
        {
            string value = (string)f.GetValue(null);
            if (!value.StartsWith("Pfx_") || names.Contains(value)) continue;
            if (value.Contains("$COLOR$")) names.AddRange(Enum.GetNames(typeof(BoardPieceColor)).Select(c => value.Replace("$COLOR$", c)));
            else names.Add(value);
        }
        return names.Distinct();
    }

    private static GameObject Slot(string name, bool visible)
    {
        return Engine.BuildAsset(() =>
        {
            var slot = new GameObject(name);
            if (visible) slot.AddComponent<SpriteRenderer>().sprite = Art(name, 1, 1);
            slot.AddComponent<Slot>();
            return slot;
        });
    }

    /// <summary>A piece: its sprite, a collider of one slot on the board's raycast layer, its animations and its
    /// script, showing the content it is.</summary>
    private static GameObject Piece(string name, Type type, string contentId)
    {
        return Engine.BuildAsset(() =>
        {
            var piece = new GameObject(name);
            piece.layer = LayerMask.NameToLayer(GameConstants.BoardRaycastLayerName);
            piece.AddComponent<SpriteRenderer>();
            piece.AddComponent<BoxCollider2D>().size = Vector2.one * GameConstants.SlotWidth;
            piece.AddComponent<Animation>();
            piece.AddComponent<Animator>();
            Component script = piece.AddComponent(type);
            PrefabBuilder.Fill(script, 0);
            Set(script, "_contentID", contentId);
            return piece;
        });
    }

    /// <summary>An effect: particles, an animator and two sprites, and the script of the effects that have one;
    /// one without a script goes back to the pool when its particles are gone.</summary>
    private static GameObject Effect(string name)
    {
        return Engine.BuildAsset(() =>
        {
            var effect = new GameObject(name);
            Child(effect.transform, "Sprite1", Vector2.zero).AddComponent<SpriteRenderer>();
            Child(effect.transform, "Sprite2", Vector2.zero).AddComponent<SpriteRenderer>();
            effect.AddComponent<Animator>();
            if (name == GameConstants.CollectSwoosh)
            {
                var swoosh = effect.AddComponent<CollectSwoosh>();
                PrefabBuilder.Fill(swoosh, 0);
                ((GameObject)Get(swoosh, "_theSprite")).AddComponent<SpriteRenderer>();
                Set(swoosh, "_time", 0.5f);
                Set(swoosh, "_paths", new List<CollectBezierPath> { Path("DEFAULT"), Path("DEFAULT_LS") });
                return effect;
            }
            ParticleSystem particles = effect.AddComponent<ParticleSystem>();
            var main = particles.main;
            main.loop = false;
            main.duration = 0.5f;
            main.startLifetime = 0.5f;
            Type script = name == GameConstants.GingerbreadCollectEffectName ? typeof(CollectibleEffect)
                : name == GameConstants.Match5x2Intro ? typeof(DoubleSprinkle)
                : name == GameConstants.Match5x6Intro ? typeof(SprinkleAndGumball)
                : name == GameConstants.Match6x2Intro ? typeof(GumballAndGumball)
                : name.Contains("_Idol_Trail_") || name.Contains("_Gumball_Trail_") || name == GameConstants.PostLevelWinCountdownTrailName ? typeof(ArcTrail)
                : null;
            if (script != null)
            {
                Component c = effect.AddComponent(script);
                PrefabBuilder.Fill(c, 0);
                if (c is CollectibleEffect collectible) Set(Get(collectible, "_tweenTrail"), "_targetUpScales", new List<float> { 1f, 1f, 1f, 1f });
            }
            else
            {
                main.stopAction = ParticleSystemStopAction.Callback;
                effect.AddComponent<ReturnToPoolWhenStopped>();
            }
            return effect;
        });
    }

    /// <summary>A particle effect goes back to the pool once its particles are gone.</summary>
    private class ReturnToPoolWhenStopped : MonoBehaviour
    {
        private void OnParticleSystemStopped()
        {
            SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
        }
    }

    private static CollectBezierPath Path(string name)
    {
        var path = new CollectBezierPath { Name = name, EaseType = LeanTweenType.easeOutSine };
        Set(path, "_controlPoints", new List<Vector3> { Vector3.zero, Vector3.zero });
        return path;
    }

    private static AnimationClip Clip(string name, float length)
    {
        return new AnimationClip { name = name, length = length };
    }
}
