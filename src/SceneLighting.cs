/*
 * Each frame, sets the sun's angle, colour and intensity and the ambient and fog settings from
 * gradients and curves sampled at DayNightCycle.CurrentTime, after Start turns on exponential
 * squared fog.
 */
using UnityEngine;

public class SceneLighting : MonoBehaviour
{
    public Light sun;
    public Gradient sunColor;
    public AnimationCurve sunIntensity;
    public Gradient ambientColor;

    public Gradient fogColor;
    public AnimationCurve fogDensity;

    void Start()
    {
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.ExponentialSquared;
    }

    void Update()
    {
        float t = DayNightCycle.CurrentTime;

        if (sun != null)
        {
            // t = 0.25 gives 0°, a horizontal sun, and t = 0.5 gives 90°, pointing straight down.
            sun.transform.rotation = Quaternion.Euler(t * 360f - 90f, 170f, 0f);
            sun.color = sunColor.Evaluate(t);
            sun.intensity = sunIntensity.Evaluate(t);
        }

        RenderSettings.ambientLight = ambientColor.Evaluate(t);
        RenderSettings.fogColor = fogColor.Evaluate(t);
        RenderSettings.fogDensity = fogDensity.Evaluate(t);
    }
}
