using UnityEngine;

/// <summary>
/// The lighthouse light; the lever turns it on and sleep puts it out.
/// </summary>
public class LighthouseBeam : MonoBehaviour
{
    /// <summary>
    /// Static, so the lit state outlives scene loads and the ending scenes show it.
    /// </summary>
    public static bool IsActive;

    /// <summary>
    /// The beam cone, shown while the light is on.
    /// </summary>
    public GameObject beam;

    void Update()
    {
        if (beam != null && beam.activeSelf != IsActive)
            beam.SetActive(IsActive);
    }

    public void TurnOn()
    {
        IsActive = true;
    }
}
