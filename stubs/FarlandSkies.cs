// Stand-in for the Farland Skies skybox asset, not the asset: the singleton and the time of day that
// FarlandSkiesBridge sets; nothing is drawn (see README).
using UnityEngine;

namespace Borodar.FarlandSkies.Core.Helpers
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        void Awake()
        {
            Instance = this as T;
        }
    }
}

namespace Borodar.FarlandSkies.LowPoly
{
    public class SkyboxDayNightCycle : Borodar.FarlandSkies.Core.Helpers.Singleton<SkyboxDayNightCycle>
    {
        /// <summary>
        /// The skybox's time of day on a 0-100 scale.
        /// </summary>
        public float TimeOfDay { get; set; }
    }
}
