/*
 * Shows the prize of a daily spin from a map of item id to quantity. A null or empty map logs an
 * error and leaves the display unchanged. A single reward shows that item's sprite; its amount
 * goes on the coin counter for the hard currency token and for the unlimited lives item, which is
 * shown as a duration, and on the prize counter for anything else. Two or more rewards show a
 * chest sprite with no count.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;
using EvtaTix.UI;
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrizeComponent : ComponentController
{
    [SerializeField]
    private Image _prizeImage;

    [SerializeField]
    private GameObject _prizeCounterRoot;

    [SerializeField]
    private TextMeshProUGUI _prizeCounterText;

    [SerializeField]
    private TextMeshProUGUI _coinCounterText;

    public void Init( Dictionary<string, int> rewards ) {
        if(rewards == null || rewards.Count == 0) {
            DebugLog.LogError( "No rewards defined for daily spin" );
            return;
        }

        if ( rewards.Count == 1 ) {
            var rewardEntry = rewards.First();
            var itemId = rewardEntry.Key;
            var quantity = rewardEntry.Value;

            _prizeImage.sprite = ContentManager.Instance.GetSprite(itemId);

            //Can't be certain for other items, so only showing quantities for the below edge cases
            if(itemId == Constants.HardCurrencyRewardTokenId ) {
                _coinCounterText.gameObject.SetActive( true );
                _coinCounterText.text = quantity.ToString();
            } else if (itemId == Constants.UnlimitedLivesItemId ) {
                _coinCounterText.gameObject.SetActive( true );
                _coinCounterText.text = PlayerClockManager.GetUnlimitedLivesRewardTime( quantity );
            } else {
                _prizeCounterRoot.SetActive( true );
                _prizeCounterText.text = quantity.ToString();
            }
        } else {
            // This branch turns on neither counter, so a multi-reward prize shows only the chest
            // image.
            _prizeImage.sprite = ContentManager.Instance.GetSprite( Constants.ChestRewardToken );
        }
    }
}
