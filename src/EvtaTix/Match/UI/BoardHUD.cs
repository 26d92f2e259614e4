/*
 * Runs the match HUD: the moves counter, the objective counters, the booster buttons, the pause
 * button and the animated Joy character. InitUI must run first. It copies the session's target
 * counts, builds up to four objective items keyed by target name, initialises the booster set and
 * subscribes to the Events bus; CleanUpUI, called from OnDestroy, undoes this. BoardHUDUpdateEvent
 * messages then change the moves, the target counts and whether the pause button works, and
 * IsHUDSynced checks the local copy of the targets against the session. Public methods also expose
 * positions, the win-trail particles and an end-of-level move countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.Match.UI {
    public class BoardHUD : MonoBehaviour {
        [SerializeField]
        [Header("Gui:")]
        private Button _pauseBtn;

        [SerializeField]
        private TextMeshProUGUI _movesLabel;

        [SerializeField]
        private GameBoardDoor _gameModeBanner;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Taken from the moves label in Awake; it may be null, so each Play call is guarded.
        /// </summary>
        private Animation _moveLabelAnimation;
        /// <summary>
        /// Non-null while the pause popup opened here is showing; OnPauseBtnClicked and
        /// ClosePauseMenu keep it in step.
        /// </summary>
        private PausePopupController _pausePopup;

        [SerializeField]
        private GameObject _debugHUD;

        [SerializeField]
        [Header("Win Trails:")]
        private RectTransform _winTrails1Pos;

        [SerializeField]
        private ParticleSystem[] _winTrailsGlows;

        [SerializeField]
        [Header("Gameplay:")]
        private BoosterSetWidget _boosterSet;

        [SerializeField]
        private float _goalInitDelay;

        [SerializeField]
        private GridLayoutGroup _objectives;

        [SerializeField]
        private GameObject _objectivePanel;

        [SerializeField]
        [Header("Hard Mode:")]
        private Image _sliderBacking;

        [SerializeField]
        private Sprite _sliderBackingNormal;

        [SerializeField]
        private Sprite _sliderBackingHard;

        /// <summary>
        /// One item per target name; null until InitObjectives runs and again after
        /// DestroyObjectives.
        /// </summary>
        private Dictionary<string, ObjectiveItemComponent> _objectiveItems;
        private BoardSessionManager _session;
        /// <summary>
        /// The HUD's own copy of the target counts, changed by UpdateHUD and compared back against
        /// the session in IsHUDSynced.
        /// </summary>
        private Dictionary<string, int> _totalTargets;

        [SerializeField]
        [Header("Spine:")]
        private SkeletonGraphic _skeletonJoy;

        /// <summary>
        /// Gate for AnimateJoy and the random animation loop; set in InitUI and cleared by
        /// OutroJoyHUD.
        /// </summary>
        private bool _joyActive;

        public GameBoardDoor GameModeBanner {
            get {
                return _gameModeBanner;
            }
        }

        public CanvasGroup BoardCanvasGroup {
            get {
                return _canvasGroup;
            }
        }

        public GameObject ObjectivePanel {
            get {
                return _objectivePanel;
            }
        }

        private void Awake() {
            _moveLabelAnimation = _movesLabel.GetComponent<Animation>();
        }

        void OnDestroy() {
            CleanUpUI();
        }

        public void InitUI() {

            if ( _debugHUD != null ) {
                _debugHUD.SetActive(false);
            }

            _session = BoardManager.Instance.CurrentSession;
            // Copying into a new dictionary means HUD decrements never change the session's own
            // counts.
            _totalTargets = new Dictionary<string, int>( _session.TotalTargets );

            // The hard-level backing is chosen only outside level editing; in editing the slider
            // keeps its current sprite.
            if( !_session.LevelEditingEnabled ) { 
                if ( SingletonObject<LevelManager>.Instance.IsHardLevel( _session.LevelId ) ){
                    _sliderBacking.sprite = _sliderBackingHard;
                } else {
                    _sliderBacking.sprite = _sliderBackingNormal;
                }
            }

            _movesLabel.text = _session.Moves.ToString();
            // The pause button stays disabled until an ENABLE_PAUSE_BUTTON event.
            _pauseBtn.interactable = false;

            _boosterSet.Init( BoardManager.Instance.GetAllowedBoosters() );

            // Objective items are built only when the session has a game mode.
            if ( _session.Mode != GameMode.None ) {
                InitObjectives();
            }

            if ( _session.LevelEditingEnabled ) {
                InitLevelEdittingMode();
            }

            Events.Instance.AddListener<BoardHUDUpdateEvent>( UpdateHUD );
            Events.Instance.AddListener<AndroidBackButtonEvent>( HandleBackButton );

            _joyActive = true;
            // The intro plays at once, and the looping idle is queued behind it.
            AnimateJoy( JoyAnim.Joy_Intro, false, false, 0f );
            AnimateJoy( JoyAnim.Joy_Idle, true, true, 0f );
            StartCoroutine( JoyRandomAnim() );
        }

        public enum JoyAnim {
            None,
            Joy_Excited_01,
            Joy_Excited_02,
            Joy_Excited_03,
            Joy_Excited_04,
            Joy_Idle,
            Joy_Intro,
            Joy_Outro
        }

        /// <summary>
        /// All animation runs on Spine track 0. None clears the track, addToQueue appends after the
        /// current animation with the given delay, and otherwise the new animation replaces the
        /// current one at once. Nothing happens once _joyActive is false.
        /// </summary>
        public void AnimateJoy( JoyAnim anim, bool addToQueue = false, bool loop = false, float delay = 0f ) {
            if ( !_joyActive ) {
                return;
            }

            if ( anim == JoyAnim.None ) {
                _skeletonJoy.AnimationState.SetEmptyAnimation( 0, 0 );
                return;
            }

            if( addToQueue ) {
                _skeletonJoy.AnimationState.AddAnimation( 0, anim.ToString(), loop, delay );
            } else {
                _skeletonJoy.AnimationState.SetAnimation( 0, anim.ToString(), loop );
            }
        }

        public void OutroJoyHUD() {
            StopCoroutine( JoyRandomAnim() );
            // The outro is requested before _joyActive is cleared, because AnimateJoy ignores
            // every call made afterwards.
            BoardManager.Instance.BoardHUD.AnimateJoy( JoyAnim.Joy_Outro );
            _joyActive = false;
        }

        /// <summary>
        /// While Joy is active, this waits a random 10 to 30 seconds, queues one excited animation,
        /// then queues the looping idle so Joy goes back to rest. If the outro runs during the
        /// wait, the queued calls are ignored and the loop ends at its next check.
        /// </summary>
        IEnumerator JoyRandomAnim() {
            while ( _joyActive ) {
                float timeRest = UnityEngine.Random.Range( 10f, 30f );
                yield return new WaitForSeconds( timeRest );

                switch (UnityEngine.Random.Range( 0, 3 ) ) {
                    case 0:
                        AnimateJoy( JoyAnim.Joy_Excited_01, true );
                        break;
                    case 1:
                        AnimateJoy( JoyAnim.Joy_Excited_02, true );
                        break;
                    case 2:
                        AnimateJoy( JoyAnim.Joy_Excited_03, true );
                        break;
                    case 3:
                        AnimateJoy( JoyAnim.Joy_Excited_04, true );
                        break;
                }

                AnimateJoy( JoyAnim.Joy_Idle, true, true );
            }
        }

        /// <summary>
        /// Removes the objectives at once, cleans up the booster buttons and removes both listeners
        /// that InitUI added.
        /// </summary>
        public void CleanUpUI() {
            DestroyObjectives();
            _boosterSet.ButtonCleanup();

            Events.Instance.RemoveListener<BoardHUDUpdateEvent>( UpdateHUD );
            Events.Instance.RemoveListener<AndroidBackButtonEvent>( HandleBackButton );
        }

        private void HandleBackButton( AndroidBackButtonEvent ev ) {
            // While a scrim is up, the back button acts only if the pause button is in the active
            // scrim layer.
            if ( ScrimController.Instance.ScrimEnabled &&
                !ScrimController.Instance.IsGameObjectInActiveScrimLayer( _pauseBtn.gameObject ) ) {
                return;
            }
            
            // Pause opens only when the button is enabled, this HUD has no pause popup and no
            // popup of any kind is open.
            if( _pauseBtn.interactable && _pausePopup == null && UIManager.Instance.PopupCount == 0 ) {
                OnPauseBtnClicked();
            }
        }

        /// <summary>
        /// Creates one ObjectiveItemComponent per entry of _totalTargets and passes it its index, 0
        /// to 3. A fifth entry logs an error and stops the loop, so later targets get no item.
        /// UpdateHUD and GetObjectiveItem read the resulting map from key to item.
        /// </summary>
        private void InitObjectives( bool withAnimation = false, float delay = 0f ) {
            _objectiveItems = new Dictionary<string, ObjectiveItemComponent>();

            int i = 0;
            foreach( KeyValuePair<string, int> entry in _totalTargets ) {
                if ( i > 3 ) {
                    DebugLog.LogError( "Found more than 4 objective types, this is not supported" );
                    break;
                }

                ObjectiveItemComponent item = UIManager.Instance.AddComponent<ObjectiveItemComponent>( _objectives.gameObject, false );
                item.Init( ContentManager.Instance.GetSprite( entry.Key ), entry.Value.ToString(), i, _objectives.transform, withAnimation, delay );
                _objectiveItems[entry.Key] = item;
                i++;
            }
        }

        private void InitLevelEdittingMode() {
            if ( _debugHUD != null ) {
                _debugHUD.SetActive( true );
            }
        }

        /// <summary>
        /// Each child of the objectives grid is either destroyed now or told to animate out; the
        /// map is cleared in both cases.
        /// </summary>
        private void DestroyObjectives( bool withAnimation = false ) {
            foreach( Transform t in _objectives.transform ) {
                if( !withAnimation ) {
                    GameObject.Destroy( t.gameObject );
                } else {
                    t.GetComponent<ObjectiveItemComponent>().AnimateOut();
                }
            }

            _objectiveItems = null;
        }

        private void UpdateHUD( BoardHUDUpdateEvent msg ) {
            // A Moves value of -1 is ignored, and the bump animation is started only if it is not
            // already playing.
            if ( msg.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_MOVES && msg.Moves != -1 ) {
                _movesLabel.text = msg.Moves.ToString();

                if( _moveLabelAnimation != null && !_moveLabelAnimation.isPlaying ) {
                    _moveLabelAnimation.Play();
                }

            } else if ( msg.Event == BoardHUDUpdateEvent.UpdateEvent.DECREASE_TARGET_COUNT && msg.Name != null ) {
                // Unknown names and targets already at zero are ignored, so a count never goes
                // below zero.
                if ( !_objectiveItems.ContainsKey( msg.Name ) || _totalTargets[msg.Name] <= 0 ) {
                    return;
                }

                _totalTargets[msg.Name]--;

                int count = _totalTargets[msg.Name];
                // Reaching zero marks the item complete instead of showing a number: 1 becomes 0
                // and the item turns complete, while 3 becomes 2 and shows 2.
                if ( count == 0 ) {
                    _objectiveItems[msg.Name].SetComplete( true );
                } else {
                    _objectiveItems[msg.Name].SetCount( count.ToString(), true );
                }

                _objectiveItems[msg.Name].Bump();

            } else if ( msg.Event == BoardHUDUpdateEvent.UpdateEvent.INCREASE_TARGET_COUNT  && msg.Name != null ) {
                // Only targets still above zero can grow, so 2 becomes 3 but a completed objective
                // is not reopened.
                if ( !_objectiveItems.ContainsKey( msg.Name ) || _totalTargets[msg.Name] <= 0 ) {
                    return;
                }

                _totalTargets[msg.Name]++;
                _objectiveItems[msg.Name].SetCount( _totalTargets[msg.Name].ToString(), true );
                _objectiveItems[msg.Name].Bump();
            } else if( msg.Event == BoardHUDUpdateEvent.UpdateEvent.DISABLE_PAUSE_BUTTON ) {
                // Any open pause menu is closed before the button is disabled.
                ClosePauseMenu();
                _pauseBtn.interactable = false;
            } else if ( msg.Event == BoardHUDUpdateEvent.UpdateEvent.ENABLE_PAUSE_BUTTON ) {
                _pauseBtn.interactable = true;
            }
        }

        public ObjectiveItemComponent GetObjectiveItem( string ID ) {
            if( _objectiveItems != null && _objectiveItems.ContainsKey( ID ) ) {
                return _objectiveItems[ID];
            }

            return null;
        }

        public Vector3 GetBoosterWidgetPosition() {
            return _boosterSet.transform.position;
        }

        public Vector3 GetQuitButtonPosition() {
            return _pauseBtn.transform.position;
        }

        /// <summary>
        /// Returns false at the first target whose HUD count differs from the session's, such as 2
        /// against 3, and true when all match or there are no targets.
        /// </summary>
        public bool IsHUDSynced() {
            bool isSync = true;
            Dictionary<string, int> sessionTotalTargets = _session.TotalTargets;

            //Iterate our total known targets and compare to the state of the game session
            foreach ( KeyValuePair<string, int> targetCount in _totalTargets ) {
                if ( sessionTotalTargets[targetCount.Key] != targetCount.Value ) {
                    isSync = false;
                    break;
                }
            }

            return isSync;
        }

        public void TurnWinTrailGlowOn() {
            foreach ( ParticleSystem particle in _winTrailsGlows ) {
                if ( particle.isStopped ) {
                    particle.Play();
                }
            }
        }

        public void TurnWinTrailGlowOff( bool instant = false ) {
            // Stop halts emission; with instant, Clear also removes the particles already on
            // screen.
            foreach ( ParticleSystem particle in _winTrailsGlows ) {
                if ( particle.isPlaying ) {
                    particle.Stop();

                    if ( instant ) {
                        particle.Clear();
                    }
                }
            }
        }

        public Vector3 GetWinTrailLocation() {
            return _winTrails1Pos.position;
        }

        public void StartMoveCountdown( int moveLeft ) {
            StartCoroutine( CountDownWithInterval( moveLeft ) );
        }

        /// <summary>
        /// totalTime is the length of the whole countdown. The sound offset is the sound's length
        /// minus totalTime minus the trailing time, floored at 0: with an interval of 0.1 and 5
        /// moves totalTime is 0.5, and a 2-second sound with 0.5 trailing gives 1.0. The label then
        /// counts down once per interval, so 3 shows 2, 1, 0.
        /// </summary>
        IEnumerator CountDownWithInterval( int count ) {
            float totalTime = Constants.Constants.PostLevelTransformInterval * count;
            float offset = Mathf.Max( SingletonGameObject<AudioManager>.Instance.GetSoundLength( AudioIdentifier.EXTRA_MOVES ) - totalTime - Constants.Constants.MOVES_COUNTDOWN_TRAILING_TIME, 0f );
            SingletonGameObject<AudioManager>.Instance.PlaySound( AudioIdentifier.EXTRA_MOVES, 0f, false, 0f, offset, 0f, 0f );

            while ( count != 0 ) {
                count--;
                _movesLabel.text = count.ToString();
                if ( _moveLabelAnimation != null && !_moveLabelAnimation.isPlaying ) {
                    _moveLabelAnimation.Play();
                }

                yield return new WaitForSeconds( Constants.Constants.PostLevelTransformInterval );
            }
        }

        public BoosterButtonComponent GetBoosterButtonComponent( BoosterType type ) {
            return _boosterSet.GetBoosterButtonComponent( type );
        }

        public void OnPauseBtnClicked() {
            // Acts as a toggle: pressing while the popup is open closes it.
            if(_pausePopup != null) {
                ClosePauseMenu();
                return;
            }

            _pausePopup = UIManager.Instance.OpenPopup<PausePopupController>();
            _pausePopup.Init();
            // Putting the pause button into the active scrim layer lets HandleBackButton's scrim
            // check pass while the popup is open.
            ScrimController.Instance.AddGameObjectToActiveScrimLayer( _pauseBtn.gameObject, false );
        }

        /// <summary>
        /// Removes the button from the scrim layer, cancels the popup and clears the reference;
        /// does nothing when no popup is tracked.
        /// </summary>
        private void ClosePauseMenu() {
            if ( _pausePopup == null ) {
                return;
            }

            ScrimController.Instance.RemoveGameObjectFromScrim( _pauseBtn.gameObject, false, true );
            _pausePopup.OnCancel();
            _pausePopup = null;
        }

        public void Restart() {
            BoardManager.Instance.RestartBoard();
        }

        public void ReturnToEditor() {
            BoardManager.Instance.QuitBoard();
        }

        public void ToggleLevelStats() {
            // Stats can be toggled only in level editing.
            if ( !_session.LevelEditingEnabled ) {
                return;
            }

            LevelTestManager.Instance.ShowStats = !LevelTestManager.Instance.ShowStats;
        }
    }
}
