// Stand-ins for the device: SystemInfo (its unique id is made from this machine's name unless a test
// sets it) and Android's Java bridge
// (AndroidJavaClass/Object), which has no Java behind it here: it records and prints each call
// (AndroidJavaObject.Calls) and answers the plain default (a Java object result is a new bridge object),
// or what AndroidJavaObject.Answers holds for that member. The game's permissions plug-in asks the user,
// who allows unless DenyPermissions is set, and answers the next frame with UnitySendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string _deviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId == null)
                {
                    using (var md5 = MD5.Create())
                        _deviceId = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
                }
                return _deviceId;
            }
            set { _deviceId = value; }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made through the bridge, as "class.member(arguments)".</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>What the Java side answers for "class.member" where the device differs from the plain
        /// default: the game's notifications are on, as Android sets them for a newly installed app, and
        /// the phone's auto-rotate setting is on.</summary>
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>
        {
            { "com.evtatix.redemption.NativeUtils.notificationsAllowed", true },
            { "com.evtatix.redemption.NativeUtils.canAutoRotate", true }
        };

        protected readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            if (!(this is AndroidJavaClass)) Record("<init>", args);
        }
        // An object that a call answered: Java made it, so nothing is recorded.
        internal AndroidJavaObject(string className, bool answered) { _className = className; }

        private void Record(string member, object[] args)
        {
            string call = _className + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")";
            Calls.Add(call);
            Debug.Log("[Android] " + call);
        }

        private T Answer<T>(string member)
        {
            object answer;
            if (Answers.TryGetValue(_className + "." + member, out answer)) return (T)answer;
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(_className + "." + member);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_className + "." + member, true);
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (_className + "." + methodName == "com.evtatix.redemption.Permissions.requestPermissions") AnswerPermissions((string)args[0]);
        }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Record("get " + fieldName, null); return Answer<T>(fieldName); }
        /// <summary>Whether the user denies the permissions the game asks for (a device's user allows them).</summary>
        public static bool DenyPermissions;
        static AndroidJavaObject() { Engine.RunReset += () => DenyPermissions = false; }

        private static void AnswerPermissions(string permissions)
        {
            string status = DenyPermissions ? "Denied" : "Granted";
            string results = "[" + string.Join(",", permissions.Split(',').Select(p => "{\"Permission\":\"" + p + "\",\"Status\":\"" + status
                + "\",\"ShouldShowRequestPermissionRationale\":" + (DenyPermissions ? "true" : "false") + "}")) + "]";
            new AsyncOperation(() => UnitySendMessage("GameManager", "OnRequestPermissionsResult", results));
        }

        /// <summary>What the Java side's UnityPlayer.UnitySendMessage does: the named active object's scripts get the message.</summary>
        public static bool UnitySendMessage(string gameObject, string methodName, string message)
        {
            GameObject target = GameObject.Find(gameObject);
            if (target != null) target.SendMessage(methodName, message);
            return target != null;
        }

        public override string ToString() { return _className; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
