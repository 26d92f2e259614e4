// Stand-in for the GameSparks SDK's Unity components (GameSparksUnity, GameSparks.Platforms
// PlatformBase and DefaultPlatform): the scene component adds the platform, and the platform
// starts the connection with the device's id.
using GameSparks.Core;
using GameSparks.Platforms;
using UnityEngine;

namespace GameSparks.Platforms
{
    public class PlatformBase : MonoBehaviour, IGSPlatform
    {
        public virtual string DeviceId { get { return SystemInfo.deviceUniqueIdentifier; } }
        public virtual string DeviceOS { get { return "ANDROID"; } }

        protected virtual void Start()
        {
            DontDestroyOnLoad(gameObject);
            GS.Initialise(this);
        }
    }

    public class DefaultPlatform : PlatformBase
    {
    }
}

public class GameSparksUnity : MonoBehaviour
{
    protected virtual void Start()
    {
        gameObject.AddComponent<DefaultPlatform>();
    }
}
