/*
 * Lists friends as selectable components, lets the player pick some or all, and sends one request
 * of the current type to the chosen ids. Initialize sets the type and builds the list, and each
 * tab click destroys the list and rebuilds it with the type that tab implies. A count of
 * unselected entries is updated through each component's toggle callback. That count decides
 * whether the send button is usable and keeps the select-all toggle in step with the individual
 * toggles.
 */
using EvtaTix.Utilities;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MultiFriendSelectorController : PopupController
{
    [Header("MFS:")]

    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private TabComponent _tabs;

    [SerializeField]
    private GameObject _inviteOnlyTab;

    [SerializeField]
    private Transform _content;

    [SerializeField]
    private Button _fbButton;

    [SerializeField]
    private Toggle _selectAll;

    /// <summary>
    /// Held true while OnFriendToggleChanged writes the select-all toggle, so ToggleAll, if it runs
    /// during that write, returns instead of pushing the value onto every friend.
    /// </summary>
    private bool _selectAllChanged;
    /// <summary>
    /// Number of entries currently toggled off; 0 means every entry is selected.
    /// </summary>
    private int _toggleOffCount;

    private List<FbFriendComponent> _friendComponents = new List<FbFriendComponent>();

    private FbRequestType _requestType;

    public void Initialize(FbRequestType type)
    {
        base.Init();

        _requestType = type;
        _tabs.Initialize();

        // Invite requests get a fixed invite-only tab instead of switchable tabs.
        if(type == FbRequestType.Invite)
        {
            _tabs.DisableTabs();
            _inviteOnlyTab.SetActive(true);
        }

        Refresh();
    }

    public void OnSubmit()
    {
        // Sending needs a connection, so when offline the popup stays open behind the
        // online-required prompt.
        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup();
            return;
        }

        List<string> fbids = new List<string>();
        foreach(FbFriendComponent component in _friendComponents)
        {
            if (component.IsSelected)
            {
                fbids.Add(component.FriendId);
            }
        }
        SingletonGameObject<SocialManager>.Instance.SendFbRequest(fbids,_requestType);
        ClosePopup();
    }

    public void OnTabClick(GameObject go)
    {
        DestroyFriendComponents();
        _tabs.SelectTab(go.name);

        // The first tab means Send and any other tab means Invite.
        _requestType = FbRequestType.Send;
        if (_tabs.SelectedTab != _tabs.TabNames[0])
        {
            _requestType = FbRequestType.Invite;
        }
       
        Refresh();
    }

    public void ToggleAll()
    {
        if(_selectAllChanged)
        {
            return;
        }

        foreach (FbFriendComponent component in _friendComponents)
        {
            component.IsSelected = _selectAll.isOn;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
       
    }

    private void DestroyFriendComponents()
    {
        foreach (FbFriendComponent friendComponent in _friendComponents)
        {
            Destroy(friendComponent.gameObject);
        }
        _friendComponents.Clear();
    }

    private void InitializeFriendComponents(bool invitable)
    {
        Dictionary<string, FbFriend> requestables;
        if (invitable)
        {
            requestables = SingletonGameObject<SocialManager>.Instance.GetInvitableFriends();
        }
        else
        {
            requestables = SingletonGameObject<SocialManager>.Instance.GetGameFriends();
        }
        foreach(FbFriend data in requestables.Values)
        {
            FbFriendComponent component = SingletonGameObject<UIManager>.Instance.AddComponent<FbFriendComponent>(_content.gameObject);
            _friendComponents.Add(component);
            component.Initialize(data, OnFriendToggleChanged);
        }
    }

    private void OnFriendToggleChanged(bool isToggleOn)
    {
        // Example with three friends all on: turning one off gives a count of 1, so the button
        // stays usable (1 < 3); with all three off the count is 3 and the button is disabled.
        _toggleOffCount += isToggleOn ? -1 : 1;
        _fbButton.interactable = _toggleOffCount < _friendComponents.Count;

        // The assignment runs first, so the flag is set only when this toggle disagrees with
        // select-all; select-all is then turned on only if no entry is off.
        if (_selectAllChanged = _selectAll.isOn != isToggleOn)
        {
            _selectAll.isOn = _toggleOffCount <= 0;
            _selectAllChanged = false;
        }
    }

    private void LocalizeTitle(FbRequestType type)
    {
        switch(type)
        {
            case FbRequestType.Send:
                _title.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Title_Request_Life");
                break;
            case FbRequestType.Invite:
                _title.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Invite_Title");
                break;
            default:
                DebugLog.LogError("Undefined request type: " + type);
                break;
        }
    }

    private void Refresh()
    {
        _selectAllChanged = false;
        _toggleOffCount = 0;
        LocalizeTitle(_requestType);
        InitializeFriendComponents(_requestType == FbRequestType.Invite);
        // Recomputed after the list is built, so an empty list leaves the button disabled (0 < 0
        // is false).
        _fbButton.interactable = _toggleOffCount < _friendComponents.Count;
        // With no friends, select-all is both off and locked.
        _selectAll.isOn = _selectAll.interactable = _friendComponents.Count > 0;
    }
}
