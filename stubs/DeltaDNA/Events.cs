// Stand-in for the DeltaDNA SDK's event types (DeltaDNA Params, GameEvent<T>, Transaction, Product) and
// the actions run after recording an event (EventAction with GameParametersHandler and
// ImageMessageHandler): an action runs its handlers only when a test has set an Engage response for
// that event (DDNAStandIn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeltaDNA
{
    public class Params
    {
        private readonly Dictionary<string, object> _params = new Dictionary<string, object>();

        public Params AddParam(string key, object value) { _params[key] = value; return this; }
        internal Dictionary<string, object> AsDictionary() { return new Dictionary<string, object>(_params); }
    }

    public class GameEvent<T> where T : GameEvent<T>
    {
        protected readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public GameEvent(string name) { Name = name; }

        public string Name { get; private set; }
        internal Dictionary<string, object> Parameters { get { return new Dictionary<string, object>(parameters); } }

        public T AddParam(string key, object value) { parameters[key] = value is Product p ? p.AsDictionary() : value; return (T)this; }

        public Dictionary<string, object> AsDictionary()
        {
            return new Dictionary<string, object> { { "eventName", Name }, { "eventParams", Parameters } };
        }
    }

    public class Transaction : GameEvent<Transaction>
    {
        public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction")
        {
            AddParam("transactionName", name);
            AddParam("transactionType", type);
            AddParam("productsReceived", productsReceived);
            AddParam("productsSpent", productsSpent);
        }

        public Transaction SetProductId(string productId) { return AddParam("productID", productId); }
    }

    public class Product
    {
        private static readonly string[] NoMinorUnit = { "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "UYI", "VND", "VUV", "XAF", "XOF", "XPF" };
        private static readonly string[] ThreeMinorUnits = { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };

        private readonly List<Dictionary<string, object>> _items = new List<Dictionary<string, object>>();
        private readonly List<Dictionary<string, object>> _virtualCurrencies = new List<Dictionary<string, object>>();
        private Dictionary<string, object> _realCurrency;

        public Product AddItem(string name, string type, int amount)
        {
            _items.Add(new Dictionary<string, object> { { "item", new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } } } });
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            _virtualCurrencies.Add(new Dictionary<string, object> { { "virtualCurrency", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } } } });
            return this;
        }

        public Product SetRealCurrency(string type, int amount)
        {
            _realCurrency = new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } };
            return this;
        }

        /// <summary>A price in the currency's smallest unit (ISO 4217): 4.99 USD is 499, 500 JPY is 500.</summary>
        public static int ConvertCurrency(string code, decimal value)
        {
            int exponent = NoMinorUnit.Contains(code) ? 0 : ThreeMinorUnits.Contains(code) ? 3 : 2;
            return decimal.ToInt32(decimal.Round(value * (decimal)Math.Pow(10, exponent)));
        }

        internal Dictionary<string, object> AsDictionary()
        {
            var d = new Dictionary<string, object>();
            if (_realCurrency != null) d["realCurrency"] = _realCurrency;
            if (_virtualCurrencies.Count > 0) d["virtualCurrencies"] = _virtualCurrencies;
            if (_items.Count > 0) d["items"] = _items;
            return d;
        }
    }

    public abstract class EventActionHandler
    {
        internal abstract void Handle(Dictionary<string, object> response);
    }

    public class GameParametersHandler : EventActionHandler
    {
        private readonly Action<Dictionary<string, object>> _callback;

        public GameParametersHandler(Action<Dictionary<string, object>> callback) { _callback = callback; }

        internal override void Handle(Dictionary<string, object> response)
        {
            if (response.ContainsKey("parameters")) _callback(response["parameters"] as Dictionary<string, object>);
        }
    }

    public class ImageMessageHandler : EventActionHandler
    {
        private readonly Action<ImageMessage> _callback;

        /// <summary>
        /// The ddna argument is ignored in this stub.
        /// </summary>
        public ImageMessageHandler(DDNA ddna, Action<ImageMessage> callback) { _callback = callback; }

        internal override void Handle(Dictionary<string, object> response)
        {
            if (response.ContainsKey("image")) _callback(new ImageMessage(response));
        }
    }

    public class EventAction
    {
        private readonly string _eventName;
        private readonly List<EventActionHandler> _handlers = new List<EventActionHandler>();

        internal EventAction(string eventName) { _eventName = eventName; }

        public EventAction Add(EventActionHandler handler) { _handlers.Add(handler); return this; }

        /// <summary>
        /// The DeltaDNA SDK acts on event-triggered campaigns it has received from Engage. Here,
        /// Run looks up a test response by event name and hands it to each added handler in the
        /// order they were added.
        /// </summary>
        public void Run()
        {
            Dictionary<string, object> response = DDNAStandIn.TriggerResponse(_eventName);
            if (response == null) return;
            foreach (EventActionHandler handler in _handlers) handler.Handle(response);
        }
    }
}
