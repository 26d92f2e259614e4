/*
 * Shows up to three end-of-day rewards, plays their reveal on the first confirm press, then closes
 * on the second. Init fills the reward image and count slots in dictionary order. OnConfirm uses
 * _numRewards both to pick the animator parameter and as a flag that the reveal has not played
 * yet.
 */
using System.Collections.Generic;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndOfDayPopupController : PopupController
{
    [Header("End of Day:")]
    [SerializeField] private Animator _rewardAnimator;
    [SerializeField] private List<Image> _rewardImages;
    [SerializeField] private List<TextMeshProUGUI> _rewardTexts;
    [SerializeField] private TextMeshProUGUI _btnText;
    [SerializeField] private ParticleSystem[] _rewardPfx;
    /// <summary>
    /// Number of reward slots in use, capped at 3. It is reset to 0 once the reveal has played, so
    /// the next confirm closes the popup; with no rewards the first confirm closes at once.
    /// </summary>
    private int _numRewards;

    public void Init(Dictionary<string, int> rewards)
    {
        _numRewards = rewards.Count;
        if (_numRewards > 3)
        {
            DebugLog.LogError("Only support 3 rewards right now, given rewards are " + _numRewards);
            _numRewards = 3;
        }

        int i = 0;
        // Slots are filled in the dictionary's enumeration order, and entries past the cap are
        // dropped.
        foreach (var reward in rewards)
        {
            if (i >= _numRewards)
            {
                break;
            }
            _rewardImages[i].sprite = ContentManager.Instance.GetSprite(reward.Key);
            _rewardTexts[i].text = "x" + reward.Value.ToString();
            i++;
        }
        
        base.Init();
    }

    public void OnConfirm()
    {
        if (_numRewards > 0)
        {
            // Selects the animation by count; for example, two rewards set the bool Reward_2.
            _rewardAnimator.SetBool("Reward_" + _numRewards.ToString(), true);
            _btnText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Continue");
            _numRewards = 0;

            SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(AudioIdentifier.END_OF_DAY_JINGLE, false);
            // Map music is queued with a delay equal to the jingle's length, so the jingle plays
            // out before the looping map track starts.
            SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(AudioIdentifier.MAP_MUSIC, true,
                onSongComplete: null,
                delay: SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.GetMusicLength(AudioIdentifier.END_OF_DAY_JINGLE));
        }
        else
        {
            OnCancel();
            // Particle systems are cleared after closing so no reward effects linger.
            foreach (var par in _rewardPfx)
            {
                par.Clear();
            }
        }
    }
}
