using UnityEngine;

/// <summary>
/// The intro effect of a five-and-six combo: a sprinkle and a gumball piece in their colours
/// meeting at the board centre.
/// </summary>
public class SprinkleAndGumball : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _sprinkleRenderer;

    [SerializeField]
    private SpriteRenderer _gumballRenderer;

    /// <summary>
    /// The pair shows in the pieces' colours at the origin, faces the combo's direction, and after
    /// the delay moves to the destination, where it holds until the caller takes it back.
    /// </summary>
    public void Init(Vector3 destination, float delay, Vector3 origin, float moveDuration, float holdDuration, bool isHorizontal, string sprinkleColor, string gumballColor)
    {
        _sprinkleRenderer.sprite = ContentManager.Instance.GetSprite(sprinkleColor.ToUpper() + "_MATCH_FIVE_PIECE");
        _gumballRenderer.sprite = ContentManager.Instance.GetSprite(gumballColor.ToUpper() + "_MATCH_SIX_PIECE");
        transform.position = origin;
        transform.rotation = isHorizontal ? Quaternion.identity : Quaternion.Euler(0f, 0f, 90f);
        LeanTween.move(gameObject, destination, moveDuration).setEaseInOutCubic().setDelay(delay);
    }
}
