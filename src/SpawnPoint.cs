using UnityEngine;

/// <summary>
/// Where the player starts when a transition names this id in SceneTransitionManager.TargetSpawnId.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public string id;
}
