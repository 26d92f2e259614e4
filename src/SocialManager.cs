/*
 * Holds the player's Facebook social state: game friends, invitable friends, incoming app
 * requests, friend icons, and a saved record of when requests were sent to each friend. The
 * GSAuthComplete auth event starts Graph API fetches. Their callbacks replace the dictionaries and
 * raise SocialEvents, and a Facebook logout event clears them again. Start loads the sent-request
 * times from PlayerKeyValue, OnFbAppRequest updates them, and the friend getters filter against
 * them so that recently asked friends are hidden. Icons are downloaded once per picture URL, and
 * callers that ask during a download are queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using EvtaTix.LocalDataCache;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.Networking;

public class SocialManager : SingletonGameObject<SocialManager>
{
    /// <summary>
    /// OnFetchFbGameFriends reads first_name, last_name and id from the response to this query, so
    /// those fields must stay in it.
    /// </summary>
    private const string FB_GAME_FRIENDS = "/me?fields=about,first_name,last_name,birthday,gender,email,picture.width(100).height(100),friends{name,picture.width(100).height(100)}";
    /// <summary>
    /// Returns at most 50 invitable friends, each with a 100x100 picture.
    /// </summary>
    private const string FB_INVITABLE_FRIENDS = "/me?fields=invitable_friends.limit(50){name,id,picture.width(100).height(100)}";
    private const string FB_APP_REQUESTS = "/me/apprequests?fields=message,from{first_name,last_name},data";

    private Dictionary<string, FbFriend> _gameFriends;
    private Dictionary<string, FbFriend> _invitableFriends;
    /// <summary>
    /// Maps a friend id to the UTC time a request was last sent to them. It is saved as JSON under
    /// PlayerKeyValue.Key.SentRequests so cooldowns persist across sessions.
    /// </summary>
    private Dictionary<string, DateTime> _sentRequests;
    /// <summary>
    /// Maps a picture URL to the callbacks waiting on its download. A key is present only while
    /// that download is in progress.
    /// </summary>
    private Dictionary<string, List<Action<Texture2D>>> _textureRequests;

    /// <summary>
    /// Subscribes to auth events and creates empty dictionaries, so the getters work before any
    /// fetch. _sentRequests is created only in Start, not here or in Reset.
    /// </summary>
    public SocialManager()
    {
        Events.Instance.AddListener<AuthEvent>(OnAuthEvent);
        Reset();
    }

    public string FacebookName { get; private set; }
    public string FacebookId { get; private set; }

    public Dictionary<string, FbRequest> Requests { get; private set; }
    public Dictionary<string, Texture2D> FriendIcons { get; private set; }

    /// <summary>
    /// Returns a new, filtered copy. Friends still inside the request cooldown are left out.
    /// </summary>
    public Dictionary<string, FbFriend> GetGameFriends()
    {
        return GetEligibleFriends(_gameFriends);
    }

    public Dictionary<string, FbFriend> GetInvitableFriends()
    {
        return GetEligibleFriends(_invitableFriends);
    }

    private void Start()
    {
        var cache = PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.SentRequests);
        _sentRequests = JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(cache);
        // If the stored JSON deserializes to null, start with no sent requests.
        _sentRequests = _sentRequests ?? new Dictionary<string, DateTime>();
    }

    public void Logout()
    {
        FacebookName = string.Empty;
        FacebookId = string.Empty;
        // Clears the cached friends, requests and icons but keeps _sentRequests, so cooldowns
        // still apply after logout.
        Reset();
    }

    public void FetchFbRequests()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.API(FB_APP_REQUESTS, HttpMethod.GET, OnFetchFbRequests);
    }

    public void SendFbRequest(List<string> recipients, FbRequestType type)
    {
        var title = string.Empty;
        var message = string.Empty;
        FacebookDelegate<IAppRequestResult> callback = null;

        // Invite sets a title and passes no callback, so invites are not recorded in
        // _sentRequests. Send and ReplySend record recipients through OnFbAppRequest.
        switch (type)
        {
            case FbRequestType.Invite:
                title = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Invite_Title");
                message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Invite_Message");
                break;
            case FbRequestType.ReplySend:
                message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Reply_Send_Life_Message");
                callback = OnFbAppRequest;
                break;
            case FbRequestType.Send:
                message = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Send_Life_Message");
                callback = OnFbAppRequest;
                break;
            default:
                DebugLog.LogError("Unknown request type: " + type);
                return;
        }

        FB.AppRequest(message: message,
            to: recipients,
            data: BuildRequest(type),
            title: title,
            callback: callback);
    }

    /// <summary>
    /// Claims the first count messages, each through its own asynchronous server call. count must
    /// not exceed messages.Count, and each message id must already be in Requests. onResult fires
    /// once, when the last response arrives, with that response's result. Example: with count 3, if
    /// two Send claims succeed, their senders' ids are collected and removed from Requests. The
    /// third response then triggers one ReplySend to those senders.
    /// </summary>
    public void ClaimFbRequests(List<InboxMessage> messages, int count, Action<TransactionResult> onResult)
    {
        var responseCount = 0;
        var recipients = new List<string>();
        for (var i = 0; i < count; i++)
        {
            var requestId = messages[i].Id;
            if (!Requests.ContainsKey(requestId))
            {
                Debug.LogError("Request is not cached: " + requestId);
                onResult.SafeInvoke(new TransactionResult {Success = false});
                // Returns at the first uncached id. Claims already started for earlier messages
                // are not cancelled.
                return;
            }

            var request = Requests[requestId];
            PlayerTransactionManager.ClaimFbRequest(fbRequestId: requestId,
                callback: result =>
                {
                    // Responses can arrive in any order, so completion is tracked by counting them
                    // rather than by loop position.
                    responseCount++;

                    if (result.Success)
                    {
                        if (request.Data.Type == FbRequestType.Send)
                            recipients.Add(request.From.Id);
                        Requests.Remove(requestId);
                    }

                    if (responseCount == count)
                    {
                        // The reply decision uses the request captured for whichever message
                        // responded last.
                        if (request.Data.Type == FbRequestType.Send)
                            SendFbRequest(recipients, FbRequestType.ReplySend);
                        onResult.SafeInvoke(result);
                    }
                });
        }
    }

    /// <summary>
    /// Unknown friend ids are logged, and the callback is never called. A cached icon is returned
    /// synchronously. A download already in progress gets this callback added to its queue.
    /// Otherwise a new download starts.
    /// </summary>
    public void GetFriendTexture(string friendId, Action<Texture2D> callback)
    {
        if (!_gameFriends.ContainsKey(friendId) && !_invitableFriends.ContainsKey(friendId))
        {
            Debug.LogError("Friend not found: " + friendId);
            return;
        }

        if (FriendIcons.ContainsKey(friendId))
        {
            callback(FriendIcons[friendId]);
            return;
        }

        var pictureUrl = GetPictureUrl(friendId);
        if (_textureRequests.ContainsKey(pictureUrl))
        {
            _textureRequests[pictureUrl].Add(callback);
            return;
        }

        // The queue is created before the coroutine starts, so any caller arriving during the
        // download joins it instead of starting a second one.
        _textureRequests[pictureUrl] = new List<Action<Texture2D>>();
        _textureRequests[pictureUrl].Add(callback);
        // DownloadTextureAsync calls back only on success. Queued callbacks run and the queue
        // entry is removed only then.
        StartCoroutine(DownloadTextureAsync(pictureUrl, texture =>
        {
            FriendIcons.Add(friendId, texture);
            foreach (var request in _textureRequests[pictureUrl]) request(texture);
            _textureRequests.Remove(pictureUrl);
        }));
    }

    private void Reset()
    {
        Requests = new Dictionary<string, FbRequest>();
        FriendIcons = new Dictionary<string, Texture2D>();
        _gameFriends = new Dictionary<string, FbFriend>();
        _invitableFriends = new Dictionary<string, FbFriend>();
        _textureRequests = new Dictionary<string, List<Action<Texture2D>>>();
    }

    private void OnAuthEvent(AuthEvent msg)
    {
        switch (msg.EventType)
        {
            case AuthEvent.Type.FBLogoutComplete:
                Reset();
                // Raising Requests lets listeners refresh now that the request list is empty.
                Events.Instance.Raise(new SocialEvent(SocialEvent.Type.Requests));
                break;
            case AuthEvent.Type.GSAuthComplete:
                FetchFbGameFriends();
                FetchFbInvitableFriends();
                FetchFbRequests();
                break;
        }
    }

    private void FetchFbGameFriends()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.API(FB_GAME_FRIENDS, HttpMethod.GET, OnFetchFbGameFriends);
    }

    private void FetchFbInvitableFriends()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.API(FB_INVITABLE_FRIENDS, HttpMethod.GET, OnFetchFbInvitableFriends);
    }

    private void OnFetchFbGameFriends(IGraphResult result)
    {
        // Cancelled or failed fetches are dropped silently and leave the previous data in place.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var dictionary = result.ResultDictionary;
        var firstName = dictionary["first_name"].ToString();
        object lastName;
        // If last_name is absent, lastName stays null and string.Format renders it as empty,
        // giving "Ann " with a trailing space.
        dictionary.TryGetValue("last_name", out lastName);
        FacebookName = string.Format("{0} {1}", firstName, lastName);
        FacebookId = dictionary["id"].ToString();

        var converters = new JsonConverter[] {new FbFriendConverter()};
        // The whole raw Graph response is deserialized through FbFriendConverter into an
        // id-to-friend map, replacing the previous map.
        _gameFriends = JsonConvert.DeserializeObject<Dictionary<string, FbFriend>>(result.RawResult, converters);

        Events.Instance.Raise<SocialEvent>(new SocialEvent(SocialEvent.Type.GameFriends));
    }

    private void OnFetchFbInvitableFriends(IGraphResult result)
    {
        // Unlike the other callbacks, this one checks for a null ResultDictionary and logs the
        // error instead of returning silently.
        if (result.ResultDictionary == null || result.Error != null)
        {
            DebugLog.LogError("FB.API request error: " + result.Error);
            return;
        }

        var converters = new JsonConverter[] {new FbFriendConverter()};
        _invitableFriends =
            JsonConvert.DeserializeObject<Dictionary<string, FbFriend>>(result.RawResult, converters);

        Events.Instance.Raise<SocialEvent>(new SocialEvent(SocialEvent.Type.InvitableFriends));
    }

    private void OnFetchFbRequests(IResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var converters = new JsonConverter[] {new FbRequestConverter()};
        // Replaces Requests wholesale. Ids that ClaimFbRequests looks up must come from this
        // fetch.
        Requests = JsonConvert.DeserializeObject<Dictionary<string, FbRequest>>(result.RawResult, converters);
        Events.Instance.Raise<SocialEvent>(new SocialEvent(SocialEvent.Type.Requests));
    }


    private void OnFbAppRequest(IAppRequestResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var dictionary = result.ResultDictionary;
        // Without a "request" key no send is recorded, and the recipients get no cooldown.
        if (!dictionary.ContainsKey("request"))
        {
            DebugLog.LogError("Missing request data");
            return;
        }

        var currentTime = PlayerClockManager.CurrentUtcTime;
        // Every recipient of one dialog gets the same timestamp. A repeat send overwrites the
        // earlier time.
        foreach (var friendId in result.To)
        {
            _sentRequests[friendId] = currentTime;
        }

        PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.SentRequests, JsonConvert.SerializeObject(_sentRequests));
    }

    private Dictionary<string, FbFriend> GetEligibleFriends(Dictionary<string, FbFriend> friends)
    {
        var result = new Dictionary<string, FbFriend>();
        foreach (var friend in friends.Values)
        {
            // Example: if LifeRequestCooldownTime were 86400 and a request went out at 10:00 UTC,
            // this friend stays hidden until 10:00 the next day. After that the entry is removed
            // and the friend appears again.
            if (_sentRequests.ContainsKey(friend.Id))
            {
                // remove friend from sent requests if it was sent more than a day ago
                var cooldownTime = _sentRequests[friend.Id].AddSeconds(EvtaTix.Constants.Constants.LifeRequestCooldownTime);
                if (cooldownTime > PlayerClockManager.CurrentUtcTime)
                    continue;
                _sentRequests.Remove(friend.Id);
            }

            result.Add(friend.Id, friend);
        }

        // The dictionary is saved on every call, even when no entry expired.
        PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.SentRequests, JsonConvert.SerializeObject(_sentRequests));
        return result;
    }

    private string BuildRequest(FbRequestType type)
    {
        // Every request, including invites, carries a payload of one life with its type, which
        // ClaimFbRequests later reads back as Data.Type.
        var gameData = new FbData {Type = type, Lives = 1};
        return JsonConvert.SerializeObject(gameData);
    }

    private string GetPictureUrl(string friendId)
    {
        // If an id is in both maps, the game friend's picture is used. Callers must have confirmed
        // the id exists in one of them.
        var data = _gameFriends.ContainsKey(friendId) ? _gameFriends : _invitableFriends;
        var url = data[friendId].Picture.Url;
        return url;
    }

    private IEnumerator DownloadTextureAsync(string url, Action<Texture2D> callback)
    {
        using (var request = UnityWebRequestTexture.GetTexture(url))
        {
            // On a network or HTTP error the coroutine ends without invoking the callback. The
            // using block disposes the request either way.
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                DebugLog.LogError("LoadPictureAsync error: " + request.error);
                yield break;
            }

            var texture = DownloadHandlerTexture.GetContent(request);
            callback(texture);
        }
    }
}
