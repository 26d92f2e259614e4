/*
 * Fills one leaderboard row from a LeaderboardEntry: name, score, level and rank text, a medal
 * sprite for ranks 1 to 3, and a highlighted backing when the entry is the signed-in user. If the
 * rank falls within the current league's reward list, it looks up that reward's bundle. It then
 * shows either a cash prize or an item prize.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerRankComponentController : ComponentController
{
    [Header("Rank:")]
    [SerializeField]
    private Image _rankImage;
    [SerializeField]
    private TextMeshProUGUI _playerRank;
    [SerializeField]
    private Sprite[] _rankSprites;

    [Header("Player:")]
    [SerializeField]
    private TextMeshProUGUI _playerName;
    [SerializeField]
    private Image _playerPicture;
    [SerializeField]
    private TextMeshProUGUI _teamName;
    [SerializeField]
    private Image _backingImage;
    [SerializeField]
    private Sprite[] _backingSprites;

    [Header("Trophies:")]
    [SerializeField]
    private TextMeshProUGUI _trophyCount;

    [Header("Levels:")]
    [SerializeField]
    private TextMeshProUGUI _levelCount;

    [Header("Prizes:")]
    [SerializeField]
    private Image _prizeImage;
    [SerializeField]
    private TextMeshProUGUI _prizeCount;

    [SerializeField]
    private Image _cashPrizeImage;
    [SerializeField]
    private TextMeshProUGUI _cashPrizeCount;

    [SerializeField]
    private Sprite[] _cashPrizeSprites;

    public void Init(LeaderboardEntry entry)
    {
        _playerName.text = entry.Name;
        _trophyCount.text = entry.Score.ToString();
        _levelCount.text = entry.Level.ToString();
        _playerRank.text = entry.Rank.ToString();
        // The medal and prize images all start hidden and are turned on only by the branches
        // below.
        _rankImage.gameObject.SetActive(false);
        _prizeImage.gameObject.SetActive(false);
        _cashPrizeImage.gameObject.SetActive(false);

        if (entry.Rank <= 3)
        {
            // Ranks are 1-based: rank 1 uses index 0, so three sprites cover ranks 1 to 3.
            _rankImage.sprite = _rankSprites[entry.Rank - 1];
            _rankImage.gameObject.SetActive(true);
        }

        if (entry.UserId == SingletonGameObject<GameManager>.Instance.AuthManager.UserId)
        {
            // Index 1 is the current user's backing, and index 0 is everyone else's.
            _backingImage.sprite = _backingSprites[1];
        }
        else
        {
            _backingImage.sprite = _backingSprites[0];
        }

        // With five rewards, ranks 1 to 5 continue, and rank 6 returns with no prize shown.
        if (entry.Rank > SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.Rewards.Count)
        {
            // nothing to worry about
            return;
        }

        LeagueRewards league = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.Rewards[entry.Rank - 1]; // -1 as rank index starts at 1
        StoreItem store = SingletonObject<EconomyManager>.Instance.GetBundleInfo(league.BundleId);

        if (store == null)
        {
            // Not a bundle
            return;
        }

        // A top-three rank whose bundle has hard currency shows the cash image, with its sprite
        // chosen by rank; the count shows the value of the last bundled item enumerated.
        if (store.GetBundleHardCurrencyReward() > 0 && entry.Rank <= 3)
        {
            foreach (var item in store.BundledItems)
            {
                _cashPrizeCount.text = item.Value.ToString();
            }
            _cashPrizeImage.sprite = _cashPrizeSprites[entry.Rank - 1];
            _cashPrizeImage.gameObject.SetActive(true);
        }
        else
        {
            foreach (var item in store.BundledItems)
            {
                _prizeImage.sprite = ContentManager.Instance.GetSprite(item.Key);
                _prizeCount.text = "x" + item.Value.ToString();
            }
            _prizeImage.gameObject.SetActive(true);
        }
    }
}
