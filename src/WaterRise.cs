using UnityEngine;

/// <summary>
/// Raises the water a set height each day until the flood; CameraFollow follows its height.
/// </summary>
public class WaterRise : MonoBehaviour
{
    /// <summary>
    /// The day the water reaches the lighthouse and the finale begins.
    /// </summary>
    public static int FloodDay = 7;

    public static bool IsFlooded => GameManager.Instance != null && GameManager.Instance.day >= FloodDay;

    public float risePerDay = 0.5f;

    float baseY;

    void Awake()
    {
        baseY = transform.position.y;
    }

    void Update()
    {
        int day = GameManager.Instance != null ? GameManager.Instance.day : 1;
        Vector3 pos = transform.position;
        // Day 1 leaves the water where the scene put it.
        pos.y = baseY + (day - 1) * risePerDay;
        transform.position = pos;
    }
}
