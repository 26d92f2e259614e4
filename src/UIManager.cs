/*
 * Keeps a registry of popup, widget and component prefabs, keyed by runtime class name and built
 * in Awake from serialized lists, and instantiates them on request under GameCanvas or
 * caller-supplied roots. Open popups live in an ordered list whose last entry counts as the top.
 * Priority decides whether a new popup goes on top or just below the current top, and
 * ScrimController layers are pushed, shared or removed to match. Input blocking and
 * screen-rotation blocking are each kept as a bitmask of independent reasons, so a block lifts
 * only once every reason that set it has cleared. The map and board HUDs are created once and then
 * shown, hidden, faded or destroyed. Scene events destroy non-persistent popups, and an app
 * restart closes both HUDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using EvtaTix.Android;
using EvtaTix.Match.UI;

/// <summary>
/// Manages the "physical" opening and closing of UI elements.
/// NOTE: This class is NOT responsible for the layout or animations of UI elements, only opening and closing them.
/// </summary>
public class UIManager : SingletonGameObject<UIManager>
{
    /// <summary>
    /// Determines which types of UI elements should be prevented from being opened.
    /// </summary>
    public enum BlockInputType : uint
    {
        /// <summary>
        /// Each value is a single bit (1, 2, 4, 8, 16), so several block reasons can be held at
        /// once in one uint mask.
        /// </summary>
        Default = 1,
        Cinematic = 1 << 1,
        FtuePopup = 1 << 2,
        LevelMarker = 1 << 3,
        Camera = 1 << 4
    }

    public enum BlockRotationType : uint
    {
        /// <summary>
        /// Uses the same bit scheme as BlockInputType: Device tracks the device auto-rotation
        /// setting and Focus tracks lost application focus.
        /// </summary>
        Default = 1,
        Cinematic = 1 << 1,
        Device = 1 << 2,
        Focus = 1 << 3
    }

    [SerializeField] private GameObject _boardHUDPrefab;
    [SerializeField] private GameObject _mapHUDPrefab;
    [SerializeField] private GameObject _characterDialogPrefab;

    private GameObject _characterDialogInstance;
    private GameObject _mapHUDInstance;
    private MapHUD _mapHUD;
    private GameObject _boardHUDInstance;
    private BoardHUD _boardHUD;

    [Space]
    [SerializeField] private List<PopupController> _popupControllers;
    [SerializeField] private List<WidgetController> _widgetControllers;
    [SerializeField] private List<ComponentController> _componentControllers;

    /// <summary>
    /// Filled by the Register methods and looked up with typeof(T).Name, so the key is the simple
    /// class name and not the namespace-qualified name.
    /// </summary>
    private Dictionary<string, PopupController> _popupPrefabsByTypeName = new Dictionary<string, PopupController>();
    private Dictionary<string, WidgetController> _widgetPrefabsByTypeName = new Dictionary<string, WidgetController>();
    private Dictionary<string, ComponentController> _componentPrefabsByTypeName = new Dictionary<string, ComponentController>();

    /// <summary>
    /// Hold the bits of the currently active BlockInputType and BlockRotationType reasons; zero
    /// means nothing is blocking.
    /// </summary>
    private uint _blockInputMask;
    private uint _blockRotationMask;

    /// <summary>
    /// ScrimLayerAssigned records whether the popup owns or sits in a scrim layer; NeedsScrimLayer
    /// marks a popup inserted below the top whose layer is deferred until ClosePopup finds it
    /// topmost.
    /// </summary>
    private class ActivePopupInfo
    {
        public PopupController Controller;
        public bool ScrimLayerAssigned;
        public bool NeedsScrimLayer;

        public ActivePopupInfo(PopupController popup, bool scrimLayerAssigned = false, bool needsScrim = false)
        {
            Controller = popup;
            ScrimLayerAssigned = scrimLayerAssigned;
            NeedsScrimLayer = needsScrim;

        }
    }

    public MapHUD MapHUD
    {
        get { return _mapHUD; }
    }

    public BoardHUD BoardHUD
    {
        get { return _boardHUD; }
    }

    public bool VerboseLog
    {
        get { return false; }
    }

    public bool BlockingInput
    {
        get { return _blockInputMask != 0; }
    }

    public int PopupCount
    {
        get { return ActivePopups.Count; }
    }

    public bool MapInputBlocked { get; private set; }

    /// <summary>
    /// Ordered stack of open popups; GetActivePopup and ClosePopup treat the last element as the
    /// topmost.
    /// </summary>
    private List<ActivePopupInfo> ActivePopups { get; set; }

    /// <summary>
    /// Builds the popup list and the prefab registries; the two listeners added here are removed
    /// again in OnDestroy.
    /// </summary>
    void Awake()
    {
        ActivePopups = new List<ActivePopupInfo>();

        Events.Instance.AddListener<SceneEvent>(OnSceneEvent);
        Events.Instance.AddListener<ApplicationRestartEvent>(OnAppRestart);

        LoadAllUIElements();
    }

    /// <summary>
    /// Applies the device auto-rotation setting through the Device bit of the rotation mask.
    /// </summary>
    public void Init()
    {
        CheckAutoRotationSettings();
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<SceneEvent>(OnSceneEvent);
        Events.Instance.RemoveListener<ApplicationRestartEvent>(OnAppRestart);
        base.OnDestroy();
    }

    /// <summary>
    /// Treats the two HUDs differently: the map HUD is only hidden, while the board HUD instance is
    /// destroyed.
    /// </summary>
    private void OnAppRestart(ApplicationRestartEvent evt)
    {
        CloseMapHUD();
        CloseBoardHUD(true);
    }

    /// <summary>
    /// Losing focus sets the Focus bit to freeze orientation; regaining it clears that bit and
    /// re-reads the device setting.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            EnableAllOrientation(BlockRotationType.Focus);
            
            // after app focus gained, checking if we should set auto-rotation
            CheckAutoRotationSettings();
        }
        else
        {
            DisableAllOrientation(BlockRotationType.Focus);
        }
    }

    // if AR settings off (via android) portrait mode should be set
    // otherwise true auto-rotation should be allowed
    private void CheckAutoRotationSettings()
    {
        if (AutoRotationAllowed())
        {
            EnableAllOrientation(BlockRotationType.Device);
        }
        else
        {
            DisableAllOrientation(BlockRotationType.Device);
        }
    }

    /// <summary>
    /// A false result keeps the Device bit set, so rotation stays blocked until a later check
    /// returns true.
    /// </summary>
    private bool AutoRotationAllowed()
    {
        return Android.CanAutoRotate();
    }

    public void EnableAllOrientation(BlockRotationType blockType = BlockRotationType.Default)
    {
        // When PORTRAIT_MODE is gated off, orientation is forced to landscape-left and the mask is
        // not touched at all.
        if (!_portraitEnabled)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            return;
        }
        
        // Clears only this reason's bit, and clearing a bit that is not set changes nothing.
        // Example: mask 0b0101 (Default|Device) with Default released becomes 0b0100.
        uint blockMask = (uint)blockType;
        if ((_blockRotationMask & blockMask) != 0)
        {
            // toggle the mask off
            _blockRotationMask ^= blockMask;
        }

        if (_blockRotationMask != 0)
        {
            // The XOR is zero only when Device is the sole remaining bit. Example: mask 0b0100
            // reassigns the orientation, while mask 0b1100 returns without reassigning.
            if ((_blockRotationMask ^ (uint)BlockRotationType.Device) == 0)
            {
                // Triggers a UI re-flow.
                Screen.orientation = Screen.orientation;
            }

            return;
        }

        // Reached only with an empty mask, meaning no reason is left to block rotation.
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    public void DisableAllOrientation(BlockRotationType blockType = BlockRotationType.Default)
    {
        if (!_portraitEnabled)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            return;
        }
        
        // A bit that is already set returns early, so repeated disables with one type need a
        // single enable to undo.
        uint blockMask = (uint)blockType;
        if ((_blockRotationMask & blockMask) != 0)
        {
            return;
        }

        _blockRotationMask |= blockMask;
        // This type's bit now stays set until EnableAllOrientation is called with it, and
        // AutoRotation is not restored before then.
        Screen.orientation = Screen.orientation;
    }
    /// <summary>
    /// Registration follows the order of the serialized lists, so when two entries share a type
    /// name the earlier entry wins.
    /// </summary>
    private void LoadAllUIElements()
    {
        foreach (var popup in _popupControllers)
        {
            RegisterPopup(popup);
        }

        foreach (var widget in _widgetControllers)
        {
            RegisterWidget(widget);
        }

        foreach (var comp in _componentControllers)
        {
            RegisterUIComponent(comp);
        }
    }

    public void RegisterPopup(PopupController popupController)
    {
        // A second controller with an already registered class name is logged and ignored, not
        // swapped in; widgets and components below follow the same rule.
        string popupType = popupController.GetType().Name;
        if (_popupPrefabsByTypeName.ContainsKey(popupType))
        {
            DebugLog.LogError("Registering multiple popups with same type: " + popupController.name);
            return;
        }
        _popupPrefabsByTypeName[popupType] = popupController;
    }

    public void RegisterWidget(WidgetController widgetController)
    {
        string widgetType = widgetController.GetType().Name;
        if (_widgetPrefabsByTypeName.ContainsKey(widgetType))
        {
            DebugLog.LogError("Registering multiple widgets with same type: " + widgetController.name);
            return;
        }
        _widgetPrefabsByTypeName[widgetType] = widgetController;
    }

    public void RegisterUIComponent(ComponentController componentController)
    {
        string compType = componentController.GetType().Name;
        if (_componentPrefabsByTypeName.ContainsKey(compType))
        {
            DebugLog.LogError("Registering multiple ui components with same type: " + componentController.name);
            return;
        }
        _componentPrefabsByTypeName[compType] = componentController;
    }

    public void OpenMapHUD(bool showTop = true, bool showBottom = true, bool showNotices = true, bool isInteractable = true, bool addToScrim = false)
    {
        // The HUD is instantiated only once and reused afterwards; later calls just reactivate it
        // and reapply the show flags.
        if (_mapHUDInstance == null)
        {
            _mapHUDInstance = Instantiate(_mapHUDPrefab);
            _mapHUD = _mapHUDInstance.GetComponent<MapHUD>();
            _mapHUDInstance.transform.SetParent(GameCanvas.Instance.GetHUDTransform(), false);
            _mapHUDInstance.transform.localPosition = Vector3.zero;
        }

        _mapHUDInstance.SetActive(true);
        _mapHUD.ShowTopUI(showTop, isInteractable);
        _mapHUD.ShowBottomUI(showBottom);
        _mapHUD.ScrimTopBar(addToScrim, true, true, true);
        _mapHUD.ShowNoticesUI(showNotices);

        // The character dialog is created along with the map HUD under the cinematic transform.
        // CloseMapHUD destroys it rather than hiding it, so the next open after a close builds a
        // fresh one.
        if (_characterDialogInstance == null)
        {
            _characterDialogInstance = Instantiate(_characterDialogPrefab);
            _characterDialogInstance.transform.SetParent(GameCanvas.Instance.GetCinematicTransform(), false);
            _characterDialogInstance.transform.localPosition = Vector3.zero;
        }
    }

    public void CloseMapHUD(bool destroy = false)
    {
        if (_mapHUDInstance != null)
        {
            // With destroy true, Unity's null check treats the destroyed instance as null
            // afterwards, so the next OpenMapHUD instantiates again; with false it is only hidden.
            if (destroy)
            {
                _mapHUD = null;
                Destroy(_mapHUDInstance);
            }
            else
            {
                _mapHUDInstance.SetActive(false);
            }
        }

        if (_characterDialogInstance != null)
        {
            Destroy(_characterDialogInstance);
        }
    }

    public void OpenBoardHUD(bool active = true)
    {
        if (_boardHUDInstance == null)
        {
            _boardHUDInstance = Instantiate(_boardHUDPrefab);
            _boardHUD = _boardHUDInstance.GetComponent<BoardHUD>();
            _boardHUDInstance.transform.SetParent(GameCanvas.Instance.GetHUDTransform(), false);
            _boardHUDInstance.transform.localPosition = Vector3.zero;
        }

        // A fade close still running tweens the canvas group's object; it is cancelled so it does not
        // hide the reopened HUD.
        if (LeanTween.isTweening(_boardHUD.BoardCanvasGroup.gameObject))
        {
            LeanTween.cancel(_boardHUD.BoardCanvasGroup.gameObject);
        }

        // Alpha is reset to 1 even when active is false, so a later SetActive(true) shows the HUD
        // fully opaque.
        _boardHUDInstance.SetActive(active);
        _boardHUD.BoardCanvasGroup.alpha = 1.0f;
    }

    public void CloseBoardHUD(bool destroy = false)
    {
        if (_boardHUDInstance != null)
        {
            if (destroy)
            {
                _boardHUD = null;
                Destroy(_boardHUDInstance);
            }
            else
            {
                _boardHUDInstance.SetActive(false);
            }
        }
    }

    public void FadeCloseBoardHUD(bool destroy = false, System.Action callback = null)
    {
        if(_boardHUDInstance != null)
        {
            // A running fade is cancelled first so that two fades never run on the same object.
            if (LeanTween.isTweening(_boardHUD.BoardCanvasGroup.gameObject))
            {
                LeanTween.cancel(_boardHUD.BoardCanvasGroup.gameObject);
            }

            if (destroy)
            {
                // Fades to alpha 0 over 0.5 seconds, then runs the callback and destroys the
                // canvas group's GameObject.
                LeanTween.alphaCanvas(_boardHUD.BoardCanvasGroup, 0f, 0.5f).setOnComplete(callback).setDestroyOnComplete(true);
                
            }
            else
            {
                // Combines the caller's callback with the hide step, with the caller's delegate
                // running first; a null callback leaves only the hide delegate.
                System.Action tempCallback = callback;
                
                tempCallback += delegate
                {
                    _boardHUDInstance.SetActive(false);
                };
                
                LeanTween.alphaCanvas(_boardHUD.BoardCanvasGroup, 0f, 0.5f)
                    .setOnComplete(tempCallback); 
            }
        }
        
    }

    /// <summary>
    /// Opens a popup. Can be accessed via type parameter, adds a new scrim layer on top of other layers and only the topmost scrim layer can be interacted with.
    /// The scrim parameter determines whether a scrim should be used while the popup is open, default true.
    /// The root input parameter determines what root canvas the popup should be added to. By default,
    /// popups are added to the root popup canvas on GameCanvas. 
    /// </summary>
    public T OpenPopup<T>(GameObject root = null, bool doNotUseScrimLayer = false, bool createNewScrimLayer = true) where T : PopupController
    {
        // Attempt to open popup
        string popupType = typeof(T).Name;
        // A registered key whose prefab entry is null is treated the same as a missing one.
        if (!_popupPrefabsByTypeName.ContainsKey(popupType) || _popupPrefabsByTypeName[popupType] == null)
        {
            DebugLog.LogError("Could not find requested Popup controller of type: " + popupType + ". Do you need to add it to UIManager prefab?");
            return null;
        }
        PopupController controller = _popupPrefabsByTypeName[popupType];
        //Check if prefab doesn't allow multiple instances of itself at one time
        bool instancePresent = false;
        // Requires an exact type match, so an open subclass of T is not counted here, unlike
        // ClosePopupsOfType, which tests with "is".
        for (int i = 0; i < ActivePopups.Count; i++)
        {
            if (ActivePopups[i].Controller.GetType() == typeof(T))
            {
                instancePresent = true;
                break;
            }
        }
        // For a single-instance popup, every open popup of type T, subclasses included, is closed
        // before the new one is created.
        if (!controller.AllowsMultipleInstances && instancePresent)
        {
            this.ClosePopupsOfType<T>();
        }
        // Create popup and add to stack
        T popup = Instantiate(controller.gameObject).GetComponent<T>();
        // PopupCount is read before the new popup is added. Example: with two popups open, the
        // name becomes Popup_2_ followed by the clone name.
        popup.gameObject.name = "Popup_" + PopupCount + "_" + popup.gameObject.name;
        // The root is tested with Unity's implicit bool, so a null or destroyed root falls back to
        // the GameCanvas popup transform, which is chosen by the popup's Fullscreen flag.
        popup.transform.SetParent(
            root ? root.transform : GameCanvas.Instance.GetPopupTransform(popup.Fullscreen), false); // Open popup

        // Reads the topmost popup of any type, before the new one is added to the list.
        PopupController lastPopup = UIManager.Instance.GetActivePopup<PopupController>();
        // Make sure more important popups are still on top of less important ones - insert before last
        if (lastPopup != null && controller.Priority < lastPopup.Priority)
        {
            // A popup with lower priority than the current top goes just below it and gets no
            // scrim yet. Example: a top at priority 5 and a new popup at priority 3 gives the list
            // [..., new, top].
            ActivePopups.Insert(ActivePopups.Count - 1, new ActivePopupInfo(popup, false, !doNotUseScrimLayer));
        }
        else
        {
            // no scrim for this type of popup
            if (doNotUseScrimLayer)
            {
                // Without a scrim, ScrimLayerAssigned stays false, so ClosePopup never calls
                // ScrimController for this popup.
                ActivePopups.Add(new ActivePopupInfo(popup, false));
                // otherwise add/create scrim layer
            }
            else
            {
                // With createNewScrimLayer false, the popup joins the current top scrim layer
                // instead of stacking a new one.
                if (createNewScrimLayer)
                {
                    GameObject[] assignedObjects = new GameObject[1];
                    assignedObjects[0] = popup.gameObject;
                    ScrimController.Instance.PushScrimLayer(assignedObjects, popup.InvisibleRaycastBlocking);
                }
                else
                {
                    ScrimController.Instance.AddGameObjectToActiveScrimLayer(popup.gameObject, false);
                }

                ActivePopups.Add(new ActivePopupInfo(popup, true));
            }
        }

        // Raising Popup Open Event:
        PopupEvent popupEvent = new PopupEvent(popup, PopupEvent.EventType.OpenPopup);
        // The event is raised after the list and the scrim are updated, so listeners already see
        // the popup as active.
        Events.Instance.Raise(popupEvent);

        return popup;
    }

    /// <summary>
    /// Closes a popup. Also clears any existing scrim layers when closing the popup.
    /// </summary>
    public void ClosePopup(PopupController popup)
    {
        // Check input
        if (popup == null || ActivePopups.Count <= 0) return;
        //Finding last instance of popup in a list
        int i = ActivePopups.Count - 1;
        // Searches from the top down, so the topmost entry for this controller is the one removed.
        for (; i >= 0; i--)
            if (ActivePopups[i].Controller == popup) break;
        //if i < 0, logError
        if (i < 0)
        {
            DebugLog.LogError("Unable to close popup of type: " + popup.GetType());
            return;
        }
        // Remove object from scrim layer if one is assigned
        if (ActivePopups[i].ScrimLayerAssigned)
        {
            ScrimController.Instance.RemoveGameObjectFromScrim(popup.gameObject, true, true);
        }
        // Remove from stack
        ActivePopups.RemoveAt(i);
        // Close popup
        popup.transform.SetParent(null); // Closing popup
        // Raising Popup Close Event:
        PopupEvent popupEvent = new PopupEvent(popup, PopupEvent.EventType.ClosePopup);
        // The close event is raised before Destroy is called, so listeners still get a live popup
        // object.
        Events.Instance.Raise(popupEvent);
        // Set popups active
        if (ActivePopups.Count > 0)
        {
            ActivePopupInfo lastPopup = ActivePopups[ActivePopups.Count - 1];
            // A popup that was inserted below a higher-priority one gets its deferred scrim layer
            // only once it becomes the top.
            if (lastPopup.NeedsScrimLayer && !lastPopup.ScrimLayerAssigned)
            {
                // Set scrim layer
                GameObject[] assignedObjects = new GameObject[1];
                assignedObjects[0] = lastPopup.Controller.gameObject;
                ScrimController.Instance.PushScrimLayer(assignedObjects, lastPopup.Controller.InvisibleRaycastBlocking);
                lastPopup.ScrimLayerAssigned = true;
            }
        }

        Destroy(popup.gameObject);
    }

    /// <summary>
    /// Closes popups of type T.
    /// </summary>
    public void ClosePopupsOfType<T>()
    {
        // Matches are collected first because ClosePopup removes entries from ActivePopups, which
        // would break an enumeration in progress; "is T" also matches subclasses.
        var popupsToClose = new List<PopupController>(1);
        foreach(var popup in ActivePopups)
        {
            if (popup.Controller is T)
            {
                popupsToClose.Add(popup.Controller);
            }
        }

        foreach(var popup in popupsToClose)
        {
            ClosePopup(popup);
        }
    }

    /// <summary>
    /// Closes all popups and clears the scrim layers.
    /// </summary>
    public void CloseAllPopups()
    {
        // Iterates over a copy because ClosePopup changes ActivePopups; popups close from the
        // bottom of the list upward.
        List<ActivePopupInfo> controllers = ActivePopups.ToList();
        foreach (ActivePopupInfo popup in controllers)
        {
            ClosePopup(popup.Controller);
        }
    }

    /// <summary>
    /// Opens a widget. Widget must be opened under a container GameObject (root parameter).
    /// </summary>
    public T AddWidget<T>(GameObject root) where T : WidgetController
    {
        if (root == null)
        {
            DebugLog.LogError("Cannot add widget. Widget must be added under container object: " + typeof(T).Name);
            return null;
        }

        // Attempt to open widget
        string widgetType = typeof(T).Name;
        if (!_widgetPrefabsByTypeName.ContainsKey(widgetType))
        {
            DebugLog.LogError("Could not find requested Widget controller of type: " + widgetType + ". Do you need to add it to UIManager prefab?");
            return null;
        }
        WidgetController controller = _widgetPrefabsByTypeName[widgetType];

        // Instantiating the component clones its whole GameObject, and GetComponent<T> returns the
        // T on that clone.
        T widget = Instantiate(controller).GetComponent<T>();
        widget.transform.SetParent(root.transform, false);

        return widget;
    }

    /// <summary>
    /// Add an ui component, such as scroller.
    /// </summary>
    public T AddComponent<T>(GameObject root, bool setAsFirstSibling = false) where T : ComponentController
    {
        string compType = typeof(T).Name;
        if (!_componentPrefabsByTypeName.ContainsKey(compType))
        {
            DebugLog.LogError("Could not find requested Component controller of type: " + compType + ". Do you need to add it to UIManager prefab?");
            return null;
        }
        ComponentController controller = _componentPrefabsByTypeName[compType];

        // Create object with controller
        T comp = Instantiate(controller).GetComponent<T>();

        // Assign to root
        if (root != null)
        {
            comp.transform.SetParent(root.transform, false);
            if (setAsFirstSibling)
            {
                // Makes the new object the first child of root, so it draws behind its siblings in
                // UI order; with no root it stays unparented.
                comp.transform.SetAsFirstSibling();
            }
        }

        return comp;
    }

    public void RemoveWidget(WidgetController widget)
    {
        if (widget == null) return;

        // Detaching first takes the widget out of root's children at once, since Destroy only
        // takes effect at the end of the frame.
        widget.transform.SetParent(null);
        Destroy(widget.gameObject); // Completely destroy widget
    }

    /// <summary>
    /// T has no constraint, and "is T" also matches subclasses and interfaces.
    /// </summary>
    public bool IsPopupActive<T>()
    {
        foreach(var popup in ActivePopups)
        {
            if(popup.Controller is T)
            {
                return true;
            }
        }
        return false;
    }

    public T GetActivePopup<T>() where T : PopupController
    {
        // Walks from the top down and returns the highest popup assignable to T, so
        // GetActivePopup<PopupController> gives the topmost popup, or null when none is open.
        for (int i = ActivePopups.Count - 1; i >= 0; --i)
        {
            T popup = ActivePopups[i].Controller as T;
            if (popup != null)
            {
                return popup;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Prevents all input on top of currently active 
    /// EXCEPT button responses in scrim layer.
    /// </summary>
    public void BlockAllInput(BlockInputType blockType = BlockInputType.Default)
    {
        uint blockMask = (uint)blockType;
        // Each type blocks only once, so repeated calls with the same type need a single
        // UnBlockAllInput to undo.
        if ((_blockInputMask & blockMask) != 0)
        {
            // already blocking input for this type
            return;
        }

        _blockInputMask |= blockMask;

        // The mask is updated even when no ScrimController exists; only the scrim call is skipped.
        if (ScrimController.Exists)
        {
            ScrimController.Instance.BlockInput(true);
        }

        if (VerboseLog)
        {
            DisplayBlockedInput("BlockAllInput: ");
        }
    }
    
    public void UnBlockAllInput(BlockInputType blockType = BlockInputType.Default)
    {
        uint blockMask = (uint)blockType;
        // Scrim input is released only when the mask reaches zero. Example: Cinematic|Camera
        // (0b10010) with Cinematic released leaves 0b10000, so input stays blocked.
        if ((_blockInputMask & blockMask) != 0) {
            // toggle the mask off
            _blockInputMask ^= blockMask;
        }

        // if no more block input types, turn off the scrim block
        if (_blockInputMask == 0 && ScrimController.Exists)
        {
            ScrimController.Instance.BlockInput(false);
        }


        if (VerboseLog)
        {
            DisplayBlockedInput("UnBlockAllInput: ");
        }
    }

    /// <summary>
    /// Prevents all input to map.
    /// </summary>
    public void BlockMapControlInput()
    {
        // Plain flag with no mask or count, so a single UnBlockMapControlInput undoes any number
        // of block calls.
        MapInputBlocked = true;
    }

    /// <summary>
    /// Allows input to map.
    /// </summary>
    public void UnBlockMapControlInput()
    {
        MapInputBlocked = false;
    }

    private void DisplayBlockedInput(string outputPrefix)
    {
        var sb = new StringBuilder(outputPrefix);
        // Appends the name of each set bit. Example: mask 0b00011 appends "Default, Cinematic, "
        // after the prefix.
        foreach (BlockInputType bt in System.Enum.GetValues(typeof(BlockInputType)))
        {
            uint mask = (uint)bt;
            if ((_blockInputMask & mask) != 0)
            {
                sb.Append(bt.ToString() + ", ");
            }
        }

        DebugLog.LogWarning(sb);
    }

    private void RemoveAllActivePopups()
    {
        // Persistent popups survive the scene event and keep their original order, while the
        // others are destroyed.
        var persistent = new List<ActivePopupInfo>();

        for (int i = 0; i < ActivePopups.Count; i++)
        {
            ActivePopupInfo info = ActivePopups[i];
            // the method seems to be called during rapid transition, and somewhere in the middle a popup gets destroyed
            if (info.Controller == null)
            {
                continue;
            }
            
            if (info.Controller.Persistent)
            {
                persistent.Add(info);
            }
            else
            {
                // Destroyed directly rather than through ClosePopup, so no close event is raised
                // and no scrim layer is removed here.
                Destroy(info.Controller.gameObject);
            }
        }

        // The list is rebuilt from the persistent entries alone, so null and destroyed entries
        // drop out.
        ActivePopups.Clear();
        ActivePopups.AddRange(persistent);
    }

    private void OnSceneEvent(SceneEvent evt)
    {
        RemoveAllActivePopups();
    }

    private bool _portraitEnabled
    {
        get {
            // Portrait is allowed unless a GameManager exists, has feature gates, and those gates
            // disable PORTRAIT_MODE; with no GameManager it counts as enabled.
            return !(GameManager.Exists && GameManager.Instance.FeatureGates != null &&
                     GameManager.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.PORTRAIT_MODE));
        }
    }
}
