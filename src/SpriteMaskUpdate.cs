/*
 * Switches sprite masking on and off for a transform's hierarchy in response to events. Unmask
 * gives each child sprite renderer a shared default-sprite material, saving its previous material
 * by transform, and sets particle renderers' stencil comparison to Always. Mask restores and
 * forgets the saved materials and sets the particles' stencil comparison to LessEqual. The
 * dictionary is the only state linking the two events.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteMaskUpdate : MonoBehaviour
{
    private Material _spriteDefaultMat;
    private Dictionary<Transform, Material> _savedMaterials;

    private void Awake()
    {
        // One material, created once, is shared by every unmasked sprite.
        _spriteDefaultMat = new Material(Shader.Find("Sprites/Default"));
        _savedMaterials = new Dictionary<Transform, Material>();
        Events.Instance.AddListener<SpriteMaskUpdateEvent>(OnNewSprite);
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<SpriteMaskUpdateEvent>(OnNewSprite);
    }

    private void OnNewSprite(SpriteMaskUpdateEvent msg)
    {
        // An event with no transform is ignored.
        if (msg.SpriteTransform == null)
            return;

        if (msg.EventType == SpriteMaskUpdateEvent.Type.Mask)
        {
            // Find sprite renderers
            var spriteRenderers = msg.SpriteTransform.GetComponentsInChildren<SpriteRenderer>();
            var particleSystemRenderers = msg.SpriteTransform.GetComponentsInChildren<ParticleSystemRenderer>();

            // Set back to sprite's original material so masking applies again
            foreach(var sr in spriteRenderers)
            {
                // Only renderers that were unmasked earlier are restored, and the others keep
                // their current material.
                if (sr != null && _savedMaterials.ContainsKey(sr.transform))
                {
                    sr.sharedMaterial = _savedMaterials[sr.transform];
                    // Removing the entry lets a later Unmask save the renderer's material afresh.
                    _savedMaterials.Remove(sr.transform);
                }
            }

            // If ParticleSystem prefab, force stencil comparison to LessEqual
            if (particleSystemRenderers != null && particleSystemRenderers.Length > 0)
            {
                foreach(var r in particleSystemRenderers)
                {
                    // Reading material instead of sharedMaterial gives each renderer its own
                    // instance in Unity, so the stencil change does not touch the shared asset.
                    r.material.SetFloat("_StencilComp", (float)UnityEngine.Rendering.CompareFunction.LessEqual);
                }
            }
        }
        else if (msg.EventType == SpriteMaskUpdateEvent.Type.Unmask)
        {
            // Find sprite renderers
            var spriteRenderers = msg.SpriteTransform.GetComponentsInChildren<SpriteRenderer>();
            var particleSystemRenderers = msg.SpriteTransform.GetComponentsInChildren<ParticleSystemRenderer>();

            // Assign a default material which is not affected by mask layer (masking turns off)
            foreach (var sr in spriteRenderers)
            {
                if (sr != null && _spriteDefaultMat != null)
                {
                    // The original is saved per transform so the matching Mask event can put it
                    // back.
                    _savedMaterials[sr.transform] = sr.sharedMaterial;
                    sr.sharedMaterial = _spriteDefaultMat;
                }
            }

            // If ParticleSystem prefab, force stencil comparison to Always
            if (particleSystemRenderers != null && particleSystemRenderers.Length > 0)
            {
                foreach (var r in particleSystemRenderers)
                {
                    r.material.SetFloat("_StencilComp", (float)UnityEngine.Rendering.CompareFunction.Always);
                }
            }
        }
    }
}
