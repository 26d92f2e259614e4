/*
 * Drives one booster button in the match HUD. It shows how many of its booster type the player
 * owns, opens a purchase popup when none are left, and toggles the button's selected look and
 * sound. Buttons coordinate through the shared Events bus: a press raises a BoosterUIEvent, and
 * each button's handler switches itself off unless the event carries its own Booster, so at most
 * one stays selected. BoosterEvent drives the icon fade around a booster's use, and
 * BoardHUDUpdateEvent decides whether the button can be pressed. Init(type) must run before any
 * press, since it fetches the Button, creates the Booster and subscribes the handlers that
 * OnDestroy removes.
 */
using System;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterButtonComponent : ComponentController
{
    [SerializeField]
    private Image _itemImage;

    [SerializeField]
    private Image _backing;

    /// <summary>
    /// Index 0 is the deselected backing and index 1 the selected one, as SetState reads them, so
    /// at least two sprites are needed.
    /// </summary>
    [SerializeField]
    private Sprite[] _backingStates;

    [SerializeField]
    private Image _plusSignImage;

    [SerializeField]
    private Image _numberBackingImage;

    [SerializeField]
    private TextMeshProUGUI _boosterCountText;

    [SerializeField]
    private GameObject _boosterActiveEffects;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Animator _iconAnimator;

    /// <summary>
    /// Created in Init from _boosterType; the BoosterUIEvent handler compares the event's
    /// SelectedBooster against it to tell this button's own toggles from those of other buttons.
    /// </summary>
    private Booster _booster;
    private Button _button;
    /// <summary>
    /// Backing field for BoosterStateOn, written only after SetState has run so the setter can
    /// compare the old and new values.
    /// </summary>
    private bool _buttonOn;

    private EvtaTix.Match.Core.BoosterType _boosterType;

    public EvtaTix.Match.Core.BoosterType BoosterButtonType {
        get {
            return _boosterType;
        }
    }

    public bool BoosterStateOn {
        get {
            return _buttonOn;
        }
        set {
            // SetState runs only on a real change, so assigning the same value twice does not
            // replay the trigger or restart the sound.
            if( _buttonOn != value ) {
                SetState( value );
            }

            _buttonOn = value;
        }
    }

    /// <summary>
    /// Member names are used as Animator trigger names through ToString, so renaming one breaks the
    /// matching trigger.
    /// </summary>
    private enum BoosterButtonAnimationState {
        Selected,
        Deselected,
        Fade_In,
        Fade_Out,
    }

    public void Init( EvtaTix.Match.Core.BoosterType type ) {
        // The type is stored before the parameterless Init runs, because Refresh, Booster.Create
        // and the sprite lookup all read it.
        _boosterType = type;
        Init();
    }

    public override void Init() {
        // Refresh runs first; with type NONE it only logs, and Init still carries on.
        Refresh();
        _button = gameObject.GetComponent<Button>();
        if ( _button == null ) {
            String errorMsg = "Unable to get Button component for gameObject: " + gameObject.name;
            DebugLog.LogError( errorMsg );
            // Throwing here stops Init before any listener is added, so a button without a Button
            // component never reacts to events.
            throw new Exception( errorMsg );
        }

        _booster = Booster.Create( _boosterType );
        _itemImage.sprite = ContentManager.Instance.GetSprite( _boosterType.ToString() );
        // On the first Init _buttonOn is already false, so this does not call SetState and the
        // backing keeps whatever sprite it had.
        BoosterStateOn = false;
        // The button starts non-interactable and stays so until an ENABLE_BOOSTER_BUTTONS event
        // arrives.
        EnableButton( false );

        Events.Instance.AddListener<BoosterUIEvent>( BoosterUIEventHandler );
        Events.Instance.AddListener<BoosterEvent>( BoosterEventHandler );
        Events.Instance.AddListener<BoardHUDUpdateEvent>( BoardHUDUpdateEventHandler );
    }

    public void OnBoosterButtonPressed() {
        String itemId;
        var quantity = 0;

        // In level editing the balance is not read and 99 is used, so the purchase popup never
        // opens there.
        if ( !BoardManager.Instance.CurrentSession.LevelEditingEnabled ) {
            itemId = GameStoreUtils.GetItemIdForBoosterType( _boosterType );
            quantity = PlayerPersistenceManager.Instance.GetItemBalance( itemId );
        } else {
            quantity = 99;
        }

        if ( quantity <= 0 ) {
            // With nothing owned, the purchase popup opens with this method as its callback, and
            // no toggle happens.
            UIManager.Instance.OpenPopup<BoosterPurchasePopupController>().Init( _boosterType, this.OnBoosterButtonPressed );
            return;
        }

        AudioManager.Instance.PlaySound( AudioIdentifier.BUTTON_CLICK );
        // Every button, this one included, receives this event. Quantity is positive by here, so
        // the && always reaches ToggleBoosterState and Enabled carries the new state.
        Events.Instance.Raise( new BoosterUIEvent {
            Event = BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_TOGGLED,
            SelectedBooster = this._booster,
            Enabled = quantity > 0 && ToggleBoosterState()
        } );
    }

    public void OnDestroy() {
        // Unsubscribing keeps the shared Events bus from calling handlers of a destroyed button.
        Events.Instance.RemoveListener<BoardHUDUpdateEvent>( BoardHUDUpdateEventHandler );
        Events.Instance.RemoveListener<BoosterEvent>( BoosterEventHandler );
        Events.Instance.RemoveListener<BoosterUIEvent>( BoosterUIEventHandler );
        _booster = null;
        _button = null;
        // The active sound is stopped only if this button still had it playing.
        if ( _buttonOn ) {
            AudioManager.Instance.StopSound( AudioIdentifier.BOOSTER_BUTTON_ACTIVE );
        }
        _buttonOn = false;
    }

    public void Refresh() {
        if ( _boosterType == EvtaTix.Match.Core.BoosterType.NONE ) {
            DebugLog.LogError( "Bad booster type on button: " + gameObject.name );
            return;
        }

        String itemId = GameStoreUtils.GetItemIdForBoosterType( _boosterType );
        var quantity = 0;
        if ( BoardManager.Instance.CurrentSession.LevelEditingEnabled ) {
            quantity = 99;
        } else {
            quantity = PlayerPersistenceManager.Instance.GetItemBalance( itemId );
        }

        // A positive count shows the number badge, so a balance of 3 displays 3; zero or less
        // shows the plus sign and clears the text.
        if ( quantity > 0 ) {
            _numberBackingImage.gameObject.SetActive( true );
            _plusSignImage.gameObject.SetActive( false );
            _boosterCountText.text = quantity.ToString();
        } else {
            _numberBackingImage.gameObject.SetActive( false );
            _plusSignImage.gameObject.SetActive( true );
            _boosterCountText.text = string.Empty;
        }
    }

    public bool ToggleBoosterState() {
        // Going through the property makes SetState run, and the new value is returned.
        BoosterStateOn = !BoosterStateOn;
        return BoosterStateOn;
    }

    private void EnableButton( bool enable ) {
        _button.interactable = enable;
    }

    private void BoosterUIEventHandler( BoosterUIEvent msg ) {
        switch ( msg.Event ) {
            case BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_TOGGLED:
                // The owning button takes the state from the event, which already matches after
                // ToggleBoosterState, so no second SetState occurs; every other button switches
                // off.
                if ( msg.SelectedBooster == _booster ) {
                    BoosterStateOn = msg.Enabled;
                } else {
                    BoosterStateOn = false;
                }

                break;
            default:
                break;
        }
    }

    private void BoosterEventHandler( BoosterEvent msg ) {
        if ( msg.BoosterType != _boosterType ) {
            return;
        }

        switch ( msg.Event ) {
            case BoosterEvent.EventType.BOOSTER_EXECUTED:
                // After a booster is used the selection clears and the icon fades out; it fades
                // back in when BOOSTER_EFFECT_COMPLETED arrives.
                BoosterStateOn = false;
                _iconAnimator.SetTrigger( BoosterButtonAnimationState.Fade_Out.ToString() );
                break;
            case BoosterEvent.EventType.BOOSTER_EFFECT_COMPLETED:
                _iconAnimator.SetTrigger( BoosterButtonAnimationState.Fade_In.ToString() );
                break;
        }
    }

    private void BoardHUDUpdateEventHandler( BoardHUDUpdateEvent msg ) {
        switch ( msg.Event ) {
            case BoardHUDUpdateEvent.UpdateEvent.ENABLE_BOOSTER_BUTTONS:
                EnableButton( true );
                break;
            case BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS:
                EnableButton( false );
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies the visual and audio side of a state switch; the Animator trigger is skipped when no
    /// animator is assigned, but the backing, sound and effects object are updated in both cases.
    /// </summary>
    private void SetState( Boolean selected ) {
        if( _animator != null ) {
            BoosterButtonAnimationState state = ( selected ) ? BoosterButtonAnimationState.Selected : BoosterButtonAnimationState.Deselected;
            _animator.SetTrigger( state.ToString() );
        }

        if( selected ) {
            _backing.sprite = _backingStates[1];
            // The active sound starts on select and is stopped on deselect or in OnDestroy.
            AudioManager.Instance.PlaySound( AudioIdentifier.BOOSTER_BUTTON_ACTIVE, 0f, true, 0f, 0f, 0f, 0f );
        } else {
            _backing.sprite = _backingStates[0];
            AudioManager.Instance.StopSound( AudioIdentifier.BOOSTER_BUTTON_ACTIVE );
        }

        _boosterActiveEffects.SetActive( selected );
    }
}
