// The board's effects as the board scene and its prefabs hold them, beside those BoardSceneContent gives: the
// lightning bolt (a quad whose material it wipes in and out), the shadow of a piece flying onto the board,
// the feedback text over the board (a GameBoardAnimator whose trigger plays a state that reports its start and
// end through SlideInTextAnimBehaviour; its idle state puts the parameters back with ResetAnimationParameters),
// the particles of the collectibles' dance, the sprite-mask switcher and the camera shake's tuning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvtaTix.Match.Core;
using Spine.Unity;
using UnityEngine;
using GameConstants = EvtaTix.Constants.Constants;
using static ContentParts;

public static class BoardEffectsContent
{
    /// <summary>The feedback texts the board shows.</summary>
    private static readonly GameFeedbackTextOptions[] Texts = { GameFeedbackTextOptions.LevelComplete };

    /// <summary>Puts the mask switcher under the board, tunes the shake and adds the effects to the pool's prefabs
    /// (after the plain ones, so that an effect of the same name replaces the plain one).</summary>
    public static void Build(Transform board, VFXManager vfx, List<GameObject> poolPrefabs)
    {
        new GameObject("SpriteMaskUpdate").AddComponent<SpriteMaskUpdate>().transform.SetParent(board, false);
        Set(vfx, "_cameraShakeParams", new CameraShakeParams { magnitude = 0.5f, roughness = 8f, fadeIn = 0.05f, fadeOut = 0.3f, duration = 0.2f });

        poolPrefabs.Add(Engine.BuildAsset(() =>
        {
            var bolt = new GameObject(GameConstants.LightningBolt);
            bolt.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Lightning")) { name = "Lightning" };
            var script = bolt.AddComponent<Bolt>();
            script.Textures = new Texture[] { new Texture2D(256, 64) { name = "Beam" }, new Texture2D(256, 64) { name = "BeamExtra" } };
            script.BlueColor = Color.blue;
            script.GreenColor = Color.green;
            script.OrangeColor = new Color(1f, 0.5f, 0f);
            script.PurpleColor = new Color(0.5f, 0f, 1f);
            script.RedColor = Color.red;
            script.YellowColor = Color.yellow;
            script.WhiteColor = Color.white;
            return bolt;
        }));
        poolPrefabs.Add(Engine.BuildAsset(() =>
        {
            var shadow = new GameObject(GameConstants.PieceShadowPrefabName);
            shadow.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.5f);
            return shadow;
        }));

        foreach (GameFeedbackTextOptions text in Texts)
        {
            poolPrefabs.Add(Engine.BuildAsset(() =>
            {
                var letters = new GameObject("FeedbackText_" + text);
                letters.AddComponent<SpriteRenderer>().sprite = Art(text.ToString(), 4, 1);
                return letters;
            }));
        }
        poolPrefabs.Add(Engine.BuildAsset(FeedbackText));

        // The collectibles fly to the middle of the board, dance there (each dance a skeleton animation of 1.5 s) and
        // fly on to their goal; the particles of the group size, one to four dancers, light up.
        GameObject dance = poolPrefabs.First(p => p.name == GameConstants.GingerbreadCollectEffectName);
        var collectible = dance.GetComponent<CollectibleEffect>();
        Engine.BuildAsset(() =>
        {
            var skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            foreach (string anim in Enum.GetNames(typeof(CollectibleEffect.CollectibleEffectAnimationType)).Skip(1))
                skeleton.animations.Add(new SkeletonDataAsset.AnimationInfo { name = anim, duration = 1.5f });
            ((SkeletonAnimation)Get(collectible, "_spineAnim")).skeletonDataAsset = skeleton;
            var trail = (CollectibleTrail)Get(collectible, "_tweenTrail");
            Set(trail, "_scaleUpDuration", 0.5f);
            Set(trail, "_scaleDownDuration", 0.5f);
            Set(trail, "_targetDownScale", 0.5f);
            Set(collectible, "_particleEffects", Enumerable.Range(1, 4).Select(dancers =>
            {
                var particles = new GameObject("Particles" + dancers);
                particles.AddComponent<ParticleSystem>();
                particles.transform.SetParent(dance.transform, false);
                particles.SetActive(false);
                return particles;
            }).ToList());
            return dance;
        });
    }

    /// <summary>The feedback text: each text is a state of its animator that its trigger plays for 1.5 s.</summary>
    private static GameObject FeedbackText()
    {
        var go = new GameObject(nameof(GameBoardAnimator));
        var states = new RuntimeAnimatorController(nameof(GameBoardAnimator));
        states.AddState("Idle", 1f, null, true).behaviours.Add(ScriptableObject.CreateInstance<ResetAnimationParameters>());
        Type textInfo = typeof(GameBoardAnimator).GetNestedType("TextInfo", BindingFlags.NonPublic);
        Type rendererInfo = typeof(GameBoardAnimator).GetNestedType("RendererInfo", BindingFlags.NonPublic);
        Type audioInfo = typeof(GameBoardAnimator).GetNestedType("AudioInfo", BindingFlags.NonPublic);
        var infos = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(textInfo));
        foreach (GameFeedbackTextOptions text in Texts)
        {
            states.AddState(text.ToString(), 1.5f, "Idle").behaviours.Add(ScriptableObject.CreateInstance<SlideInTextAnimBehaviour>());
            object renderer = Activator.CreateInstance(rendererInfo);
            Set(renderer, "RendererName", "FeedbackText_" + text);
            var renderers = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rendererInfo));
            renderers.Add(renderer);
            object info = Activator.CreateInstance(textInfo);
            Set(info, "name", text.ToString());
            Set(info, "feedbackID", text);
            Set(info, "triggerName", text.ToString());
            Set(info, "rendererInfo", renderers);
            Set(info, "audioList", Activator.CreateInstance(typeof(List<>).MakeGenericType(audioInfo)));
            infos.Add(info);
        }
        go.AddComponent<Animator>().runtimeAnimatorController = states;
        Set(go.AddComponent<GameBoardAnimator>(), "_textInfo", infos);
        return go;
    }
}
