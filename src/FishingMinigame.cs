using UnityEngine;

/// <summary>
/// The fishing screen; only its flag is part of this code, read by the camera, the animator and the
/// energy bar.
/// </summary>
public class FishingMinigame : MonoBehaviour
{
    public static bool IsFishing;
}
