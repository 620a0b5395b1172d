using UnityEngine;

/// <summary>
/// The trade screen; only its flag is part of this code, read by the camera, the animator and the
/// energy bar.
/// </summary>
public class TradeManager : MonoBehaviour
{
    public static bool IsTrading;
}
