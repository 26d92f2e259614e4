// Stand-in for the GameSparks SDK's requests (GameSparks.Api.Requests): each is built with the fluent
// setters and sent to the in-process server; the callback gets the typed response on a following frame.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<RequestType, ResponseType>
        where RequestType : GSTypedRequest<RequestType, ResponseType>
        where ResponseType : GSTypedResponse
    {
        protected readonly GSRequestData request = new GSRequestData();
        private bool _durable;

        protected GSTypedRequest(string requestClass) { request.AddString("@class", "." + requestClass); }

        protected RequestType This { get { return (RequestType)this; } }

        public RequestType SetDurable(bool durable) { _durable = durable; return This; }

        /// <summary>
        /// Only this single-callback Send exists here, so one callback gets both successful and
        /// failed responses; the SDK also offers a Send with separate success and error callbacks.
        /// </summary>
        public void Send(Action<ResponseType> callback)
        {
            GSClient.Send(request, _durable, data =>
            {
                if (callback != null) callback((ResponseType)Activator.CreateInstance(typeof(ResponseType), data));
            });
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }
        public LogEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogEventRequest SetEventAttribute(string key, string value) { request.AddString(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { request.AddNumber(key, value); return this; }
    }

    /// <summary>Signs in with the device's id, which the platform supplies as the SDK does.</summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
        {
            request.AddString("deviceId", GS.GSPlatform != null ? GS.GSPlatform.DeviceId : SystemInfo.deviceUniqueIdentifier);
            request.AddString("deviceOS", GS.GSPlatform != null ? GS.GSPlatform.DeviceOS : "ANDROID");
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest") { }
        public FacebookConnectRequest SetAccessToken(string accessToken) { request.AddString("accessToken", accessToken); return this; }
        public FacebookConnectRequest SetSyncDisplayName(bool syncDisplayName) { request.AddBoolean("syncDisplayName", syncDisplayName); return this; }
    }

    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base("SocialDisconnectRequest") { }
        public SocialDisconnectRequest SetSystemId(string systemId) { request.AddString("systemId", systemId); return this; }
    }

    public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
    {
        public PushRegistrationRequest() : base("PushRegistrationRequest") { }
        public PushRegistrationRequest SetDeviceOS(string deviceOS) { request.AddString("deviceOS", deviceOS); return this; }
        public PushRegistrationRequest SetPushId(string pushId) { request.AddString("pushId", pushId); return this; }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }
    }

    public class ListMessageRequest : GSTypedRequest<ListMessageRequest, ListMessageResponse>
    {
        public ListMessageRequest() : base("ListMessageRequest") { }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base("BuyVirtualGoodsRequest") { }
        public BuyVirtualGoodsRequest SetCurrencyShortCode(string currencyShortCode) { request.AddString("currencyShortCode", currencyShortCode); return this; }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }

    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest() : base("ConsumeVirtualGoodRequest") { }
        public ConsumeVirtualGoodRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
        public ConsumeVirtualGoodRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
    {
        public ListVirtualGoodsRequest() : base("ListVirtualGoodsRequest") { }
        public ListVirtualGoodsRequest SetIncludeDisabled(bool includeDisabled) { request.AddBoolean("includeDisabled", includeDisabled); return this; }
        public ListVirtualGoodsRequest SetTags(List<string> tags) { request.AddStringList("tags", tags); return this; }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest") { }
        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { request.AddString("signedData", signedData); return this; }
        public GooglePlayBuyGoodsRequest SetSignature(string signature) { request.AddString("signature", signature); return this; }
    }

    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        public GetDownloadableRequest() : base("GetDownloadableRequest") { }
        public GetDownloadableRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }
}
