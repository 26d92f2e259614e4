/*
 * Runs the level-win popup: works out a currency reward from a store bundle plus a bonus for moves
 * left, then lets animator states fly coins into a jar held by a Spine character, then out to the
 * map HUD, animate a star or league trophy and close. Init must run first so the amounts are set;
 * after that each animator state name reaching StateBehaviorOnEnter records _winState and starts
 * its phase. OnSkip reads _winState to pick the next animator trigger, then stops coroutines, coin
 * sounds and tweens. _currencyWithJoyAmount is shared by the jar coin callbacks and the bonus coin
 * path to pick the jar animation.
 */
using System;
using System.Collections;
using Spine.Unity;
using Tween;
using TMPro;
using EvtaTix;
using EvtaTix.Popup;
using strange.extensions.signal.impl;
using UnityEngine;
using EvtaTix.Enumerations;
using Random=System.Random;
using EvtaTix.Constants;
using EvtaTix.Match.Managers;
using EvtaTix.Match.Core;

public class PostLevelWinPopupController : PopupController {        
    [Header("Level Win:")] 
    [SerializeField] private TextMeshProUGUI _currencyAmountText;
    [SerializeField] private GameObject _currencyObj;

    [Header("Star:")] 
    [SerializeField] private TweenController _starTweenController;

    [Header("Coins To HUD:")] 
    [SerializeField] private GameObject _coinPrefab;
    [SerializeField] private LeanTweenPath _coinToHUDPath;
    [SerializeField] private Transform _coinToHUDStart;
    /// <summary>
    /// Cap on coins flown to the HUD; a larger total is split over this many coins. It also divides
    /// _coinsToHUDSpawnDuration to give the wait between spawns.
    /// </summary>
    [SerializeField] private int _maxCoinsToHUD;
    /// <summary>
    /// Spread over _maxCoinsToHUD, not over the coins actually spawned, so a smaller total finishes
    /// sooner than this duration.
    /// </summary>
    [SerializeField] private float _coinsToHUDSpawnDuration;    
    
    [Header("Coins To Joy:")] 
    [SerializeField] private LeanTweenPath _coinToJoyPath;
    [SerializeField] private Transform _coinToJoyStart;
    [SerializeField] private Transform _coinToJoyTarget;
    [SerializeField] private Transform _coinToJoyTarget2;       
    [SerializeField] private TextMeshProUGUI _coinToJoyAmountText;
    /// <summary>
    /// Cap on coins flown into the jar in the Banner phase, and the divisor for
    /// _coinsToJoySpawnDuration, as with the HUD cap.
    /// </summary>
    [SerializeField] private int _maxCoinsToJoy;
    [SerializeField] private float _coinsToJoySpawnDuration;

    [SerializeField] private BoneFollowerGraphic _boneFollower;
    [SerializeField] private Animator _coinStackAnimator;
    
    [Header("Spine:")]
    [SerializeField] private SkeletonGraphic _skeletonJoy;    
    [SerializeField] private float _joyCelebrationDelay;    
    
    [Header("Cupcake Run:")]
    [SerializeField] private TweenController _trophyTweener;
        
    /// <summary>
    /// Bonus from the moves left at the end of the level, added on top of the bundle reward.
    /// </summary>
    private int _currenctBonusAmount;
    private int _currencyRewardAmount;
    /// <summary>
    /// Reward plus bonus; drives the amount labels, the HUD coin split and the point at which the
    /// jar stops its collect loop.
    /// </summary>
    private int _currencyTotalAmount;
    /// <summary>
    /// Running count of currency that has landed in the jar, raised only by AddCurrencyToJoy.
    /// </summary>
    private int _currencyWithJoyAmount;
    private Action _onExitBannerEnd;
    private Action _onSkip;
    /// <summary>
    /// Set true as the Banner, StarEnter and StarTween phases begin and cleared by OnSkip, so each
    /// phase takes at most one skip.
    /// </summary>
    private bool _isSkippable;
    /// <summary>
    /// Set once the Reward phase is skipped; from then on CreateBonusTweenToJoyCoin spawns nothing.
    /// </summary>
    private bool _isSkipping;
    protected bool _isLeagueLevel;
    
    /// <summary>
    /// Members mirror the animator state names matched as strings in StateBehaviorOnEnter; OnSkip
    /// branches on the current one.
    /// </summary>
    private enum WinState {
        Enter,
        Banner,   
        Reward,    
        StarEnter,
        StarTween,
        Exit
    };
    
