/*
 * Greys out a button while this component is enabled and restores it when disabled. OnEnable sets
 * the image material's _EffectAmount to _grayscaleAmount and swaps every text to the grayscale
 * material. OnDisable sets the amount back to 0 and gives each text its cached material by
 * position.
 */
using System.Collections.Generic;
using EvtaTix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GrayscaleButtonAddon : MonoBehaviour
{
    [SerializeField]
    [Range( 0f, 1f )]
    private float _grayscaleAmount;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private Material _grayscaleTextMaterial;

    [SerializeField]
    private TextMeshProUGUI[] _textComponents;

    private List<Material> _cachedTextMaterials = new List<Material>();

    private void OnEnable() {
        // Original materials are cached only while the cache is shorter than the text list, so
        // later enables add no entries and never store the grayscale material as an original.
        if(_cachedTextMaterials.Count < _textComponents.Length) {
            foreach( TextMeshProUGUI component in _textComponents ) {
                _cachedTextMaterials.Add( component.fontSharedMaterial );
            }
        }

        _image.material.SetFloat( "_EffectAmount", _grayscaleAmount );
        foreach( TextMeshProUGUI textMesh in _textComponents ) {
            textMesh.fontSharedMaterial = _grayscaleTextMaterial;
        }
    }
    
    private void OnDisable() {
        //To turn grayscale off, we need to set amount to 0
        _image.material.SetFloat( "_EffectAmount", 0f );

        int index = 0;
        foreach ( TextMeshProUGUI textMesh in _textComponents ) {
            textMesh.fontSharedMaterial = _cachedTextMaterials[index];
            index++;
        }
    }
}
