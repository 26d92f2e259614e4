/*
 * Holds a character's localisation key and its emote-to-sprite table. GetSprite searches the table
 * in order and returns the sprite of the first matching emote, so a duplicate emote entry is never
 * reached. When nothing matches, it logs a warning and returns defaultSprite.
 */
using UnityEngine;

public class Character2D : MonoBehaviour
{
    public string nameKey;

    [System.Serializable]
    public struct Emote
    {
        public CharacterEmote emote;
        public Sprite sprite;
    }

    public Emote[] emotes;

    public Sprite defaultSprite;

    public Sprite GetSprite( CharacterEmote emote ) {
        Sprite sprite = null;

        for( int i = 0; i < emotes.Length; i++ ) {
            if ( emotes[i].emote == emote ) {
                sprite = emotes[i].sprite;
                return sprite;
            }
        }

        Debug.LogWarning( "Character does not have a sprite defined for " + emote );
        return defaultSprite;
    }
}