    private WinState _winState;    
    private int _levelId;   

    /// <summary>
    /// Member names are passed through ToString as Spine animation names, so each must match an
    /// animation on the skeleton exactly.
    /// </summary>
    private enum JoyAnim {
        Idle,
        Jar_Idle,
        Jar_Get,
        Jar_Get_Still,
        Jar_Hide,
        Idle_Get_jar,
    }
    
    /// <summary>
    /// One member is picked at random by StartJoyCelebration and played by name, so these too must
    /// match skeleton animations.
    /// </summary>
    private enum VictoryAnim {
        Victory4,
        Cheering,
    }
       
    public Transform CoinToJoyTarget => _coinToJoyTarget;
    public Transform CoinToJoyTarget2 => _coinToJoyTarget2;

    /// <summary>
    /// Picks the league bundle for league levels and the regular one otherwise. If the bundle is
    /// not found it returns before the music, base.Init and enabling interaction, so the amounts
    /// stay at their default of zero.
    /// </summary>
    public void Init(int levelId, int movesRemaining, Action OnExitBannerEnd, Action OnSkip, bool isLeagueLevel) {
        _levelId = levelId;
        _onExitBannerEnd = OnExitBannerEnd;
        _onSkip = OnSkip;
        _isLeagueLevel = isLeagueLevel;

        string bundleId = GameStoreUtils.GetBundleIdForLevelReward(levelId);
        
        if (_isLeagueLevel) {
            bundleId = GameStoreUtils.GetBundleIdForLeagueLevelReward(levelId);
        }
        
        var currencyBundle = SingletonObject<EconomyManager>.Instance.GetBundleInfo(bundleId);
        
        if (currencyBundle == null) {
            return;
        }

        _currencyRewardAmount = currencyBundle.GetBundleHardCurrencyReward(true);
        _currenctBonusAmount = GameStoreUtils.GetLevelSuccessCurrencyBonus(movesRemaining);                                               
        // Example: a bundle reward of 30 with a bonus of 5 shows 35 on the label.
        _currencyTotalAmount = _currencyRewardAmount + _currenctBonusAmount;   
        _currencyAmountText.text = _currencyTotalAmount.ToString();         
              
        SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(AudioIdentifier.WIN_MUSIC, false);
                
        base.Init();                
        SetInteractablesEnabled(true);            
    }

    /// <summary>
    /// Hides the currency display when nothing was earned, then jumps the animator straight to the
    /// StarEnter phase.
    /// </summary>
    public void InitWinEnd() {
		if (_currencyTotalAmount == 0) {
            _currencyObj.SetActive(false);
        }else{
            _currencyObj.SetActive(true);
        }	
        
        _animator.SetTrigger("StarEnter");
    }
    
    /// <summary>
    /// StopAllCoroutines halts further coin spawns and a pending celebration on this popup; coins
    /// already in flight are left to the handlers of KillTweensEvent.
    /// </summary>
    private void SkipTweens() {
        StopAllCoroutines();                 
        SingletonGameObject<AudioManager>.Instance.StopSound(AudioIdentifier.COIN_COLLECTION_1);
        SingletonGameObject<AudioManager>.Instance.StopSound(AudioIdentifier.COIN_COLLECTION_2);        
        Events.Instance.Raise(new KillTweensEvent());        
    }
    
    /// <summary>
    /// Spawns numTweenCoins coins; each adds quantityPerCoin to the HUD on arrival and the last
    /// also adds the remainder mod. Example: total 35 with a cap of 10 gives 10 coins of 3, the
    /// last worth 8, so 9×3+8 = 35.
    /// </summary>
    private IEnumerator TweenCoinsToHUD(int numTweenCoins, int quantityPerCoin, int mod) {
        var wait = new WaitForSeconds(_coinsToHUDSpawnDuration / _maxCoinsToHUD);
        var currentCoinCount = 0;
                
        for (var n = 0; n < numTweenCoins; ++n) {            
            var coin = Instantiate(_coinPrefab, _coinToHUDStart.position, Quaternion.identity, transform.parent);
            SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(coin);
            var tweenController = coin.GetComponent<TweenController>();
            
            tweenController.OverrideMoveTarget(_coinToHUDPath, null, new Vector3(), "EnterHUD");
            
            var directionMod = 1f;
            
            // Roughly even odds of the coin spinning clockwise or counter-clockwise.
            if (SingletonObject<RandomNumberManager>.Instance.GenerateFloat() <= 0.5f) {
                directionMod = -1f;
            }
            
            tweenController.OverrideRotateTarget(null,
                    new Vector3(0f, 0f, directionMod * Constants.CoinRotationTargetAngle), "Enter");                                                
            
            if (n == numTweenCoins - 1) {
                tweenController.Play(callback:() => {
                    SingletonGameObject<UIManager>.Instance.MapHUD.AddCurrencyToHUD(quantityPerCoin + mod);
                });
                
                currentCoinCount += quantityPerCoin + mod;
            } else {
                tweenController.Play(callback:() => {
                    SingletonGameObject<UIManager>.Instance.MapHUD.AddCurrencyToHUD(quantityPerCoin);
                });
                
                currentCoinCount += quantityPerCoin;
            }
            
            // The label counts down as each coin spawns, not when it lands; after the last spawn
            // it reads zero.
            _currencyAmountText.text = (_currencyTotalAmount - currentCoinCount).ToString();
            
            yield return wait;
        }
    }
        
