/*
 * Fills one bundle entry with an item sprite and quantity text. The hard currency item keeps the
 * sprite already on the image. The unlimited lives item shows a duration from PlayerClockManager
 * instead of a count, and every other item shows x and the number, such as x5.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BundleItemComponent : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _quantityText;

    [SerializeField]
    private Image _itemImage;

    public void Init( string itemId, int itemQuantity ) {
        if ( itemId != EvtaTix.Constants.Constants.HardCurrencyId ) {
            _itemImage.sprite = ContentManager.Instance.GetSprite( itemId );
        }

        if( itemId != EvtaTix.Constants.Constants.UnlimitedLivesItemId ) {
            _quantityText.text = "x" + itemQuantity.ToString();
        } else {
            _quantityText.text = PlayerClockManager.GetUnlimitedLivesRewardTime( itemQuantity );
        }
    }
}
