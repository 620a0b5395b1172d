/*
 * Each frame copies the day clock into the skybox cycle's time of day, scaled by 100, so noon
 * (0.5) becomes 50. If the skybox singleton is missing, it does nothing.
 */
using Borodar.FarlandSkies.Core.Helpers;
using Borodar.FarlandSkies.LowPoly;
using UnityEngine;

public class FarlandSkiesBridge : MonoBehaviour
{
    void Update()
    {
        if (Singleton<SkyboxDayNightCycle>.Instance == null) return;

        Singleton<SkyboxDayNightCycle>.Instance.TimeOfDay = DayNightCycle.CurrentTime * 100f;
    }
}
