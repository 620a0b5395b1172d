using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Something the player walks to and uses; the scene wires what it does to onInteract.
/// </summary>
public class Interactable : MonoBehaviour
{
    /// <summary>
    /// The player pulls it with the lever animation.
    /// </summary>
    public bool isLever;
    /// <summary>
    /// The player lifts it with the interact animation.
    /// </summary>
    public bool isCollectible;

    public UnityEvent onInteract = new UnityEvent();

    public void Interact()
    {
        onInteract.Invoke();
    }
}
