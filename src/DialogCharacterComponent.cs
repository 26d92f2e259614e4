/*
 * Displays the speaking character in a dialog: its localised name, an emote sprite at native size
 * and an animator focus flag. SetCharacter must come before SetCharacterEmote, which does nothing
 * while no character is set. Reset clears the character and name, hides the image and returns its
 * scale to one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogCharacterComponent : MonoBehaviour {
    [SerializeField]
    private Image _image;

    [SerializeField]
    private TextMeshProUGUI _textMesh;

    [SerializeField]
    private Animator _animator;

    private Character2D _character;

    public void SetCharacter( Character2D character ) {
        _character = character;
        _textMesh.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText( character.nameKey );
        // Setting the neutral emote loads its sprite and activates the image, which the next line
        // hides again, so the portrait stays hidden until a later SetCharacterEmote.
        SetCharacterEmote( CharacterEmote.Neutral );
        _image.gameObject.SetActive( false );
    }

    public void SetCharacterEmote( CharacterEmote emote ) {
        if ( _character == null ) { return; }

        _image.sprite = _character.GetSprite( emote );
        _image.SetNativeSize();
        if( !_image.IsActive() ) {
            _image.gameObject.SetActive( true );
        }
    }

    public void SetFocus( bool focus ) {
        _animator.SetBool( "focus", focus );
    }

    public void Reset() {
        _image.gameObject.SetActive( false );
        _image.rectTransform.localScale = Vector3.one;
        _character = null;
        _textMesh.text = string.Empty;
    }
}
