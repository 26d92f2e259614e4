// Stand-in for the GameSparks SDK's connection (GameSparks.Core GS, GSInstance, IGSPlatform): the
// in-process server (GameSparks.StandIn.GameSparksServer) is reachable or not by a static setting;
// requests answer on a following frame; durable requests wait in a queue kept under
// persistentDataPath until the server is reachable, as the SDK keeps them on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.StandIn;
using Newtonsoft.Json;
using UnityEngine;

namespace GameSparks.Core
{
    public interface IGSPlatform
    {
        string DeviceId { get; }
        string DeviceOS { get; }
    }

    public static class GS
    {
        static GS()
        {
            Engine.RunReset += () =>
            {
                GameSparksAvailable = null;
                Available = false;
                GSPlatform = null;
                Instance.Reset();
                GSClient.Reset();
            };
        }

        public static event Action<bool> GameSparksAvailable;

        public static bool Available { get; private set; }
        public static GSInstance Instance { get; } = new GSInstance();
        public static int DurableQueueCount { get { return Instance.DurableQueueCount; } }
        public static IGSPlatform GSPlatform { get; private set; }

        /// <summary>Called by the platform component: connects on a following frame when the server is reachable.</summary>
        public static void Initialise(IGSPlatform platform)
        {
            GSPlatform = platform;
            Available = false;
            GSClient.Connect();
        }

        internal static void SetAvailable(bool available)
        {
            if (Available == available) return;
            Available = available;
            Debug.Log("[GameSparks] " + (available ? "available" : "unavailable"));
            GameSparksAvailable?.Invoke(available);
        }
    }

    public class GSInstance
    {
        private bool _durableQueueRunning = true;

        /// <summary>While false, queued durable requests wait even when the server is reachable.</summary>
        public bool DurableQueueRunning
        {
            get { return _durableQueueRunning; }
            set { _durableQueueRunning = value; GSClient.RunDurableQueue(); }
        }

        public int DurableQueueCount { get { return GSClient.DurableCount; } }

        internal void Reset() { _durableQueueRunning = true; }
    }

    /// <summary>The SDK's side of the connection: the signed-in player and the durable queue.</summary>
    internal static class GSClient
    {
        private class ClientState
        {
            public string userId;
            public List<Dictionary<string, object>> durable = new List<Dictionary<string, object>>();
        }

        private static ClientState _state;
        private static string _statePath;
        private static int _nextRequestId;
        private static bool _durableInFlight;
        private static bool _initialised;
        private static readonly Dictionary<string, Action<GSData>> _durableCallbacks = new Dictionary<string, Action<GSData>>();

        private static string StatePath { get { return Path.Combine(Application.persistentDataPath, "GameSparks", "client.json"); } }

        private static ClientState State
        {
            get
            {
                if (_state == null || _statePath != StatePath)
                {
                    _statePath = StatePath;
                    _state = File.Exists(_statePath) ? JsonConvert.DeserializeObject<ClientState>(File.ReadAllText(_statePath)) : new ClientState();
                    _durableCallbacks.Clear();
                    _durableInFlight = false;
                }
                return _state;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_statePath));
            File.WriteAllText(_statePath, JsonConvert.SerializeObject(_state, Formatting.Indented));
        }

        internal static int DurableCount { get { return State.durable.Count; } }

        /// <summary>A new run of the app: the queue is read again from the device; callbacks are gone.</summary>
        internal static void Reset()
        {
            _state = null;
            _initialised = false;
        }

        internal static void Connect()
        {
            _initialised = true;
            _durableInFlight = false;
            new AsyncOperation(() => { if (GameSparksServer.Reachable) { GS.SetAvailable(true); RunDurableQueue(); } });
        }

        internal static void ReachabilityChanged()
        {
            if (!_initialised) return;
            new AsyncOperation(() => { GS.SetAvailable(GameSparksServer.Reachable); RunDurableQueue(); });
        }

        internal static void Send(GSRequestData request, bool durable, Action<GSData> answer)
        {
            string requestId = (++_nextRequestId).ToString() + "_" + DateTime.UtcNow.Ticks;
            request.AddString("requestId", requestId);
            if (durable)
            {
                State.durable.Add(new Dictionary<string, object>(request.BaseData));
                Save();
                if (answer != null) _durableCallbacks[requestId] = answer;
                RunDurableQueue();
                return;
            }
            // A request that is not durable, sent while the server is unavailable, gets its
            // timeout error on a following frame in this stub, while the GameSparks SDK waits out
            // its request timeout first.
            new AsyncOperation(() => answer?.Invoke(GS.Available ? Handle(request) : Timeout(request)));
        }

        /// <summary>Sends the queued durable requests one at a time while connected and running.</summary>
        internal static void RunDurableQueue()
        {
            if (_durableInFlight || !GS.Available || !GS.Instance.DurableQueueRunning || State.durable.Count == 0) return;
            _durableInFlight = true;
            new AsyncOperation(() =>
            {
                _durableInFlight = false;
                if (!GS.Available || State.durable.Count == 0) return;
                var request = new GSRequestData(State.durable[0]);
                State.durable.RemoveAt(0);
                GSData response = Handle(request);
                Save();
                string requestId = request.GetString("requestId");
                Action<GSData> answer;
                if (_durableCallbacks.TryGetValue(requestId, out answer)) { _durableCallbacks.Remove(requestId); answer(response); }
                RunDurableQueue();
            });
        }

        private static GSData Handle(GSData request)
        {
            string userId = State.userId;
            GSData response = GameSparksServer.Handle(request, ref userId);
            if (userId != State.userId) { State.userId = userId; Save(); }
            return response;
        }

        private static GSData Timeout(GSData request)
        {
            return GameSparksServer.Error(request, new Dictionary<string, object> { { "error", "timeout" } });
        }
    }
}