    /// <summary>
    /// Same split as the HUD flight, but each landing goes through AddCurrencyToJoy, so the jar
    /// count and its animation follow arrivals rather than spawns.
    /// </summary>
    private IEnumerator TweenCoinsToJoy(int numTweenCoins, int quantityPerCoin, int mod) {        
        var wait = new WaitForSeconds(_coinsToJoySpawnDuration / _maxCoinsToJoy);
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.COIN_COLLECTION_1);
        // The coin stack animation starts once, before the first spawn.
        _coinStackAnimator.SetTrigger("Start");
        
        for (var n = 0; n < numTweenCoins; ++n) {                 
            var coin = Instantiate(_coinPrefab, _coinToJoyStart.position, Quaternion.identity, transform.parent);
            // Coins are created under the popup's parent, and this scale is set explicitly for the
            // jar flight.
            coin.transform.localScale = new Vector3(21f, 21f, 21f);
            SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(coin);
            var tweenController = coin.GetComponent<TweenController>();
            
            tweenController.OverrideMoveTarget(_coinToJoyPath, null, new Vector3(), string.Empty);
            
            var directionMod = 1f;
            
            if (SingletonObject<RandomNumberManager>.Instance.GenerateFloat() <= 0.5f) {
                directionMod = -1f;
            }
            
            tweenController.OverrideRotateTarget(null,
                    new Vector3(0f, 0f, directionMod * Constants.CoinRotationTargetAngle), "RewardEnter");
                                               
            if (n == numTweenCoins - 1) {
                tweenController.Play("RewardEnter", true, callback:() => {
                    AddCurrencyToJoy(quantityPerCoin + mod);
                });
            } else {
                tweenController.Play("RewardEnter", true, callback:() => {
                    AddCurrencyToJoy(quantityPerCoin);
                });
            }

            yield return wait;
        }
    }  
    
    /// <summary>
    /// Restarts the Jar_Get loop when the jar is empty or holds exactly the reward, and settles on
    /// Jar_Get_Still on reaching the reward or the total. Example: reward 30, total 35: the first
    /// coin starts the loop, reaching 30 stills it, the first bonus coin restarts it and reaching
    /// 35 stills it again.
    /// </summary>
    public void AddCurrencyToJoy(int amount) {
        if (_currencyWithJoyAmount == 0 || _currencyWithJoyAmount == _currencyRewardAmount) {
            _skeletonJoy.AnimationState.SetAnimation(0, JoyAnim.Jar_Get.ToString(), true);
        }
        _currencyWithJoyAmount += amount;
        _coinToJoyAmountText.text = _currencyWithJoyAmount.ToString();
        if (_currencyWithJoyAmount == _currencyRewardAmount || _currencyWithJoyAmount == _currencyTotalAmount) {
            _skeletonJoy.AnimationState.SetAnimation(0, JoyAnim.Jar_Get_Still.ToString(), true);
        }
    }
    
    /// <summary>
    /// Turns a world position into a canvas position, spawns a coin there under the popup transform
    /// and flies it to the second jar target; on landing it plays a coin sound and adds one unit to
    /// the jar.
    /// </summary>
    public void CreateBonusTweenToJoyCoin(Vector3 startPos) {
        if (_isSkipping) {
            return;
        }
        var uiPosition = SingletonGameObject<GameCanvas>.Instance.WorldToCanvasPosition(startPos);
        var coin = Instantiate(_coinPrefab, uiPosition, Quaternion.identity, 
            SingletonGameObject<GameCanvas>.Instance.GetPopupTransform(false));
        coin.transform.localScale = new Vector3(40f, 40f, 40f);
        SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(coin);
        var tweenController = coin.GetComponent<TweenController>();
        
        tweenController.OverrideMoveTarget(null, CoinToJoyTarget2, new Vector3(), "BonusMove");
        
        var directionMod = 1f;
            
        if (SingletonObject<RandomNumberManager>.Instance.GenerateFloat() <= 0.5f) {
            directionMod = -1f;
        }
            
        tweenController.OverrideRotateTarget(null,
                new Vector3(0f, 0f, directionMod * Constants.CoinRotationTargetAngle), "BonusMove");

        tweenController.Play("BonusEnter", true, callback:() => {
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.COIN_SOUND);
            AddCurrencyToJoy(1);
        });                         
    }
    
    /// <summary>
    /// After _joyCelebrationDelay, plays one victory animation picked at random, queues the idle
    /// loop behind it and hides the bone follower.
    /// </summary>
    private IEnumerator StartJoyCelebration() {
        yield return new WaitForSeconds(_joyCelebrationDelay);               
        var rnd = new Random();       
        var animNames = Enum.GetNames(typeof(VictoryAnim));
        var randonAnimName = animNames[rnd.Next(animNames.Length)];
        
        _skeletonJoy.AnimationState.SetAnimation(0, randonAnimName, false);
        _skeletonJoy.AnimationState.AddAnimation(0, JoyAnim.Idle.ToString(), true, 0);
        _boneFollower.gameObject.SetActive(false);
    }       
    
    /// <summary>
    /// Undoes the HUD changes made in StarEnter: shows the top UI, turns inventory updates back on
    /// and refreshes the HUD, then closes with QuitBoard as the close callback.
    /// </summary>
    public override void OnCancel() {
        SetInteractablesEnabled(false);

        SingletonGameObject<UIManager>.Instance.MapHUD.ShowTopUI(false, true);
        SingletonGameObject<UIManager>.Instance.MapHUD.EnableInventoryUpdates(true);
        SingletonGameObject<UIManager>.Instance.MapHUD.UpdateHUD();
        
        ClosePopup(SingletonGameObject<BoardManager>.Instance.QuitBoard);
    }

    public void OnSkip() {    
        if (!_isSkippable) {
            return;
        }
        
        _isSkippable = false;
        
        // Enter and Exit have no case, yet SkipTweens below still runs for them.
        switch (_winState) {
            case WinState.Banner:
                // Skipping the banner jumps the animator ahead and lets the owner finish its own
                // reward work through _onSkip.
                _animator.SetTrigger("Skip");
                _onSkip.SafeInvoke(); 
                break;
            case WinState.Reward:
                _animator.SetTrigger("StarEnter");
                // Marks the skip so later bonus coins are not spawned, and stops the board's
                // coroutines that would keep producing them.
                _isSkipping = true;       
                SingletonGameObject<BoardManager>.Instance.StopAllCoroutines();         
                _onSkip.SafeInvoke();
                break;
            case WinState.StarEnter:
                _animator.SetTrigger("Exit");
                break;
            case WinState.StarTween:
                _animator.SetTrigger("Exit");
                break;
        }           
        // Runs whatever state was skipped, after the animator trigger has been set.
        SkipTweens();                              
    }
    
    public override void StateBehaviorOnEnter(string stringValue, AnimatorStateInfo stateInfo) {              
        // These defaults mean one coin worth 1 per unit of currency. Banner always replaces the coin
        // count with the reward, and the worth of each coin only when the reward is above the coin cap.
        var coinTweenNumber = _currencyTotalAmount;
        var coinTweenQuantityPerCoin = 1;
        var coinTweenMod = 0;
        
        switch (stringValue) {
            case "Enter":            
                _winState = WinState.Enter;   
                _skeletonJoy.AnimationState.SetAnimation(0, JoyAnim.Idle_Get_jar.ToString(), false);
                _skeletonJoy.AnimationState.AddAnimation(0, JoyAnim.Jar_Get_Still.ToString(), false, 0);                    
                break;
            case "Banner":
            {
                _winState = WinState.Banner;
                // Banner flies only the bundle reward into the jar; the bonus arrives as separate
                // single coins. Example: reward 30 with a cap of 10 gives 10 coins of 3; a reward
                // of 7 gives 7 coins of 1.
                coinTweenNumber = _currencyRewardAmount;
                if (_currencyRewardAmount > _maxCoinsToJoy) {
                    coinTweenNumber = _maxCoinsToJoy;
                    coinTweenQuantityPerCoin = _currencyRewardAmount / _maxCoinsToJoy;
                    coinTweenMod = _currencyRewardAmount % _maxCoinsToJoy;
                }
                StartCoroutine(TweenCoinsToJoy(coinTweenNumber, coinTweenQuantityPerCoin, coinTweenMod));
                _isSkippable = true;
                break;
            }          
            case "Reward":
                _winState = WinState.Reward; 
                // In the Reward phase control passes to the owner's callback; the popup itself
                // starts nothing here.
                _onExitBannerEnd.SafeInvoke();                                  
                break;
            case "StarEnter":
            {
                _winState = WinState.StarEnter;            
                // The jar label jumps to the full total here, also when earlier coins were
                // skipped.
                _coinToJoyAmountText.text = _currencyTotalAmount.ToString();                
                SingletonGameObject<ScrimController>.Instance.SetScrimImageState(ScrimController.ScrimImageState.On, false);
                SingletonGameObject<UIManager>.Instance.OpenMapHUD(true, false, false, false, true);        
                SingletonGameObject<UIManager>.Instance.MapHUD.EnableInventoryUpdates(false);                                                  
                // The HUD drops by the total first; the HUD coin flights in StarTween add it back
                // as they land, with inventory updates held off meanwhile.
                SingletonGameObject<UIManager>.Instance.MapHUD.AddCurrencyToHUD(-_currencyTotalAmount);        
                
                if (!_isLeagueLevel) {
                    // Same pattern for the level star: one is removed now and the Move tween in
                    // StarTween adds it back.
                    SingletonGameObject<UIManager>.Instance.MapHUD.AddStarsToHUD(-1);
                    _starTweenController.Play(callback:null);
                } else {
                    
                    // League levels show trophy points instead of a star: the regular amount, or
                    // the extreme amount when the level is extreme.
                    var eventScore = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.RegularLevelPoint;
                    
                    if (SingletonObject<LevelManager>.Instance.IsExtremeLevel(_levelId)) {
                        eventScore = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.ExtremeLevelPoint;
                    }
                                                                            
                    _trophyTweener.SetTextComponent(eventScore.ToString());
                    _trophyTweener.Play(callback:null);
                }                     
                
                _skeletonJoy.AnimationState.SetAnimation(0, JoyAnim.Jar_Idle.ToString(), true);       
                _isSkippable = true;
                break;
            }       
            case "StarTween":
            {      
                _winState = WinState.StarTween;
                SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.COIN_COLLECTION_2);
                
                if (!_isLeagueLevel) {
                    _starTweenController.Play("Move", callback:() => {
                        SingletonGameObject<UIManager>.Instance.MapHUD.AddStarsToHUD(1);
                    });   
                }
                                                                   
                // With a zero total no HUD coins are spawned; a total within the cap keeps the
                // defaults of one coin per unit.
                if (_currencyTotalAmount > 0) {
                    if (_currencyTotalAmount > _maxCoinsToHUD) {
                        coinTweenNumber = _maxCoinsToHUD;
                        coinTweenQuantityPerCoin = _currencyTotalAmount / _maxCoinsToHUD;
                        coinTweenMod = _currencyTotalAmount % _maxCoinsToHUD;
                    }                    
                    
                    StartCoroutine(TweenCoinsToHUD(coinTweenNumber, coinTweenQuantityPerCoin, coinTweenMod));                    
                }   
                
                StartCoroutine(StartJoyCelebration());
                _isSkippable = true;
                break;
            }         
            case "Exit":
                _winState = WinState.Exit;
                // Entering Exit closes the popup through OnCancel.
                OnCancel();
                break;
        }
    }

    public override void StateBehaviorOnExit(string stringValue, AnimatorStateInfo stateInfo) {
        switch (stringValue) {
            case "StarEnter":
                // On leaving StarEnter the jar is hidden once and the character falls back to its
                // idle loop.
                _skeletonJoy.AnimationState.SetAnimation(0, JoyAnim.Jar_Hide.ToString(), false);
                _skeletonJoy.AnimationState.AddAnimation(0, JoyAnim.Idle.ToString(), true, 0);
                break;
            case "Exit":
                // Leaving Exit hides the bone follower, also in the case where StartJoyCelebration
                // was stopped before it ran.
                _boneFollower.gameObject.SetActive(false);
                break;
        }
    }
}
