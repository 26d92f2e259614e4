// Stand-in for the GameSparks SDK's responses (GameSparks.Core GSTypedResponse,
// GameSparks.Api.Responses): typed views of the JSON the in-process server answers.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        protected readonly GSData response;

        public GSTypedResponse(GSData data) { response = data; }
        public string JSONString { get { return response.JSON; } }
        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData Errors { get { return response.GetGSData("error"); } }
        public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }
        public bool? NewPlayer { get { return response.GetBoolean("newPlayer"); } }
        public string UserId { get { return response.GetString("userId"); } }
    }

    public class SocialDisconnectResponse : GSTypedResponse
    {
        public SocialDisconnectResponse(GSData data) : base(data) { }
    }

    public class PushRegistrationResponse : GSTypedResponse
    {
        public PushRegistrationResponse(GSData data) : base(data) { }
        public string RegistrationId { get { return response.GetString("registrationId"); } }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }
    }

    public class ListMessageResponse : GSTypedResponse
    {
        public ListMessageResponse(GSData data) : base(data) { }
    }

    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData data) : base(data) { }
        public long? CurrencyConsumed { get { return response.GetLong("currencyConsumed"); } }
        public string CurrencyShortCode { get { return response.GetString("currencyShortCode"); } }
        public IList<string> TransactionIds { get { return response.GetStringList("transactionIds"); } }
    }

    public class ConsumeVirtualGoodResponse : GSTypedResponse
    {
        public ConsumeVirtualGoodResponse(GSData data) : base(data) { }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public ListVirtualGoodsResponse(GSData data) : base(data) { }

        public GSEnumerable<_VirtualGood> VirtualGoods
        {
            get { return new GSEnumerable<_VirtualGood>(response.BaseData.TryGetValue("virtualGoods", out object list) ? list as IEnumerable<object> : null, d => new _VirtualGood(d)); }
        }

        public class _VirtualGood : GSData
        {
            public _VirtualGood(GSData data) : base(data.BaseData) { }
            public string ShortCode { get { return GetString("shortCode"); } }
            public string Tags { get { return GetString("tags"); } }
            public string Type { get { return GetString("type"); } }
            public long? MaxQuantity { get { return GetLong("maxQuantity"); } }
            public string GooglePlayProductId { get { return GetString("googlePlayProductId"); } }
            public string IosAppStoreProductId { get { return GetString("iosAppStoreProductId"); } }
            public GSData CurrencyCosts { get { return GetGSData("currencyCosts"); } }

            public GSEnumerable<_BundledGood> BundledGoods
            {
                get { return BaseData.TryGetValue("bundledGoods", out object list) && list != null ? new GSEnumerable<_BundledGood>(list as IEnumerable<object>, d => new _BundledGood(d)) : null; }
            }

            public class _BundledGood : GSData
            {
                public _BundledGood(GSData data) : base(data.BaseData) { }
                public string ShortCode { get { return GetString("shortCode"); } }
                public int? Qty { get { return GetInt("qty"); } }
            }
        }
    }

    public class GetDownloadableResponse : GSTypedResponse
    {
        public GetDownloadableResponse(GSData data) : base(data) { }
        public string Url { get { return response.GetString("url"); } }
    }
}
